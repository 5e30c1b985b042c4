// Stand-in for SuperScrollView's LoopListView: one clone of the item template per index, laid out one after another.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace P.UI
{
    public class LoopListView : MonoBehaviour
    {
        /// <summary>Inactive template inside the content; clones go beside it, named template name + index, and get a LoopListViewItem if it has none.</summary>
        [SerializeField] private GameObject mItemPrefab;
        private readonly List<LoopListViewItem> mItems = new List<LoopListViewItem>();
        private Action<LoopListViewItem> mOnRefresh;
        private int mCount;

        public void InitListView(int count, Action<LoopListViewItem> onRefresh)
        {
            mOnRefresh = onRefresh;
            SetListItemCount(count);
        }

        /// <summary>
        /// Shows count items (cloning the template as needed), hides the rest and refreshes the shown ones.
        /// Every item is shown at once, nothing scrolls, so resetPos has nothing to reset.
        /// </summary>
        public void SetListItemCount(int count, bool resetPos = true)
        {
            mCount = count;
            while (mItems.Count < count)
            {
                GameObject go = Instantiate(mItemPrefab, mItemPrefab.transform.parent);
                go.name = mItemPrefab.name + mItems.Count;
                LoopListViewItem item = go.GetComponent<LoopListViewItem>();
                mItems.Add(item != null ? item : go.AddComponent<LoopListViewItem>());
            }
            for (int i = 0; i < mItems.Count; i++)
            {
                mItems[i].ItemIndex = i;
                mItems[i].gameObject.SetActive(i < count);
            }
            RefreshShownItems();
        }

        public void RefreshShownItems()
        {
            for (int i = 0; i < mCount; i++)
            {
                mOnRefresh(mItems[i]);
            }
            OnItemSizeChanged(0);
        }

        /// <summary>Places the items after index again, each after the one before by that one's sizeDelta; the first stays where the template is.</summary>
        public void OnItemSizeChanged(int index)
        {
            for (int i = Math.Max(index, 0) + 1; i < mCount; i++)
            {
                RectTransform prev = (RectTransform)mItems[i - 1].transform;
                Vector2 size = prev.sizeDelta;
                ((RectTransform)mItems[i].transform).anchoredPosition = prev.anchoredPosition + new Vector2(0, -size.y);
            }
        }
    }
}
