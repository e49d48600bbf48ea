/*
 * A scripted rule that runs only when a random roll and all of its conditions pass for an event's
 * data. When it runs, it fires its DLSCall list either at once or after a delay. It counts its
 * remaining uses and tells the caller through Process's return value when it should be removed.
 * Setting and clearing flags is kept apart in ProcessFlags, which the caller invokes on its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DLS action.
/// </summary>
public class DLSAction
{
    private IDLSCondition[] conditions;
    private DLSFlagSet[] flagSets;
    private string[] flagClears;
    private List<DLSCall> calls;
    /// <summary>
    /// random is a chance compared with a value from 0 to 1, times is the remaining run count, and
    /// delay is the number of seconds before the calls run.
    /// </summary>
    private float random;
    private int times;
    private float delay;
    private bool overrideDefault;
    /// <summary>
    /// Holds the data from the most recent Process call. Conditions and calls read it from here.
    /// </summary>
    private Dictionary<string, object> eventData;

    public DLSAction(IDLSCondition[] conditions, DLSFlagSet[] flagSets, string[] flagClears, List<DLSCall> calls, float random, int times, float delay, bool overrideDefault)
    {
        this.conditions = conditions;
        this.flagSets = flagSets;
        this.flagClears = flagClears;
        this.calls = calls;
        this.random = random;
        this.times = times;
        this.delay = delay;
        this.overrideDefault = overrideDefault;
    }

    public bool OverrideDefault
    {
        get { return this.overrideDefault; }
    }

    /// <summary>
    /// True only if the latest Process call passed the roll and the conditions.
    /// </summary>
    public bool ExecutedOnLastProcess { get; private set; }

	public bool Process(Dictionary<string, object> eventData)
	{
        this.eventData = eventData;

        // The roll is checked first, so conditions are not evaluated when it fails. With random
        // 0.25, the action passes about a quarter of the time; with random 1 or more it always
        // passes.
        if (this.random >= UnityEngine.Random.value && this.CheckConditions())
        {
            // A times of 3 reaches 0 after the third run. A starting value of 0 is not
            // decremented, so it runs once and is then removed. A negative value never reaches 0,
            // so the action is never removed.
            if (this.times > 0)
            {
                this.times -= 1;
            }

            this.Execute();

            this.ExecutedOnLastProcess = true;

            if (this.times == 0)
            {
                // Remove action
                LogUtils.Log(string.Format("DLSAction.Process :: Action times consumed, action will be removed"), LogUtils.Categories.DLS);
                // True asks the caller to drop this action.
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            this.ExecutedOnLastProcess = false;
            return false;
        }
    }

    /// <summary>
    /// Sets are applied before clears.
    /// </summary>
    public void ProcessFlags()
    {
        this.SetFlags();
        this.ClearFlags();
    }

    /// <summary>
    /// Null conditions count as passing, and the check stops at the first condition that fails.
    /// </summary>
    private bool CheckConditions()
    {
        if (this.conditions != null)
        {
            int conditionCount = this.conditions.Length;
            for (int i = 0; i < conditionCount; ++i)
            {
                if (!this.conditions[i].Check(this.eventData))
                {
                    return false;
                }
            }
        }

        return true;
    }

    private void Execute()
    {
        this.Call();
    }

    private void SetFlags()
    {
        if (this.flagSets != null)
        {
            int flagSetCount = this.flagSets.Length;
            for (int i = 0; i < flagSetCount; ++i)
            {
                this.flagSets[i].Set();
            }
        }
    }

    private void ClearFlags()
    {
        if (this.flagClears != null)
        {
            int flagClearsCount = this.flagClears.Length;
            for (int i = 0; i < flagClearsCount; ++i)
            {
                LogUtils.Log(string.Format("DLSAction.ClearFlags :: Clearing flag: {0}", this.flagClears[i]), LogUtils.Categories.DLS);
                DLSManager.ClearFlag(this.flagClears[i]);
            }
        }
    }

    private void Call()
    {
        if (this.delay == 0f)
        {
            this.InternalCall();
        }
        else
        {
            // The delay is measured from this point. Each DLSCall's own delay is added on top of
            // it.
            CoroutineManager.Instance.ExternalStartCoroutine(this.DelayedCall(this.delay, this.eventData));
        }
    }

    /// <summary>
    /// The data is captured as an argument and written back before the calls, because a later
    /// Process call may have replaced the field during the wait.
    /// </summary>
    private IEnumerator DelayedCall(float delay, Dictionary<string, object> data)
    {
        yield return new WaitForSeconds(delay);
        this.eventData = data;
        this.InternalCall();
    }

    /// <summary>
    /// Calls run in list order, and each one receives the same event data.
    /// </summary>
    private void InternalCall()
    {
        if (this.calls != null)
        {
            int callCount = this.calls.Count;
            for (int i = 0; i < callCount; ++i)
            {
                this.calls[i].Call(this.eventData);
            }
        }
    }
}
