/*
 * Turns a horizontal pointer drag into an offset in screen pixels from where the drag began.
 * Listeners hear three events in order: one at the start, one with the offset on each move, and
 * one at the end. The typed-input subclass fires the same three events at once after a parsed
 * edit, so listeners can handle both paths alike. The hover and drag flags are static, shared by
 * every instance.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 拖动数值: a drag gives the distance dragged, from the drag's start.
/// </summary>
public class DragValue : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Static, so one control's pointer exit clears the hover flag for all controls.
    /// </summary>
    public static bool isDragging, isHover;
    public UnityEvent OnValueGet = new UnityEvent();
    public UnityEvent<float> OnValueChange = new UnityEvent<float>();
    public UnityEvent OnValueSubmit = new UnityEvent();
    private float startX;
    public void OnPointerEnter(PointerEventData eventData)
    {
        isHover = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        isHover = false;
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
        startX = eventData.position.x;
        OnValueGet.Invoke();
    }
    public void OnDrag(PointerEventData eventData)
    {
        // The offset is measured from the start, not summed: a start at x=100 gives 30 at x=130
        // and -10 at x=90.
        OnValueChange.Invoke(eventData.position.x - startX);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
        OnValueSubmit.Invoke();
    }
}
/// <summary>
/// 可输入的拖动数值: also takes a typed value through its input field.
/// </summary>
public class DragInputValue : DragValue
{
    public InputField InputField;
    void Awake()
    {
        InputField.onEndEdit.AddListener(OnInputEnd);
    }
    private void OnInputEnd(string text)
    {
        // Text that float.TryParse rejects fires no event.
        if (!float.TryParse(text, out float value)) return;
        OnValueGet.Invoke();
        // The typed value is passed as it stands, not as an offset.
        OnValueChange.Invoke(value);
        OnValueSubmit.Invoke();
    }
}
