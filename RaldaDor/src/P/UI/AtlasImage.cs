/*
 * A UI Image that picks its sprite by name from an Atlas instead of holding a direct sprite
 * reference. Setting spriteName, as a plain name or as "atlas$sprite", may fetch the Atlas from
 * AtlasManager and marks the graphic dirty; SetMaterialDirty then resolves the name to a sprite in
 * the current atlas. m_AtlasName and m_SpriteName are serialized so that Start can find the atlas
 * again by name when the reference is missing.
 */
namespace P.UI
{
    using System.Security;
    using UnityEngine;
    using UnityEngine.UI;
    using RaldaDor;

    [AddComponentMenu("PUI/Atlas Image")]
    public class AtlasImage : Image
    {
        protected AtlasImage()
        {
        }

        private GameObject mCachedGameObject;

        private Transform mCachedTransform;

        private RectTransform mCachedRect;

        /// <summary>
        /// These cached accessors read gameObject, transform and the RectTransform once and reuse
        /// them on later calls.
        /// </summary>
        public GameObject CachedGameObject
        {
            get
            {
                if (mCachedGameObject == null)
                {
                    mCachedGameObject = gameObject;
                }

                return mCachedGameObject;
            }
        }

        public Transform CachedTransform
        {
            get
            {
                if (mCachedTransform == null)
                {
                    mCachedTransform = transform;
                }

                return mCachedTransform;
            }
        }

        public RectTransform CachedRect
        {
            get
            {
                if (mCachedRect == null)
                {
                    mCachedRect = CachedTransform as RectTransform;
                }

                return mCachedRect;
            }
        }

        [SerializeField]
        private string m_SpriteName;

        public string spriteName
        {
            get { return m_SpriteName; }
            set
            {
                // The setter acts only on a change: a plain name must differ from m_SpriteName,
                // and an "atlas$sprite" value must differ from m_AtlasName + "$" + m_SpriteName.
                // For "Icons$sword", "Icons" is compared with m_AtlasName ignoring case, and the
                // atlas is reloaded only when the names differ or the reference is null; "sword"
                // becomes the sprite name.
                if (value.IndexOf("$") < 0 && m_SpriteName != value || value.IndexOf("$") >= 0 && !value.Equals(m_AtlasName + "$" + m_SpriteName))
                {
                    if (value.IndexOf("$") >= 0)
                    {
                        var sps = value.Split('$');
                        if (!sps[0].ToLower().Equals(m_AtlasName.ToLower()))
                        {
                            m_Atlas = SingletonMono<AtlasManager>.Instance.GetAtlas(sps[0]);
                            m_AtlasName = m_Atlas.name;
                        }
                        else if (m_Atlas == null) //红点模式和战争迷雾的时候,这个componet会隐掉,所以后面切换回来的时候点会找不到
                        {
                            m_Atlas = SingletonMono<AtlasManager>.Instance.GetAtlas(sps[0]);
                        }
                        m_SpriteName = sps[1];
                    }
                    else
                    {
                        if (m_Atlas == null)
                        {
                            CheckAtlas();
                        }
                        m_SpriteName = value;
                    }
                    SetAllDirty();
                }
            }
        }

        [SerializeField]
        private string m_AtlasName = string.Empty;

        [SerializeField] private Atlas m_Atlas;

        public Atlas atlas
        {
            get { return m_Atlas; }
            set
            {
                if (m_Atlas != value)
                {
                    m_Atlas = value;
                    SetAllDirty();
                }
            }
        }

        /// <summary>
        /// Holds the last non-empty sprite name seen by SetMaterialDirty, so the sprite can be
        /// restored after spriteName is cleared.
        /// </summary>
        string lastSpriteName = "";

        protected override void Start()
        {
            if (m_Atlas == null)
            {
                CheckAtlas();
                SetAllDirty();
            }
        }

        public override void SetMaterialDirty()
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                // With an empty spriteName the sprite is looked up again from lastSpriteName, and
                // m_SpriteName is refilled from the result, or set to "" when there is no atlas or
                // no match.
                sprite = atlas ? atlas.GetSprite(lastSpriteName) : null;
                m_SpriteName = sprite ? sprite.name : "";
            }
            else
            {
                sprite = atlas ? atlas.GetSprite(spriteName) : null;
                lastSpriteName = spriteName;
            }

            base.SetMaterialDirty();
        }

        public void SaveAtlasName()
        {
            // Stores the atlas name when it is missing or differs other than in case; a missing
            // sprite name is taken from the current sprite, if there is one.
            if (m_Atlas != null && (string.IsNullOrEmpty(m_AtlasName) || !m_AtlasName.ToLower().Equals(m_Atlas.name.ToLower())))
            {
                m_AtlasName = m_Atlas.name;
                if (string.IsNullOrEmpty(m_SpriteName) && sprite != null)
                {
                    m_SpriteName = sprite.name;
                }
            }
            else if (m_Atlas == null)
            {
                // With no atlas both names are cleared, leaving nothing for Start or CheckAtlas to
                // look up.
                m_AtlasName = string.Empty;
                m_SpriteName = string.Empty;
            }
        }


        /// <summary>
        /// The stored atlas name is preferred; without it the atlas comes from the part before "$"
        /// in spriteName, and a plain name leaves m_Atlas unchanged.
        /// </summary>
        private void CheckAtlas()
        {
            if (!string.IsNullOrEmpty(m_AtlasName))
            {
                m_Atlas = SingletonMono<AtlasManager>.Instance.GetAtlas(m_AtlasName);
            }
            else
            {
                var sps = spriteName.Split('$');
                if (sps != null && sps.Length > 1)
                {
                    m_Atlas = SingletonMono<AtlasManager>.Instance.GetAtlas(sps[0]);
                }
            }
        }
    }
}
