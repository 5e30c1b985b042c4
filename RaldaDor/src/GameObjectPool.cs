/*
 * Keeps reusable copies of one template. mAll records every instance ever made, and mFree queues
 * the inactive ones ready to hand out. GetObject dequeues and grows the pool by a fixed step when
 * it is empty. RecycleObject deactivates an instance, unparents it, requeues it and calls Recycle
 * on its PMonoBehaviours. DestroySelf destroys every instance and nulls both collections, after
 * which the pool cannot serve objects.
 */
using P;
using RaldaDor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameObjectPool
{
    private List<GameObject> mAll;
    private Queue<GameObject> mFree;
    private GameObject mTemplateObject;

    private string mPoolName = "";
    public string PoolName
    {
        get { return mPoolName; }
    }

    int mIncreaseAllocateSize = 4;

    /// <summary>
    /// The template's root needs a GOPBehaviour, because CreateObject writes the back reference
    /// into it.
    /// </summary>
    public GameObjectPool(string poolName, GameObject templateObject, int preAllocateSize = 4, int increaseAllocateSize = 4)
    {
        mPoolName = poolName;
        mTemplateObject = templateObject;
        mIncreaseAllocateSize = increaseAllocateSize;
        mAll = new List<GameObject>(8);
        mFree = new Queue<GameObject>(8);
        Extend(preAllocateSize);
    }

    public GameObject GetObject()
    {
        GameObject go = null;
        // haveAny is read before growing so the retry only happens for stale queued objects.
        // Example: the queue holds one destroyed object, so Dequeue yields null with haveAny true;
        // the recursion then finds the queue empty, extends by 4 and returns a fresh instance.
        // With an empty queue and a growth size of 0, Dequeue throws InvalidOperationException.
        bool haveAny = mFree.Count > 0;
        if (!haveAny)
        {
            Extend(mIncreaseAllocateSize);
        }
        go = mFree.Dequeue();

        if (go == null && haveAny)
        {
            // A free item was cleaned up, try again
            go = GetObject();
        }

        return go;
    }

    private void Extend(int size)
    {
        for (int i = 0; i < size; i++)
        {
            GameObject go = CreateObject();
            go.SetActive(false);
            if (!mFree.Contains(go))
            {
                mFree.Enqueue(go);
            }
        }
    }
    private GameObject CreateObject()
    {
        GameObject go = GameObject.Instantiate<GameObject>(mTemplateObject);
        // New instances start at the scene root, inactive, named exactly like the template.
        go.transform.SetParent(null);
        go.name = mTemplateObject.name;
        go.GetComponent<GOPBehaviour>().GOP = this;
        mAll.Add(go);
        return go;
    }

    public void RecycleObject(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        if (go.activeSelf)
        {
            go.SetActive(false);
        }
        go.transform.SetParent(null);
        // The Contains check stops an object recycled twice from being queued twice. Outside play
        // mode nothing is requeued.
        if (mFree != null && Application.isPlaying && !mFree.Contains(go))
        {
            mFree.Enqueue(go);
        }

        // The true argument includes inactive children, so every PMonoBehaviour in the hierarchy
        // gets Recycle.
        var all = go.GetComponentsInChildren<RaldaDor.PMonoBehaviour>(true);
        for (int i = 0; all != null && i < all.Length; i++)
        {
            all[i].Recycle();
        }
    }

    /// <summary>
    /// True when every created instance is back in the free queue, or after DestroySelf has nulled
    /// both collections.
    /// </summary>
    public bool IsCanFree()
    {
        if (mAll == null && mFree == null)
        {
            return true;
        }
        return mAll.Count == mFree.Count;
    }

    /// <summary>
    /// Play mode uses deferred Destroy, and edit mode uses DestroyImmediate. Entries already
    /// destroyed elsewhere are skipped.
    /// </summary>
    public void DestroySelf()
    {
        if (mAll != null)
        {
            for (int i = mAll.Count - 1; i >= 0; --i)
            {
                if (mAll[i] != null)
                {
                    if (Application.isPlaying)
                    {
                        UnityEngine.Object.Destroy(mAll[i]);
                    }
                    else
                    {
                        UnityEngine.Object.DestroyImmediate(mAll[i]);
                    }
                }
            }
            mAll.Clear();
            mAll = null;
            mFree.Clear();
            mFree = null;
        }
    }
}
