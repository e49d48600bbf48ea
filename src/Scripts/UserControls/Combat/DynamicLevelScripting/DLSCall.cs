/*
 * One scripted invocation of a DLSManager action alias. On each Call it resolves token parameters
 * against DLS flags, AppModel properties or the triggering event's data. It then schedules
 * DLSManager.CallAction through the CoroutineManager, after an optional delay and always at the
 * end of a frame.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// DLS call.
/// </summary>
public class DLSCall
{
    private string actionAlias;
    private object[] param;
    /// <summary>
    /// paramTokens keeps the configured values, while param receives the resolved copy for each
    /// call.
    /// </summary>
    private object[] paramTokens;
    private string flagName;
    private float delay;

    public DLSCall(string actionAlias, object[] param, string flagName, float delay)
    {
        this.actionAlias = actionAlias;
        this.param = param;
        this.paramTokens = param;
        this.flagName = flagName;
        this.delay = delay;
    }

    public void Call(Dictionary<string, object> eventData)
    {
        if (this.paramTokens != null)
        {
            // Resolving into a clone leaves the tokens intact, so the next call can resolve them
            // again.
            this.param = (object[])this.paramTokens.Clone();
            int paramCount = this.param.Length;
            for (int i = 0; i < paramCount; ++i)
            {
                var param = this.param[i];
                // A token is a four-character prefix plus a name. For example, "var#score" gives
                // paramFlag "var#" and paramName "score". Strings with any other prefix pass
                // through as literals.
                if (param is string && ((string)param).Length >= 4)
                {
                    var paramStr = param as string;
                    string paramFlag = paramStr.Substring(0, 4);
                    string paramName = paramStr.Substring(4, paramStr.Length - 4);

                    bool isValidParam = false;

                    switch (paramFlag)
                    {
                        // Flag
                        case "var#":
                            this.param[i] = DLSManager.GetFlag(paramName);
                            isValidParam = true;
                            break;
                        // Property/Variable of AppModel
                        case "var$":
                            this.param[i] = TokenReflectionUtils.GetPropertyOrFieldFromPath(AppModel.Instance, paramName);
                            isValidParam = true;
                            break;
                        // Property/Variable of event data
                        case "var@":
                            // Copies the named entry from the event data when the dictionary has
                            // that key.
                            if (eventData != null && eventData.ContainsKey(paramName))
                            {
                                this.param[i] = eventData[paramName];
                            }
                            isValidParam = true;
                            break;
                    }

                    if (isValidParam)
                    {
                        // A resolved value of null cancels the whole call, so the action is not
                        // invoked.
                        if (this.param[i] == null)
                        {
                            LogUtils.LogError(string.Format("DLSCall.Call error :: Missing flag: {0} when calling action: {1}, call cancelled", paramName, this.actionAlias), LogUtils.Categories.DLS);
                            return;
                        }
                    }
                }
            }
        }

        // Even with no delay the action is not invoked here, because InternalCall still waits for
        // the end of the frame.
        if (this.delay == 0f)
        {
            LogUtils.Log(string.Format("DLSCall.Call :: Calling action: {0} with params: {1}, delay: {2}", this.actionAlias, this.param, this.delay), LogUtils.Categories.DLS);
            CoroutineManager.Instance.ExternalStartCoroutine(InternalCall());
        }
        else
        {
            CoroutineManager.Instance.ExternalStartCoroutine(this.DelayedCall(this.delay));
        }
    }

    /// <summary>
    /// The action is invoked with whatever param holds when the wait ends.
    /// </summary>
    private IEnumerator DelayedCall(float delay)
    {
        yield return new WaitForSeconds(delay);
        LogUtils.Log(string.Format("DLSCall.Call :: Calling action: {0} with params: {1}, delay: {2}", this.actionAlias, this.param, this.delay), LogUtils.Categories.DLS);
        CoroutineManager.Instance.ExternalStartCoroutine(InternalCall());
    }

    /// <summary>
    /// Waiting for the end of the frame defers the action until the current frame's rendering is
    /// done. flagName is passed along to CallAction.
    /// </summary>
    private IEnumerator InternalCall()
    {
        yield return new WaitForEndOfFrame();
        DLSManager.CallAction(this.actionAlias, this.param, this.flagName);
    }
}
