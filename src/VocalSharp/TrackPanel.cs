using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VocalSharp
{
    /// <summary>
    /// 轨道上下文面板: the mixer controls that Track's Gain, Pan, IsMute and IsSolo read and write.
    /// </summary>
    public class TrackPanel : MonoBehaviour
    {
        public Slider GainSlider, PanSlider;
        public Toggle Mute, Solo;
    }
    /// <summary>
    /// 轨道编辑界面: the track's outline.
    /// </summary>
    public class TrackBox : MonoBehaviour
    {
        public Track Track;
        public List<UIVertex[]> Vertices = new List<UIVertex[]>();
        public void Draw()
        {
            Vertices = Track.GetVertices(0, GetComponent<RectTransform>().rect.width);
        }
    }
}
