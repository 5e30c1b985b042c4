/*
 * An Image that draws nothing, since its mesh is cleared, and accepts raycasts only inside the
 * attached PolygonCollider2D, giving an invisible click area of any polygon shape.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using P.Tools;

[RequireComponent( typeof(PolygonCollider2D))]
public class PolygonImage : Image
{
    private PolygonCollider2D mPolygon;

    protected PolygonImage()
    {
        this.raycastTarget = true;
        this.useLegacyMeshGeneration = true;
    }

    private PolygonCollider2D Polygon
    {
        get
        {
            if( mPolygon == null)
            {
                mPolygon = GetComponent<PolygonCollider2D>();
            }
             return mPolygon;     
        }
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();             
    }

    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        // The screen point becomes a world point through the event camera before the overlap test.
        return this.Polygon.OverlapPoint(eventCamera.ScreenToWorldPoint(screenPoint));
    }
}
