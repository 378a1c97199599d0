using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace VocalSharp
{
    /// <summary>
    /// 锚点: the overlay of pitch anchors (x = tick, y = pitch), kept in x order. While shown it
    /// ends with VSPlugin.AnchorPlugin.Cancel.
    /// </summary>
    public class Anchor : MonoBehaviour
    {
        public List<Vector2> Anchors = new List<Vector2>();
        public bool isParameter;
        void OnEnable()
        {
            VSPlugin.AnchorPlugin.Cancel.AddListener(Cancel);
        }
        void OnDisable()
        {
            VSPlugin.AnchorPlugin.Cancel.RemoveListener(Cancel);
        }
        /// <summary>
        /// 插入锚点 after those at or left of it; returns its index.
        /// </summary>
        public int InsertAnchor(Vector2 point)
        {
            int index = Anchors.FindLastIndex(anchor => anchor.x <= point.x) + 1;
            Anchors.Insert(index, point);
            return index;
        }
        private void Cancel()
        {
            Anchors.Clear();
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 插件事件
    /// </summary>
    public static class VSPlugin
    {
        public static class AnchorPlugin
        {
            /// <summary>
            /// 取消未提交的锚点
            /// </summary>
            public static UnityEvent Cancel = new UnityEvent();
        }
    }
}
