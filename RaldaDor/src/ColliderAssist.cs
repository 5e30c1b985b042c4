/*
 * Passes Unity's trigger and collision messages for this object on to delegates that other code
 * assigns. A listener can then react to contacts without putting its own script on the collider's
 * object. Each message does nothing while its delegate is null.
 */
using P;
using RaldaDor;
using System;
using UnityEngine;

public class ColliderAssist : PMonoBehaviour
{
    #region Filed
    /// <summary>
    /// These are public fields, so assigning with = replaces any earlier listener, while += chains
    /// another one.
    /// </summary>
    public Action<Collider> triggerEnterHandler;
    public Action<Collider> triggerExitHandler;
    public Action<Collider> triggerStayHandler;

    /// <summary>
    /// Collision handlers receive the full Collision with its contact data. Trigger handlers get
    /// only the other Collider.
    /// </summary>
    public Action<Collision> collisionEnterHandler;
    public Action<Collision> collisionExitHandler;
    public Action<Collision> collisionStayHandler;
    #endregion

    #region System Function

    void OnTriggerEnter(Collider other)
    {
        if (triggerEnterHandler != null)
        {
            triggerEnterHandler(other);
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (triggerExitHandler != null)
        {
            triggerExitHandler(other);
        }
    }
    void OnTriggerStay(Collider other)
    {
        if (triggerStayHandler != null)
        {
            triggerStayHandler(other);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collisionEnterHandler != null)
        {
            collisionEnterHandler(collision);
        }
    }
    void OnCollisionExit(Collision collision)
    {
        if (collisionExitHandler != null)
        {
            collisionExitHandler(collision);
        }
    }
    void OnCollisionStay(Collision collision)
    {
        if (collisionStayHandler != null)
        {
            collisionStayHandler(collision);
        }
    }
    #endregion 
}
