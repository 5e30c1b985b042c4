/*
 * Show and hide state for a reusable item, kept in IsShow and brought in step with the game
 * object's own active flag. Show and Hide first copy activeSelf into IsShow when the two differ,
 * so an object toggled elsewhere is not shown or hidden twice. The virtual OnShow and OnHide then
 * do the actual activation, and they run only on a real change.
 */
using P.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace RaldaDor
{
    public class BaseItem : BaseBehaviour
    {
        /// <summary>
        /// 当前界面显示状态
        /// </summary>
        [HideInInspector]
        public bool IsShow { get; protected set; }

        // 显示界面
        public void Show(params object[] parameters)
        {
            if (CachedGameObject.activeSelf != IsShow)
            {
                IsShow = CachedGameObject.activeSelf;
            }
            if (!IsShow)
            {
                IsShow = true;
                OnShow(parameters);
            }
        }

        /// <summary>
        /// 显示完成
        /// </summary>
        protected virtual void OnShow(params object[] parameters)
        {
            CachedGameObject.SetActive(true);
        }

        // 隐藏界面
        public void Hide(params object[] parameters)
        {
            if (CachedGameObject.activeSelf != IsShow)
            {
                IsShow = CachedGameObject.activeSelf;
            }
            if (IsShow)
            {
                IsShow = false;
                OnHide(parameters);
            }
        }

        /// <summary>
        /// 隐藏完成
        /// </summary>
        protected virtual void OnHide(params object[] parameters)
        {
            CachedGameObject.SetActive(false);
        }

        /// <summary>
        /// 销毁界面
        /// </summary>
        public void DestroySelf()
        {
			// Destroys the whole game object, not just this component.
			Destroy(CachedGameObject);
        }
    }
}
