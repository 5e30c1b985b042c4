/*
 * Wraps an IEnumerator so it can be paused, stopped and observed, running it as a coroutine on the
 * shared TaskManager. Start registers the task and starts TaskWrapper, which steps the inner
 * enumerator on each frame the task is not paused, until it ends or Stop is called. Finished is
 * then called with Stoped and cleared. StopAllTask stops and forgets every tracked task that is
 * not flagged to ignore it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RaldaDor
{
/// <summary>
/// 一次判断，协同成功，只实例化一次的整体协成任务
/// </summary>
public class Task
{
    public bool Running { get; private set; }
    public bool Paused { get; private set; }
    public bool Stoped { get; private set; }
    public bool IgnorePatchKill { get; private set; }
    public Action<bool> Finished;

    public Task(IEnumerator c, bool autoStart = true, bool bIgnore = false)
    {
        mCoroutine = c;
        if (autoStart)
        {
            Start();
        }
        IgnorePatchKill = bIgnore;
    }

    public void Start()
    {
        Running = true;
        Paused = false;
        Stoped = false;
        TaskManager.Instance.CreateWeapper(this, TaskWrapper());
    }

    public void Pause()
    {
        Paused = true;
    }

    public void Unpause()
    {
        Paused = false;
    }

    public void Stop()
    {
        Running = false;
        Stoped = true;
    }

    private IEnumerator TaskWrapper()
    {
        IEnumerator e = mCoroutine;
        // Running is checked only when the coroutine resumes, so Stop takes effect at the next
        // step, and a paused task yields null every frame.
        while (Running)
        {
            if (Paused)
                yield return null;
            else if (e != null && e.MoveNext())
                yield return e.Current;
            else
            {
                Stoped = true;
                Running = false;
            }
        }

        if (Finished != null)
            Finished(Stoped);

        Finished = null;
    }

    IEnumerator mCoroutine;
}

/// <summary>
/// 协成弱实例化类
/// </summary>
public class TaskManager : SingletonMono<TaskManager>
{
    public Task CreateTask(IEnumerator c, bool autoStart = true, bool bIgnore = false)
    {
        return new Task(c, autoStart, bIgnore);
    }

    public void CreateWeapper(Task task, IEnumerator c)
    {
        if (task != null)
        {
            mTaskList.Add(task);
            StartCoroutine(c);
        }
    }

    List<Task> mTaskList = new List<Task>();

    public void StopAllTask()
    {
        // Walking backwards lets RemoveAt drop entries without skipping any; tasks flagged
        // IgnorePatchKill stay in the list and keep running.
        for (int i = mTaskList.Count - 1; mTaskList != null && i >= 0; i--)
        {
            if (!mTaskList[i].IgnorePatchKill)
            {
                if (mTaskList[i] != null && !mTaskList[i].Stoped)
                {
                    mTaskList[i].Stop();
                }
                mTaskList.RemoveAt(i);
            }
        }
    }
}
}
