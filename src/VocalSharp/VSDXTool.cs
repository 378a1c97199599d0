using UnityEngine;
using UnityEngine.UI;

namespace VocalSharp
{
    /// <summary>
    /// 缩放工具: which symbol is edited, and its panel shown.
    /// </summary>
    public class VSDXTool : MonoBehaviour
    {
        private Symbol editSymbol;
        void Awake()
        {
            Symbol.VSDXTool = this;
        }
        /// <summary>
        /// 切换编辑的音符: the one edited until now looks normal again and its panel is hidden; the
        /// new one takes the edit look and its panel shows.
        /// </summary>
        public void ChangeEditSymbol(Symbol symbol)
        {
            if (editSymbol != null)
            {
                editSymbol.OnDeEdit();
                editSymbol.VSDXMF.gameObject.SetActive(false);
            }
            symbol.OnEdit();
            symbol.VSDXMF.gameObject.SetActive(true);
            editSymbol = symbol;
        }
    }
    /// <summary>
    /// 音符的编辑界面, shown while its symbol is edited.
    /// </summary>
    public class VSDXMF : MonoBehaviour
    {
    }
    /// <summary>
    /// 音符文件工具: the context menus of the symbol texts and dropdowns.
    /// </summary>
    public class VSDXMFTool : MonoBehaviour
    {
        public GameObject AllMenu, DoubleMenu, LastMenu, NextMenu;
        /// <summary>
        /// 菜单作用的音符序号
        /// </summary>
        public int EditLast, EditNext;
        /// <summary>
        /// 菜单作用的下拉框
        /// </summary>
        public Dropdown EditDropDown;
        void Awake()
        {
            SymbolText.VSDXMFTool = this;
            SymbolFile.VSDXMFTool = this;
        }
    }
}
