/*
 * SymbolType marks a text item as a Last, Now or Next entry in the VSDXMFTool view. Any click
 * closes the tool's four menus. A right click on a Last or Next entry stores the item's sibling
 * index in EditLast or EditNext and opens the matching menu at the mouse. A right click on a Now
 * entry only closes the menus.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VocalSharp
{
	public enum SymbolType
	{
		Last,
		Now,
		Next
	}
    public class SymbolText : MonoBehaviour, IPointerClickHandler
    {
		public static VSDXMFTool VSDXMFTool;
		public SymbolType SymbolType;

		public void OnPointerClick(PointerEventData eventData)
        {
			VSDXMFTool.AllMenu.SetActive(false);
			VSDXMFTool.DoubleMenu.SetActive(false);
			VSDXMFTool.LastMenu.SetActive(false);
			VSDXMFTool.NextMenu.SetActive(false);
			if (eventData.button == PointerEventData.InputButton.Right)
			{
				switch (SymbolType)
				{
					case SymbolType.Last:
						// The sibling index is the item's position under its parent, which the
						// menu actions use to tell which entry was clicked.
						VSDXMFTool.EditLast = transform.GetSiblingIndex();
						VSDXMFTool.LastMenu.GetComponent<RectTransform>().position = Input.mousePosition;
						VSDXMFTool.LastMenu.SetActive(true);
						break;
					case SymbolType.Next:
						VSDXMFTool.EditNext = transform.GetSiblingIndex();
						VSDXMFTool.NextMenu.GetComponent<RectTransform>().position = Input.mousePosition;
						VSDXMFTool.NextMenu.SetActive(true);
						break;
				}
			}
		}

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
