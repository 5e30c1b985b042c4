// Stand-in for Unity's uGUI (UnityEngine.UI and CanvasGroup): graphics keep their colour, sprite, text and mesh
// hooks; nothing is drawn, so no geometry pass runs and the dirty calls are hooks for subclasses.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float mAlpha = 1;

        public float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
    }
}

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;

        public static readonly UIVertex simpleVert = new UIVertex { color = Color.white };
    }

    /// <summary>A mesh being built: vertices and the triangles over them, three indices each.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> mVerts = new List<UIVertex>();
        readonly List<int> mIndices = new List<int>();

        public int currentVertCount => mVerts.Count;
        public void Clear()
        {
            mVerts.Clear();
            mIndices.Clear();
        }
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = mVerts[i];
        public void SetUIVertex(UIVertex vertex, int i) => mVerts[i] = vertex;
        public void AddVert(UIVertex v) => mVerts.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) => mIndices.AddRange(new[] { idx0, idx1, idx2 });
        /// <summary>Fills the list with one vertex per triangle corner, in triangle order.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(mIndices.Select(i => mVerts[i]));
        }
    }

    public class Graphic : UIBehaviour
    {
        [SerializeField] Color mColor = Color.white;
        public bool raycastTarget = true;
        /// <summary>Unity's switch for the old Mesh-based generation; the stand-in only has VertexHelper.</summary>
        protected bool useLegacyMeshGeneration;

        public virtual Color color
        {
            get => mColor;
            set
            {
                mColor = value;
                SetVerticesDirty();
            }
        }
        public RectTransform rectTransform => transform as RectTransform;
        public Rect GetPixelAdjustedRect() => rectTransform.rect;

        protected override void OnEnable() => SetAllDirty();
        public void SetAllDirty()
        {
            SetMaterialDirty();
            SetVerticesDirty();
        }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite mSprite;
        [SerializeField] float mFillAmount = 1;

        public Sprite sprite
        {
            get => mSprite;
            set
            {
                if (mSprite == value) return;
                mSprite = value;
                SetAllDirty();
            }
        }
        public Sprite overrideSprite => mSprite;
        /// <summary>Sprites have 100 pixels per unit, as has the canvas reference, so one.</summary>
        public float pixelsPerUnit => 1;
        public float fillAmount
        {
            get => mFillAmount;
            set
            {
                mFillAmount = Mathf.Clamp01(value);
                SetVerticesDirty();
            }
        }

        /// <summary>Sizes the rect to the sprite's pixels (anchors collapsed onto anchorMin); no sprite, no change.</summary>
        public void SetNativeSize()
        {
            if (mSprite == null) return;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = mSprite.rect.size / pixelsPerUnit;
            SetAllDirty();
        }

        /// <summary>Whether a click at the point hits the image; the whole rect does.</summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) => true;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string mText = "";
        public int fontSize = 14;

        public virtual string text
        {
            get => mText;
            set
            {
                mText = value ?? "";
                SetVerticesDirty();
            }
        }
        /// <summary>The width of the text without its rich-text tags: a CJK character is fontSize wide, any other half that.</summary>
        public float preferredWidth => Regex.Replace(mText, "<[^>]*>", "").Sum(c => c >= 0x2E80 ? 1f : 0.5f) * fontSize;
    }

    public class Slider : UIBehaviour
    {
        public float minValue;
        public float maxValue = 1;
        [SerializeField] float mValue;

        /// <summary>Kept within minValue..maxValue.</summary>
        public float value { get => mValue; set => mValue = Mathf.Clamp(value, minValue, maxValue); }
    }

    /// <summary>Only looked up as a component; clicks on it reach the game through ClickEventTriggerListener.</summary>
    public class Button : UIBehaviour { }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();

        public abstract void ModifyMesh(VertexHelper vh);
    }

    /// <summary>Only looked up as a component and switched on or off; nothing is drawn, so it changes no mesh.</summary>
    public class Outline : UIBehaviour { }
}
