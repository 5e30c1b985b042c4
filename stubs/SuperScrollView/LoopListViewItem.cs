// Stand-in for SuperScrollView's LoopListViewItem: marks one row of a LoopListView and holds its index.
using UnityEngine;

namespace P.UI
{
    public class LoopListViewItem : MonoBehaviour
    {
        public int ItemIndex { get; set; }
    }
}
