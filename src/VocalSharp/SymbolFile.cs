/*
 * A dropdown in the VSDXMFTool editor view. When the selected option starts with '#', its label is
 * shown bold italic; otherwise it is plain and black. Any click closes the tool's four menus, and
 * a right click opens DoubleMenu at the mouse and makes this dropdown the tool's EditDropDown. The
 * static VSDXMFTool must be assigned before any click arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VocalSharp
{
	public class SymbolFile : MonoBehaviour, IPointerClickHandler
	{
		public static VSDXMFTool VSDXMFTool;

		// Start is called before the first frame update
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{

		}
		public void OnDropDownValueChange(int value)
		{
			// An option with empty text would make this index throw. The bold italic branch leaves
			// the label's colour unchanged.
			if (GetComponent<Dropdown>().options[value].text[0] == '#')
			{
				transform.Find("Label").GetComponent<Text>().fontStyle = FontStyle.BoldAndItalic;
			}
			else
			{
				transform.Find("Label").GetComponent<Text>().fontStyle = FontStyle.Normal;
				transform.Find("Label").GetComponent<Text>().color = Color.black;
			}
		}
		public void OnPointerClick(PointerEventData eventData)
		{
			VSDXMFTool.AllMenu.SetActive(false);
			VSDXMFTool.DoubleMenu.SetActive(false);
			VSDXMFTool.LastMenu.SetActive(false);
			VSDXMFTool.NextMenu.SetActive(false);
			// A dropdown with no options is closed, so an empty list never opens.
			if (GetComponent<Dropdown>().options.Count == 0)
				GetComponent<Dropdown>().Hide();
			if (eventData.button == PointerEventData.InputButton.Right)
			{
				GetComponent<Dropdown>().Hide();
				VSDXMFTool.EditDropDown = GetComponent<Dropdown>();
				VSDXMFTool.DoubleMenu.GetComponent<RectTransform>().position = Input.mousePosition;
				VSDXMFTool.DoubleMenu.SetActive(true);
			}
		}
	}
}
