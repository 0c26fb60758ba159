using UnityEngine;

/// <summary>
/// Class for in-combat AI behavior, which dictates which target the AiController will try to fulfil.
/// </summary>
public abstract class AiBehavior : MonoBehaviour {

    /// <summary>
    /// Must be assigned before IsApplicable or UpdateBehavior run. Subclasses either null-check it
    /// or cast it to a more specific controller.
    /// </summary>
    public AiController AiController { get; set; }
    /// <summary>
    /// True between EnterBehavior and ExitBehavior. Overrides must call base for this to stay
    /// accurate.
    /// </summary>
    public bool InBehavior { get; private set; }

    /// <summary>
    /// Determines if the behavior is the most applicable to the current AI state. 
    /// Does not determine if the script should be running, see EnterBehavior and ExitBehavior.
    /// </summary>
    /// <returns></returns>
    public abstract bool IsApplicable();

    /// <summary>
    /// Called when this is the behavior with the highest priority.
    /// </summary>
    public virtual void EnterBehavior() {
        InBehavior = true;
    }

    /// <summary>
    /// Called if this is the behavior with the highest priority whenever the AI update is ticked.
    /// </summary>
    public virtual void UpdateBehavior() {
    }

    /// <summary>
    /// Called when a different behavior gains higher priority, so is no longer necessary.
    /// </summary>
    public virtual void ExitBehavior() {
        InBehavior = false;
    }

}
