using UnityEngine;
using UnityEngine.UI;

namespace VocalSharp
{
    /// <summary>
    /// 钢琴窗上一个音符的界面
    /// </summary>
    public class NoteSelf : MonoBehaviour
    {
        public Note Note;
        /// <summary>
        /// 音符背景, in the singer's colour or its selected colour
        /// </summary>
        public Image Back;
    }
}
