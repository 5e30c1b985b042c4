/*
 * Keeps a wall-clock base time and relays the per-frame update, pause and quit notifications to
 * registered callbacks. Register adds a delegate to the end of its list after removing any equal
 * one. The dispatch loops walk each list from the end, so the most recently registered callback
 * runs first, and null entries are pruned as they are met. Subclasses get OnInitCompleted, which
 * runs at the end of OnAwake after the time base is set.
 */
using RaldaDor;
using P.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseApp : SingletonMono<BaseApp>
{
    protected System.Collections.Generic.List<System.Action> mUpdateList = new System.Collections.Generic.List<System.Action>();
    protected System.Collections.Generic.List<System.Action> mAppQuitList = new System.Collections.Generic.List<System.Action>();
    protected System.Collections.Generic.List<System.Action<bool>> mAppPauseList = new System.Collections.Generic.List<System.Action<bool>>();
    protected RaldaDor.Task mInitTask;

    protected long mNowUnixTime;

    /// <summary>
    /// mNowUnixTime holds the unix time at startup; whole seconds since startup are added, e.g.
    /// 1700000000 + 12.9s gives 1700000012.
    /// </summary>
    public long NowUnixTime { get { return mNowUnixTime + (long)UnityEngine.Time.realtimeSinceStartup; } }  // 现在的unix时间戳
    public DateTime NowTime { get { return GameUtils.ToLocalDateTime(NowUnixTime); } }                     // 现在的时间

    protected override void OnAwake()
    {
        base.OnAwake();

        this.StopUpdate = false;

        // Subtracting the seconds already elapsed makes NowUnixTime equal the current time. For
        // example, UtcNow 1700000010 at 3.7s since startup gives 1700000007, and at 12.9s
        // NowUnixTime reads 1700000019.
        mNowUnixTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - (long)Time.realtimeSinceStartup;
        this.OnInitCompleted();
    }

    protected virtual void OnInitCompleted() { }

    public virtual void RegisterUpdate(Action ac)
    {
        // Removing first keeps a delegate that is registered again from being called twice per
        // dispatch; it moves to the end instead.
        if (mUpdateList.Contains(ac)) mUpdateList.Remove(ac);

        mUpdateList.Add(ac);
    }

    public virtual void UnRegisterUpdate(Action ac)
    {
        if (mUpdateList.Contains(ac)) mUpdateList.Remove(ac);
    }

    public virtual void RegisterAppQuit(Action ac)
    {
        if (mAppQuitList.Contains(ac)) mAppQuitList.Remove(ac);

        mAppQuitList.Add(ac);
    }

    public virtual void UnRegisterAppQuit(Action ac)
    {
        if (mAppQuitList.Contains(ac)) mAppQuitList.Remove(ac);
    }

    public virtual void RegisterAppPause(Action<bool> ac)
    {
        if (mAppPauseList.Contains(ac)) mAppPauseList.Remove(ac);

        mAppPauseList.Add(ac);
    }

    public virtual void UnRegisterAppPause(Action<bool> ac)
    {
        if (mAppPauseList.Contains(ac)) mAppPauseList.Remove(ac);
    }


    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (null != mUpdateList)
        {
            // Walking backwards lets RemoveAt drop a null entry, or a callback unregister itself,
            // without shifting the entries not yet visited.
            for (int i = mUpdateList.Count - 1; i >= 0; i--)
            {
                if (null == mUpdateList[i]) { mUpdateList.RemoveAt(i); continue; }

                mUpdateList[i]();
            }
        }
    }

    protected void OnApplicationPause(bool pause)
    {

        for (int i = mAppPauseList.Count - 1; i >= 0; i--)
        {
            if (null == mAppPauseList[i]) { mAppPauseList.RemoveAt(i); continue; }

            mAppPauseList[i](pause);
        }
    }

    protected void OnApplicationQuit()
    {
        for (int i = mAppQuitList.Count - 1; i >= 0; i--)
        {
            if (null == mAppQuitList[i]) { mAppQuitList.RemoveAt(i); continue; }

            mAppQuitList[i]();
        }
    }
}
