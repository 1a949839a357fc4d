/// <summary>
/// Adds nothing to BaseElementInteractable; it only gives that behaviour a separate type that can
/// be referenced or looked up on its own.
/// </summary>
public class MinimapLocationElementInteractable : BaseElementInteractable
{
}
