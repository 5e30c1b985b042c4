/*
 * Base for UI screens, with the same show and hide bookkeeping as items, plus teardown through the
 * game object and UI managers. A screen can add a black mask that stretches behind its content and
 * can close the screen when clicked. CheckBangs moves the top edge of full-screen layouts down on
 * tall displays; if it runs before AddBlackMask, the mask still covers the area it gave up.
 */
using System;
using P.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace RaldaDor
{
    public class BaseUI : BaseBehaviour
    {
        /// <summary>
        /// 当前界面显示状态
        /// </summary>
        [HideInInspector]
        public bool IsShow { get; protected set; }
        private int mBlackTopOffset;


        // 显示界面
        public virtual void Show(params object[] parameters)
        {
            if(CachedGameObject.activeSelf != IsShow)
            {
                IsShow = CachedGameObject.activeSelf;
            }
            if (!IsShow)
            {
                IsShow = true;
                OnShown(parameters);
            }
        }

        /// <summary>
        /// 显示完成
        /// </summary>
        protected virtual void OnShown(params object[] parameters)
        {
            CachedGameObject.SetActive(true);
        }

        // 隐藏界面
        public virtual void Hide(params object[] parameters)
        {
            if (CachedGameObject.activeSelf != IsShow)
            {
                IsShow = CachedGameObject.activeSelf;
            }
            if (IsShow)
            {
                IsShow = false;
                OnHiden(parameters);
            }
        }

        /// <summary>
        /// 隐藏完成
        /// </summary>
        protected virtual void OnHiden(params object[] parameters)
        {
            CachedGameObject.SetActive(false);
        }
        

        /// <summary>
        /// 销毁界面
        /// </summary>
        public virtual void DestroySelf()
        {
            // The screen is removed from the UI manager's map under its game object name.
            Singleton<GameObjectManager>.Instance.DestroyObject(CachedGameObject, true);
            Singleton<UIManager>.Instance.RemoveUIFromMap(CachedGameObject.name);
        }


        /// 全屏黑幕
        protected GameObject mBlackMask;
        protected Image mBlackMaskImg;

        /// <summary>
        /// The mask is added at most once per screen; later calls return at once. Alpha scales
        /// black, so the default 0.6 gives colour (0,0,0,0.6). SetAsFirstSibling draws the mask
        /// beneath the screen's other children. When isClose is set and no callback is given, a
        /// click destroys the screen.
        /// </summary>
        protected void AddBlackMask(bool isClose = false,float alpha = 0.6f, Action onClose = null)
        {
            //如果打开过一次目前暂时还不处理
            if (mBlackMask != null)
                return;

            mBlackMask = new GameObject("BlackMask");
            RectTransform rectTrans = mBlackMask.AddComponent<RectTransform>();
            rectTrans.SetRoot(CachedTransform, true);
            rectTrans.SetAsFirstSibling();
            mBlackMaskImg = mBlackMask.AddComponent<Image>();
            mBlackMaskImg.color = Color.black * alpha;
            rectTrans.anchorMin = Vector3.zero;
            rectTrans.anchorMax = Vector3.one;
            rectTrans.offsetMin = Vector3.zero;
            // The top offset is the negated bangs offset: 0 normally, and +44 after CheckBangs set
            // -44, so the mask reaches back over the 44 units the screen gave up.
            rectTrans.offsetMax = Vector3.up * -mBlackTopOffset;

            if (isClose)
            {
                if (onClose == null)
                {
                    onClose = DestroySelf;
                }

				ClickEventTriggerListener.Get(mBlackMask,"btnclick").onClick = onClose;
            }
        }

		protected void CheckBangs()
        {
			// Applies only when height divided by width is at least 2, as with 1080 by 2160, which
			// gives 2.0, and only to a rect stretched over its whole parent.
			if (Singleton<UIManager>.Instance.SCREEN_SIZE.y / Singleton<UIManager>.Instance.SCREEN_SIZE.x >= 2 && CachedRect != null)
            {
				if (CachedRect.anchorMin.Equals(Vector2.zero) && CachedRect.anchorMax.Equals(Vector2.one))
                {
                    mBlackTopOffset = -44;
                    CachedRect.offsetMax = Vector2.up * mBlackTopOffset;
                }
            }
        }
    }
}
