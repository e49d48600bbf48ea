/*
 * Countdown label for the current war. It stores the war given to Init and writes
 * warfare.GetFormattedTimeRemaining into the text every physics tick. With no war it keeps the
 * text cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarTimeRemaining : WarInformationComponent
{
    [SerializeField]
    private Text textTimeLeft;

    private Warfare warfare;

    private void Awake()
    {
        if (textTimeLeft == null)
        {
            Debug.Log("Time left field is null on WarTimeRemaining component. Searching in children");
            // Falls back to the first Text found in this object or its children when none is
            // assigned in the inspector.
            textTimeLeft = gameObject.GetComponentInChildren<Text>();
        }
        if (textTimeLeft != null)
        {
            Reset();
        }
    }

    public override void Init(Warfare warfare, User user)
    {
        this.warfare = warfare;
        // The war is stored before the base call, so the label keeps its reference even if the
        // base Init hides the object.
        base.Init(warfare, user);
    }

    public override void Reset()
    {
        // Clearing the war also stops FixedUpdate from writing times until the next Init.
        warfare = null;
        if (textTimeLeft != null)
        {
            textTimeLeft.text = string.Empty;
        }
    }

    void FixedUpdate()
    {
        // Reset runs each tick while there is no war, so the label stays empty.
        if(warfare == null)
        {
            Reset();
            return;
        }
        textTimeLeft.text = warfare.GetFormattedTimeRemaining();
    }
}
