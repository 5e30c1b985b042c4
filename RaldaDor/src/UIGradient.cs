/*
 * Mesh effect that colors a graphic's vertices with a linear gradient from StartColor to EndColor
 * along x or y, measured across the mesh's own bounds. With MirrorEffect on, ModifyMesh first
 * squeezes the mesh into the left or lower half of the rect and colors it. It then appends a
 * mirrored copy of the quad over the other half, so the gradient reaches EndColor at the center
 * and runs back. SetNativeSize sizes the rect to match, doubling the mirrored axis.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/UIGradient")]
public class UIGradient : BaseMeshEffect
{
    protected const int AxisX = 0;
    protected const int AxisY = 1;

    public bool Horizontal = false;
    public bool MirrorEffect = false;

    public Color32 StartColor = Color.white;
    public Color32 EndColor = Color.black;

    /// <summary>
    /// Scratch values rewritten on every ModifyMesh call; nothing else reads them.
    /// </summary>
    float mColorLerpT = 0;
    float mTopX = 0;
    float mTopY = 0;
    float mBottomX = 0;
    float mBottomY = 0;

    public override void ModifyMesh(VertexHelper helper)
    {
        if (!IsActive() || helper.currentVertCount == 0)
            return;

        Rect rect = this.graphic.GetPixelAdjustedRect();

        // Shrinking happens before bounds are measured, so the gradient spans only the half that
        // is kept.
        ShrinkVert(helper, rect);
        // Twice the center, because reflecting a coordinate p about the center gives doubleCenter
        // - p.
        Vector2 doubleCenter = rect.center * 2;

        #region Calculate boundary
        List<UIVertex> verts = new List<UIVertex>();
        helper.GetUIVertexStream(verts);
        mBottomX = verts[0].position.x;
        mTopX = verts[0].position.x;
        mBottomY = verts[0].position.y;
        mTopY = verts[0].position.y;

        for (int i = 1; i < verts.Count; i++)
        {
            if (verts[i].position.x > mTopX)
                mTopX = verts[i].position.x;
            else if (verts[i].position.x < mBottomX)
                mBottomX = verts[i].position.x;

            if (verts[i].position.y > mTopY)
                mTopY = verts[i].position.y;
            else if (verts[i].position.y < mBottomY)
                mBottomY = verts[i].position.y;
        }
        #endregion

        if (Horizontal)
        {
            float uiElementWidth = mTopX - mBottomX;

            UIVertex uiVertex = new UIVertex();
            for (int i = 0; i < helper.currentVertCount; i++)
            {
                helper.PopulateUIVertex(ref uiVertex, i);

                // t is 0 at the left bound and 1 at the right; with bounds -50 and 0, x = -25
                // gives 0.5.
                mColorLerpT = (uiVertex.position.x - mBottomX) / uiElementWidth;

                uiVertex.color = Color32.Lerp(StartColor, EndColor, mColorLerpT);
                helper.SetUIVertex(uiVertex, i);
            }

            if (MirrorEffect)
            {
                SimpleMirrorHor(helper, doubleCenter.x);
            }
        }
        else
        {
            float uiElementHeight = mTopY - mBottomY;

            UIVertex uiVertex = new UIVertex();
            for (int i = 0; i < helper.currentVertCount; i++)
            {
                helper.PopulateUIVertex(ref uiVertex, i);

                mColorLerpT = (uiVertex.position.y - mBottomY) / uiElementHeight;

                uiVertex.color = Color32.Lerp(StartColor, EndColor, mColorLerpT);
                helper.SetUIVertex(uiVertex, i);
            }

            if (MirrorEffect)
            {
                SimpleMirrorVer(helper, doubleCenter.y);
            }
        }
    }

    /// <summary>镜像先X轴吧，目前是写死的顺序，如果顶点定义变化，要对应修改</summary>
    protected void SimpleMirrorHor(VertexHelper vh, float doubleX)
    {
        // The two added vertices become indices 4 and 5 only when the mesh holds exactly the four
        // vertices of a simple quad; the triangles join them to vertices 2 and 3 at the seam.
        AddMirrorVert(vh, 0, AxisX, doubleX);
        AddMirrorVert(vh, 1, AxisX, doubleX);
        vh.AddTriangle(2, 4, 3);
        vh.AddTriangle(2, 5, 4);
    }

    protected void SimpleMirrorVer(VertexHelper vh, float doubleY)
    {
        AddMirrorVert(vh, 0, AxisY, doubleY);
        AddMirrorVert(vh, 3, AxisY, doubleY);
        vh.AddTriangle(2, 1, 4);
        vh.AddTriangle(2, 4, 5);
    }

    protected static void AddMirrorVert(VertexHelper vh, int srcVertIdx, int axis, float doubleCenter)
    {
        UIVertex vert = UIVertex.simpleVert;
        vh.PopulateUIVertex(ref vert, srcVertIdx);
        Vector3 pos = vert.position;
        // With doubleCenter 0, a vertex at x = -50 lands at 50; the copy keeps the source color,
        // so the gradient is mirrored too.
        pos[axis] = doubleCenter - pos[axis];
        vert.position = pos;
        vh.AddVert(vert);
    }

    protected void ShrinkVert(VertexHelper vh, Rect rect)
    {
        int count = vh.currentVertCount;

        UIVertex vert = UIVertex.simpleVert;
        for (int i = 0; i < count; i++)
        {
            vh.PopulateUIVertex(ref vert, i);
            Vector3 pos = vert.position;
            if (MirrorEffect)
            {
                if (Horizontal)
                {
                    // Averaging with the rect's left edge halves the distance from it: for rect.x
                    // -50, x = 50 becomes 0 and -50 stays put.
                    pos.x = (rect.x + pos.x) * 0.5f;
                }
                else
                {
                    pos.y = (rect.y + pos.y) * 0.5f;
                }
            }
            vert.position = pos;
            vh.SetUIVertex(vert, i);
        }
    }

    public RectTransform CachedRect
    {
        get
        {
            if (null == mCachedRect)
            {
                mCachedRect = GetComponent<RectTransform>();
            }
            return mCachedRect;
        }
    }
    RectTransform mCachedRect;

    public void SetNativeSize()
    {
        Image overrideImage = this.graphic as Image;
        if (null == overrideImage)
        {
            return;
        }

        Sprite overrideSprite = overrideImage.overrideSprite;
        if (null == overrideSprite)
        {
            return;
        }

        float w = overrideSprite.rect.width / overrideImage.pixelsPerUnit;
        float h = overrideSprite.rect.height / overrideImage.pixelsPerUnit;

        // Collapsing the anchors to one point makes sizeDelta the full size.
        CachedRect.anchorMax = CachedRect.anchorMin;

        if (MirrorEffect)
        {
            // The mirrored mesh shows the sprite twice along that axis, so it gets twice the room.
            CachedRect.sizeDelta = Horizontal ? new Vector2(w * 2f, h) : new Vector2(w, h * 2f);
        }
        else
        {
            CachedRect.sizeDelta = new Vector2(w, h);
        }

        // Marks the vertices dirty so the effect runs again at the new size.
        overrideImage.SetVerticesDirty();
    }
}
