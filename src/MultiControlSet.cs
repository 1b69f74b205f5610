/*
 * List of lock owners that drives a boolean state: an empty list means defaultState and any entry
 * means its opposite. onStateChange fires with the new value whenever an Add or Remove changes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiControlSet<T> : List<T>
{
    private bool defaultState;
    private bool lastState;
    System.Action<bool> onStateChange;
    public MultiControlSet(bool defaultState, System.Action<bool> onStateChange)
    {
        this.lastState = this.defaultState = defaultState;
        this.onStateChange = onStateChange;
    }
    /// <summary>
    /// Example: with defaultState true, adding the first owner makes this false, and removing the
    /// last owner makes it true again.
    /// </summary>
    public bool curEnableState => this.Count > 0 ? !defaultState : defaultState;
    /// <summary>
    /// 更新状态, 外部的更改很容易错过修改
    /// </summary>
    public bool FreshCurState()
    {
        var t = curEnableState;
        if (lastState != t)
        {
            lastState = t;
            onStateChange(t);
        }
        return t;
    }
    /// <summary>
    /// `new` hides List.Add, so calls made through a List&lt;T&gt; reference skip the duplicate
    /// check and the callback.
    /// </summary>
    public new bool Add(T item)
    {
        // Duplicate adds are ignored, so an owner counts once and a single Remove clears it.
        if (!Contains(item))
        {
            base.Add(item);
        }
        return FreshCurState();
    }
    public new bool Remove(T item)
    {
        base.Remove(item);
        return FreshCurState();
    }
}
