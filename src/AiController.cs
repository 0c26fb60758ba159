/*
 * Runs one AiBehavior at a time on this object. Each frame it picks the winning applicable
 * behavior and drives the exit, enter and update calls on it.
 */
using UnityEngine;

public class AiController : EntityController
{
    AiBehavior[] _aiBehaviorArray;

    AiBehavior _activeBehavior;


    public override void Awake()
    {
        base.Awake();

        // Only AiBehavior components on this same GameObject are gathered. Each gets a back
        // reference to this controller before Start or Update use them.
        _aiBehaviorArray = GetComponents<AiBehavior>();

        foreach (AiBehavior b in _aiBehaviorArray)
        {
            b.AiController = this;
        }
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();

        _activeBehavior = SelectHighestPriorityApplicableBehavior();

        if (_activeBehavior != null)
        {
            _activeBehavior.EnterBehavior();
        }
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        AiBehavior newActiveBehavior = SelectHighestPriorityApplicableBehavior();

        // On a switch the old behavior exits before the new one enters; a null on either side
        // skips that call.
        if (_activeBehavior != newActiveBehavior)
        {
            if (_activeBehavior != null)
            {
                _activeBehavior.ExitBehavior();
            }

            _activeBehavior = newActiveBehavior;

            if (_activeBehavior != null)
            {
                _activeBehavior.EnterBehavior();
            }
        }

        // A behavior also gets its first update on the frame it was entered.
        if (_activeBehavior != null)
        {
            _activeBehavior.UpdateBehavior();
        }
    }

    /// <summary>
    /// Each enabled, applicable behavior overwrites the previous pick, so the last one in component
    /// order wins. With none applicable it returns null and nothing runs.
    /// </summary>
    private AiBehavior SelectHighestPriorityApplicableBehavior()
    {
        AiBehavior highestPriorityApplicableBehavior = null;

        foreach (AiBehavior b in _aiBehaviorArray)
        {
            if (b.enabled && b.IsApplicable())
            {
                highestPriorityApplicableBehavior = b;
            }
        }

        return highestPriorityApplicableBehavior;
    }
}
