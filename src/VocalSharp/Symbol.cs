using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VocalSharp
{
    //每个轨道缩放工具的音符的行为
    public class Symbol : MonoBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// 缩放工具类
        /// </summary>
        public static VSDXTool VSDXTool;
        /// <summary>
        /// Starting at -0.5 keeps a click in the first half second after startup from counting as a
        /// double click.
        /// </summary>
        private float LastClickTime = -0.5f;
        /// <summary>
        /// 该音符对应的界面
        /// </summary>
        public VSDXMF VSDXMF;
        public Color BackColor;
        public Color EditBackColor;
        public Color TextColor;
        public Color EditTextColor;
        public Text text;
        // Start is called before the first frame update
        void Start()
        {


        }

        // Update is called once per frame
        void Update()
        {

        }
        public void OnPointerDown(PointerEventData pointerEventData)
        {
            // Two presses less than 0.5 s apart in real time (unaffected by timeScale) switch the
            // edited symbol.
            if (Time.realtimeSinceStartup - LastClickTime < 0.5f) //双击判断
                VSDXTool.ChangeEditSymbol(this);
            LastClickTime = Time.realtimeSinceStartup;
        }
        /// <summary>
        /// 音符显示为编辑样式
        /// </summary>
        public void OnEdit()
        {
            GetComponent<Image>().color = EditBackColor;
            text.color = EditTextColor;
        }
        /// <summary>
        /// 音符恢复原样
        /// </summary>
        public void OnDeEdit()
        {
            GetComponent<Image>().color = BackColor;
            text.color = TextColor;
        }
    }
}
