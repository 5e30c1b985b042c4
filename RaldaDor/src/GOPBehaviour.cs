/*
 * Marks a pooled prefab: GameObjectPool sets GOP on each instance it creates, and the two sizes
 * are exposed as editable counts.
 */
using P;
using RaldaDor;
using UnityEngine;
using UnityEngine.Events;

public class GOPBehaviour : PMonoBehaviour
{
    public GameObjectPool GOP;

    public int PreAllocateSize = 4;
    public int IncreaseAllocateSize = 4;


    /// <summary>
    /// Destroys the object outright instead of returning it to GOP.
    /// </summary>
    public void DestroySelf(bool isImmediate = false)
    {
        if (isImmediate)
        {
            GameObject.DestroyImmediate(CachedGameObject);
        }
        else
        {
            GameObject.Destroy(CachedGameObject);
        }
    }
}
