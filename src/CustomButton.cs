/*
 * Gives a UI button a pressed look by moving all of its direct child RectTransforms 5 units down
 * while the pointer is held on it and back up on release. Leaving the button while still held
 * lifts the children, and coming back pushes them down again. SetDown keeps the offset from being
 * applied twice in a row.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,  IPointerDownHandler, IPointerUpHandler {

    RectTransform[] children;
    Selectable selectable;
    /// <summary>
    /// Set by pointer down and cleared by pointer up; enter and exit events only move the children
    /// while this is set.
    /// </summary>
    bool pointerDown;
    /// <summary>
    /// Whether the 5-unit offset is applied now, so repeated calls in the same direction do
    /// nothing.
    /// </summary>
    bool down;

    private void Start()
    {
        selectable = GetComponent<Selectable>();
        children = new RectTransform[transform.childCount];
        for(int i = 0; i < transform.childCount; i++)
        {
            children[i] = (RectTransform)transform.GetChild(i);
        }
    }

    public void OnPointerDown(PointerEventData e)
    {
        pointerDown = true;
        SetDown(true);
    }

    public void OnPointerUp(PointerEventData e)
    {
        pointerDown = false;
        SetDown(false);
    }


    public void OnPointerEnter(PointerEventData e)
    {
        if (pointerDown)
        {
            SetDown(true);
        }
    }

    public void OnPointerExit(PointerEventData e)
    {
        if (pointerDown)
        {
            SetDown(false);
        }
    }

    /// <summary>
    /// The children move only when the requested state differs from down, so each press adds one
    /// offset and each release takes it away. While the Selectable is not interactable the children
    /// stay put and down is left as it is.
    /// </summary>
    void SetDown(bool d)
    {
        if (!selectable.interactable)
        {
            return;
        }

        if(down && d)
        {
            return;
        }

        if (!down && !d)
        {
            return;
        }

        for(int i = 0; i < children.Length; i++)
        {
            children[i].anchoredPosition += (d ? Vector2.down : Vector2.up) * 5;
        }

        down = d;
    }
}
