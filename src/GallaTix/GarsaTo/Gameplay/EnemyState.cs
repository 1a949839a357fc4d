/*
 * Lists enemy behaviour states; Idle is 0 and the default.
 */
namespace GallaTix.GarsaTo.Gameplay
{
    public enum EnemyState { Idle, Moving, Attacking, Laughting, Damaged }
}
