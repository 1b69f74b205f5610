/*
 * Keeps the open main-group windows with their Close callbacks. ShowWindowManaged opens one window
 * and closes the main-group windows that were open before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameWindowManager
{
    internal static readonly Dictionary<MonoBehaviour, Action<WindowAniType?>> openMainGroup = new Dictionary<MonoBehaviour, Action<WindowAniType?>>();

    public static void ShowWindowManaged<T>(GameWindowBase<T> window, bool closeOthers = true, WindowAniType? showAni = null, WindowAniType? closeAni = null) where T : GameWindowBase<T>
    {
        var others = openMainGroup.ToList(); // 窗口在Show里自己打开的弹窗不关
        window.Show(showAni);
        // A window that is not in the group after Show, such as one with MainGroupManaged false,
        // closes nothing. Entries whose window has been destroyed are only removed, not called.
        if (!closeOthers || !openMainGroup.ContainsKey(window))
            return;
        foreach (var other in others)
        {
            if (other.Key == window)
                continue;
            if (other.Key)
                other.Value(closeAni);
            else
                openMainGroup.Remove(other.Key);
        }
    }
}
