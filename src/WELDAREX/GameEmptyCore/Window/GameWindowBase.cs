/*
 * A singleton window whose object stays alive. Show and Close only switch logicOpenState and the
 * Canvas, which Awake adds when it is missing and hides unless the window is already logically
 * open. While open, main-group windows register their Close in GameWindowManager.openMainGroup.
 * Close runs once every action queued in CloseCostActions since the last close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum WindowAniType
{
    None,
    L2RFade,
    R2LFade,
}

public class GameWindowBase<T> : SingleMono<T> where T : GameWindowBase<T>
{
    public override SingleMode singleMode => SingleMode.Replace_Old2New;

    protected virtual bool MainGroupManaged => true;

    public bool logicOpenState { get; private set; }

    public List<Action> CloseCostActions { get; } = new List<Action>();

    Canvas canvas;

    /// <summary>
    /// 窗口物体常驻, 关闭只是隐藏画布, 协程和Update照常运行
    /// </summary>
    protected override bool Awake()
    {
        if (!base.Awake())
            return false;
        canvas = GetComponent<Canvas>();
        if (canvas == null)
            canvas = gameObject.AddComponent<Canvas>();
        canvas.enabled = logicOpenState;
        return true;
    }

    public void Show() => Show(null);

    public virtual void Show(WindowAniType? effectAni)
    {
        logicOpenState = true;
        canvas.enabled = true;
        if (MainGroupManaged)
            GameWindowManager.openMainGroup[this] = Close;
    }

    public void Close() => Close(null);

    public virtual void Close(WindowAniType? effectAni)
    {
        logicOpenState = false;
        canvas.enabled = false;
        GameWindowManager.openMainGroup.Remove(this);
        // The list is copied and cleared before running. An action that queues another action
        // therefore doesn't alter the loop, and the newly queued action waits for the next Close.
        var actions = CloseCostActions.ToArray();
        CloseCostActions.Clear();
        foreach (var action in actions)
            action();
    }
}
