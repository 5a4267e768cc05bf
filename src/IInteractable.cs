/// <summary>
/// Declares Interact, which takes an InteractionEffectsSet, for implementing types to define.
/// </summary>
public interface IInteractable
{
    void Interact(InteractionEffectsSet set);
}
