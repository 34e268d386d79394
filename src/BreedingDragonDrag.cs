/*
 * Lets a UI dragon be dragged by the pointer while canMove is true, lifting it out of its
 * container and returning it on release; the dragged object is kept in a static field for other
 * scripts to read.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BreedingDragonDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static GameObject draggingDragon;
    [HideInInspector]
    public Transform originalParent;
    public bool canMove = true;
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (canMove)
        {
            draggingDragon = gameObject;
            originalParent = transform.parent;
            // Moved four parents up, out of its container; raycast blocking is turned off next so
            // a drop reaches the objects beneath it.
            transform.parent = transform.parent.parent.parent.parent;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (canMove)
        {
            transform.position = eventData.position;
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (canMove)
        {
            draggingDragon = null;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            if (originalParent != transform.parent)
            {
                transform.parent = originalParent;
            }
        }
    }
}
