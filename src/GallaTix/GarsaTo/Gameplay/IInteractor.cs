/*
 * Contract for interactable objects: report use, interact, and reset.
 */
namespace GallaTix.GarsaTo.Gameplay
{
    public interface IInteractor
    {
        bool IsUsed { get; }
        void Interact();
        void Restart();
    }
}
