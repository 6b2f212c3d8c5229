/*
 * Lets a player card be dragged either from a list, where a copy is spawned and moved, or from a
 * slot, where the card itself moves. The static draggedObject holds the moving card and its
 * DragState. Unity keeps sending drag events to the card the pointer first grabbed, so OnDrag and
 * OnEndDrag act through draggedObject. A drag starts only once the pointer passes DragTriggerDist
 * along an axis that DragTriggerDir allows; otherwise the gesture goes to the enclosing
 * ScrollRect. PlayerDropHandler reads draggedObject and calls DragSuccess, which sets dragsuccess
 * before OnEndDrag decides what to do with the card.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Promises;
using Assets.Scripts.Shared;

public class PlayerCopyDragHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    private Vector3 startMousePosition;
    [HideInInspector]
    public DragState DragState;
    public DragTriggerDir DragTriggerDir = DragTriggerDir.None;
    /// <summary>
    /// Shared with PlayerDropHandler. It is set to null only when a drag is dropped outside any
    /// slot, so it can still point at the last dropped card.
    /// </summary>
    public static PlayerCopyDragHandler draggedObject;
    public bool dragsuccess;
    private Transform startParentTransform;

    public void OnBeginDrag(PointerEventData eventData)
    {
        var scrollRect = GetComponentInParent<ScrollRect>();
        startMousePosition = Input.mousePosition;
        startParentTransform = transform.parent;
        // A parent with a PlayerDropHandler means the card sits in a setup slot and is dragged
        // itself. Any other parent means a list entry, which stays in place while a copy is
        // dragged.
        var dropHandler = startParentTransform.GetComponent<PlayerDropHandler>();
        if (dropHandler == null)
        {
            draggedObject = Instantiate(this);
            // The MenuPlayer data is passed to the copy through ValueCopy, and the size is copied
            // so the copy matches the source card.
            GetComponent<MenuPlayer>().ValueCopy(draggedObject.GetComponent<MenuPlayer>());
            draggedObject.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta;
            var canvas = zfTransitionQueueManager._.GetComponent<Canvas>();
            // In a camera-space canvas the screen point must be turned into a world point at the
            // canvas plane distance. In overlay mode the screen point is used as it is. Either way
            // the card sits 25 pixels above the pointer.
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                var mousePosition = Input.mousePosition + new Vector3(0, 25, 0);
                mousePosition.z = canvas.planeDistance;
                draggedObject.transform.position = Camera.main.ScreenToWorldPoint(mousePosition);
            }
            else
            {
                draggedObject.transform.position = Input.mousePosition + new Vector3(0, 25, 0);
            }
        }
        else
        {
            draggedObject = this;
        }
        // The state is kept on the moving card, not on this one, because OnDrop looks only at
        // draggedObject.
        draggedObject.DragState = DragState.TriggerDist;
        draggedObject.dragsuccess = false;
        // Forwarded so a list inside a ScrollRect can still scroll while the gesture is undecided.
        if (scrollRect != null)
            scrollRect.SendMessage("OnBeginDrag", eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        var scrollRect = GetComponentInParent<ScrollRect>();
        if (draggedObject.DragState == DragState.Dragging)
        {
            var canvas = zfTransitionQueueManager._.GetComponent<Canvas> ();
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera) {
				var mousePosition = Input.mousePosition + new Vector3(0, 25, 0);
				mousePosition.z = canvas.planeDistance;
				draggedObject.transform.position = Camera.main.ScreenToWorldPoint (mousePosition);
			} else {
				draggedObject.transform.position = Input.mousePosition + new Vector3(0, 25, 0);
			}
        }
        else if (draggedObject.DragState == DragState.TriggerDist)
        {
            // Horizontal movement is tested first, so a move past the threshold on both axes
            // counts as horizontal. With a threshold of 20, an offset of (25, 30) is judged
            // horizontal; with DragTriggerDir set to Vertical it becomes NoLongClick and scrolls.
            var offset = Input.mousePosition - startMousePosition;
            if (Math.Abs(offset.x) >= ParameterHolder.Instance.DragTriggerDist)
            {
                if (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Horizontal)
                {
                    StartDragging();
                    draggedObject.DragState = DragState.Dragging;
                }
                else
                {
                    // Once the state is NoLongClick, the card does not start dragging for the rest
                    // of this gesture, and every further move goes to the ScrollRect.
                    draggedObject.DragState = DragState.NoLongClick;
                    if (scrollRect != null)
                        scrollRect.SendMessage("OnDrag", eventData);
                }
            }
            else if (Math.Abs(offset.y) >= ParameterHolder.Instance.DragTriggerDist)
            {
                if (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Vertical)
                {
                    StartDragging();
                    draggedObject.DragState = DragState.Dragging;
                }
                else
                {
                    draggedObject.DragState = DragState.NoLongClick;
                    if (scrollRect != null)
                        scrollRect.SendMessage("OnDrag", eventData);
                }
            }
            else
            {
                if (scrollRect != null)
                    scrollRect.SendMessage("OnDrag", eventData);
            }
        }
        else if (draggedObject.DragState == DragState.NoLongClick)
        {
            if (scrollRect != null)
                scrollRect.SendMessage("OnDrag", eventData);
        }
    }

    private void StartDragging()
    {
        SoundManager.Instance.Play("Drag");
        // Read again from this card's parent. In a slot drag this card and draggedObject are the
        // same object, so this is the slot the card leaves.
        startParentTransform = transform.parent;
        var startDrophandler = startParentTransform.GetComponent<PlayerDropHandler>();
        if (startDrophandler != null)
        {
            // Emptying the slot now makes its help images show while the card is moving.
            startDrophandler.Content = null;
            startDrophandler.CheckContent();
        }
        // Reparenting with worldPositionStays keeps the card where it is on screen, on the
        // movement layer. Turning off blocksRaycasts lets the pointer reach the slot underneath,
        // so that slot receives OnDrop.
        draggedObject.transform.SetParent(Assets.Scripts.Shared.MovementLayerManager.Instance.transform, true);
        draggedObject.transform.localScale = Vector3.one;
        draggedObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        var scrollRect = GetComponentInParent<ScrollRect>();
        // A copy dropped outside any slot is destroyed; one that came from a slot leaves the setup.
        if (draggedObject.DragState == DragState.Dragging && draggedObject.dragsuccess == false)
        {
            var droph = startParentTransform.GetComponent<PlayerDropHandler>();
            if (droph != null)
                NewGameManager._.SetPlayer(null, droph.SlotIndex);
            Destroy(draggedObject.gameObject);
            draggedObject = null;
        }
        else if (draggedObject.dragsuccess == false)
        {
            // Reached when the pointer never passed the threshold, or the gesture became a scroll.
            // A copy spawned in OnBeginDrag is thrown away, and a slot card was never moved, so it
            // stays in its slot.
            var droph = startParentTransform.GetComponent<PlayerDropHandler>();
            if (droph == null)
            {
                Destroy(draggedObject.gameObject);
            }
            // Destroy in Unity takes effect at the end of the frame, so the destroyed copy can
            // still take this state change.
            draggedObject.DragState = DragState.Waiting;
            if (scrollRect != null)
                scrollRect.SendMessage("OnEndDrag", eventData);
        }
        else
        {
            // After a successful drop, the slot the card came from is emptied and its player
            // cleared in the setup, unless the card was dropped back on it.
            var droph = startParentTransform.GetComponent<PlayerDropHandler>();
            if (droph != null && droph.Content != draggedObject.gameObject)
            {
                droph.Content = null;
                droph.CheckContent();
                NewGameManager._.SetPlayer(null, droph.SlotIndex);
            }
            draggedObject.DragState = DragState.Waiting;
        }
    }

    /// <summary>
    /// PlayerDropHandler calls this on the dragged card itself. The EventSystem sends OnDrop before
    /// OnEndDrag, so dragsuccess is already true when OnEndDrag branches. The card is reparented to
    /// the slot and moved to its centre over GUIMovementDuration. The promise resolves after
    /// raycasts are turned back on.
    /// </summary>
    public Promise DragSuccess(Transform targetcontainer)
    {
        SoundManager.Instance.Play("Drop");
        var def = new Deferred();
        // A card placed in a slot can later be dragged out in either direction.
        DragTriggerDir = DragTriggerDir.Both;
        draggedObject.dragsuccess = true;
        draggedObject.transform.SetParent(targetcontainer);
        Go.to(draggedObject.transform, ParameterHolder.Instance.GUIMovementDuration,
             new GoTweenConfig().localPosition(Vector3.zero).onComplete(tween =>
                                            {
                                                draggedObject.DragState = DragState.Waiting;
                                                GetComponent<CanvasGroup>().blocksRaycasts = true;
                                                def.Resolve();
                                            }));
        return def.Promise();
    }
}
