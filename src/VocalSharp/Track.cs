using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VocalSharp
{
    /// <summary>
    /// 包含所有音轨类型的基类
    /// </summary>
    public abstract class Track
    {
        /// <summary>
        /// 音轨面板编辑器
        /// </summary>
        public static VSEditor VSEditor;
        /// <summary>
        /// 所在的工程引用
        /// </summary>
        public Project project;
        /// <summary>
        /// 轨道名
        /// </summary>
        public string Name;
        /// <summary>
        /// 轨道编辑界面
        /// </summary>
        public TrackBox TrackBox;
        /// <summary>
        /// 轨道上下文面板
        /// </summary>
        public TrackPanel TrackPanel;
        /// <summary>
        /// 轨道增益
        /// </summary>
        public float Gain
        {
            get
            {
                // The slider holds gain times 10. For example, a slider value of 5 means a gain of
                // 0.5.
                return TrackPanel.GainSlider.value / 10;
            }
            set
            {
                TrackPanel.GainSlider.value = (value * 10);
            }
        }
        /// <summary>
        /// 轨道声道
        /// </summary>
        public float Pan
        {
            get
            {
                // The slider holds pan times 100. For example, -50 means -0.5.
                return TrackPanel.PanSlider.value / 100;
            }
            set
            {
                TrackPanel.PanSlider.value = (value * 100);
            }
        }
        /// <summary>
        /// 轨道静音
        /// </summary>
        public bool IsMute
        {
            get
            {
                return this.TrackPanel.Mute.isOn;
            }
            set
            {
                this.TrackPanel.Mute.isOn = value;
            }
        }
        /// <summary>
        /// 轨道独奏
        /// </summary>
        public bool IsSolo
        {
            get
            {
                return this.TrackPanel.Solo.isOn;
            }
            set
            {
                this.TrackPanel.Solo.isOn = value;
            }
        }
        /// <summary>
        /// 这个轨道在回放时是否会响声
        /// </summary>
        public bool HasVoice
        {
            get
            {
                // Solo overrides mute. While any track in the project is soloed, only soloed
                // tracks sound.
                return IsSolo || (!project.HasSolo && !IsMute);
            }
        }
        /// <summary>
        /// 该轨道具有的总时长 单位是tick
        /// </summary>
        public abstract int Duration { get; }
        /// <summary>
        /// 该轨道具有的事件数目
        /// </summary>
        public abstract int EI { get; }
        /// <summary>
        /// 轨道在TrackBox界面上展示的头像
        /// </summary>
        public abstract Sprite Head { get; }
        /// <summary>
        /// 该轨拥有生成波形数据的总工作量
        /// </summary>
        public abstract int Total { get; }
        /// <summary>
        /// 轨道颜色
        /// </summary>
        public abstract Color Color { get; set; }
        public abstract void OnColorChange(Color color);
        /// <summary>
        /// 轨道选中的颜色
        /// </summary>
        public abstract Color SelectedColor { get; set; }
        public abstract void OnSelectedColorChange(Color color);
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected;
        /// <summary>
        /// 将轨道的指定范围的波形导出为UIVertex数组列表
        /// </summary>
        /// <param name="left">相对于gui左边的位置</param>
        /// <param name="right">gui宽</param>
        /// <returns>UIVertex数组列表</returns>
        public abstract List<UIVertex[]> GetVertices(float left, float right);
        /// <summary>
        /// 导出波形数据(rms数据)
        /// </summary>
        /// <param name="p">起始tick</param>
        /// <param name="n">tick长度</param>
        /// <returns>波形数据</returns>
        public abstract float[] GetFloatData(int p, int n);
        /// <summary>
        /// 将该轨道数据导出为wav
        /// </summary>
        /// <param name="path">目标路径</param>
        public abstract void WriteWAV(string path, out string info, out int index, out int total, out float progress);

        public Track(string name, Project project)
        {
            this.Name = name;
            this.project = project;
            // Constructing a track registers it in the project's Tracks list, so a track is never
            // created without being added.
            project.Tracks.Add(this);
        }
    }
    /// <summary>
    /// 音轨的类型，提供了该轨道的所有音符均需要有歌词与音高，以及能导出样本的特征
    /// </summary>
    public abstract class AudioTrack : Track
    {
        /// <summary>
        /// 添加音频事件
        /// </summary>
        /// <param name="pos">位置</param>
        public abstract void AddAudio(float pos);
        public AudioTrack(string name, Project project) : base(name, project)
        {
        }
    }
}
