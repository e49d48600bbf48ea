/*
 * Keeps a per-frame list of native touches from ForceTouchPlugin and reports whether a single
 * touch is pressed at full force. Awake keeps the first instance as a singleton that survives
 * scene loads and destroys later copies; Start begins plugin tracking. Each Update, while
 * tracking, drops stored touches already marked Ended and marks the rest Ended. It then matches
 * the plugin's touches by id to set Moved, Stationary or Began. A touch the plugin stops reporting
 * therefore stays in the list as Ended for one frame before it is removed.
 */
using System;
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Contains interface for working with touches.
/// </summary>
public class ForceTouchManager : MonoBehaviour
{
	#region fields
    public static ForceTouchManager instance;
	public List<NativeTouch> touches;
    public float ForceTouchTolerance = 0.001f;
	#endregion

	#region events

	public bool Enabled
	{
        get
        {
            return ForceTouchPlugin.IsTracking()
                && ForceTouchPlugin.GetForceTouchState() == ForceTouchState.Available;
        }
	}

	public bool HasForceTouch
	{
        get { 
            // Exactly one touch is required; with zero or several, no force check is made.
            if(touches.Count < 1 || touches.Count > 1)
                return false;

            var touch = touches[0];
            // Example: a maxforce of 6.0 and a force of 5.9995 differ by 0.0005, which is within
            // the default 0.001 tolerance, so this returns true. A maxforce of 0 always gives
            // false.
            return (
                touch.maxforce > 0
                && touch.maxforce - touch.force <= ForceTouchTolerance
            );
        }
	}

	void Start()
	{
        ForceTouchPlugin.StartTracking();
	}
    #endregion

    #region methods
    void Awake()
    {
        if(instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(transform.gameObject);

        touches = new List<NativeTouch>();
    }

    void Update() {
        if (ForceTouchPlugin.IsTracking())
        {
            UpdateNativeTouches();
            var list = ForceTouchPlugin.GetNativeTouches();
            for (int i = 0; i < list.Count; i++)
            {
                HandleNativeInput(list[i]);
            }
        }
    }

    void UpdateNativeTouches()
    {
        // delte already ended touches and update other
        for (int i = touches.Count - 1; i >= 0; i--)
        {
            // remove already finishes
            if (touches[i].phase == TouchPhase.Ended)
            {
                touches.RemoveAt(i);
            }
            // set other to Ended. if they are active they will be set later
            else
            {
                NativeTouch touch = touches[i];
                touch.phase = TouchPhase.Ended;
                touches[i] = touch;
            }
        }
    }

    void HandleNativeInput(NativeTouch touch)
    {
        // find if this touch already exists
        for (int i = 0; i < touches.Count; i++)
        {
            if (touches[i].id == touch.id)
            {
                if (touch.delta != Vector2.zero)
                    touch.phase = TouchPhase.Moved;
                else
                    touch.phase = TouchPhase.Stationary;

                touches[i] = touch;
                return;
            }
        }

        // An id not already in the list is a new touch for this frame.
        touch.phase = TouchPhase.Began;
        touches.Add(touch);
    }
    #endregion
}
