/*
 * Drags a player card itself between a list and the setup slots. OnBeginDrag makes this card the
 * static draggedObject. OnDrag waits until the pointer passes DragTriggerDist along an allowed
 * axis, then moves the card onto the movement layer; until then, and for other moves, it passes
 * the gesture to the enclosing ScrollRect. On release the card either stays in the slot whose
 * PlayerDropHandler called DragSuccess, or moves back to NewGameManager's PlayerContainer and
 * clears the slot it left. draggedObject is set to null after every release.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Promises;
using Assets.Scripts.Shared;

public class PlayerDragHandler : MonoBehaviour, IBeginDragHandler,IEndDragHandler, IDragHandler
{
    private Vector3 startMousePosition;
    [HideInInspector]
    public DragState DragState;
    public DragTriggerDir DragTriggerDir = DragTriggerDir.None;
    /// <summary>
    /// Read by PlayerDropHandler.OnDrop to find the card being dragged. It is set only between
    /// OnBeginDrag and OnEndDrag.
    /// </summary>
    public static PlayerDragHandler draggedObject;
    public bool dragsuccess;
    private Transform startParentTransform;

    public void OnBeginDrag(PointerEventData eventData)
    {
        var scrollRect = GetComponentInParent<ScrollRect> ();
        startMousePosition = Input.mousePosition;
        // TriggerDist means the gesture has not yet been judged a drag or a scroll.
        DragState = DragState.TriggerDist;
        draggedObject = this;
        dragsuccess = false;
        if(scrollRect!=null)
            scrollRect.SendMessage("OnBeginDrag", eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        var scrollRect = GetComponentInParent<ScrollRect>();
        if (DragState == DragState.Dragging)
        {
			var canvas = zfTransitionQueueManager._.GetComponent<Canvas> ();
			if (canvas.renderMode == RenderMode.ScreenSpaceCamera) {
				var mousePosition = Input.mousePosition + new Vector3(0, 25, 0);
				mousePosition.z = canvas.planeDistance;
				transform.position = Camera.main.ScreenToWorldPoint (mousePosition);
			} else {
				transform.position = Input.mousePosition + new Vector3(0, 25, 0);
			}
        }
        else if (DragState == DragState.TriggerDist)
        {
            // The x axis wins when both pass the threshold. With a threshold of 20, an offset of
            // (5, 30) is vertical, and (30, 30) is horizontal.
            var offset = Input.mousePosition - startMousePosition;
            if (Math.Abs(offset.x) >= ParameterHolder.Instance.DragTriggerDist)
            {
                if (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Horizontal)
                {
                    StartDragging();
                    DragState = DragState.Dragging;
                }
                else
                {
                    // From here until release the card will not drag; every move scrolls the list
                    // instead.
                    DragState = DragState.NoLongClick;
                    if (scrollRect != null)
                        scrollRect.SendMessage("OnDrag", eventData);
                }
            }
            else if (Math.Abs(offset.y) >= ParameterHolder.Instance.DragTriggerDist)
            {
                if (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Vertical)
                {
                    StartDragging();
                    DragState = DragState.Dragging;
                }
                else
                {
                    DragState = DragState.NoLongClick;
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
        else if (DragState == DragState.NoLongClick)
        {
            if (scrollRect != null)
                scrollRect.SendMessage("OnDrag", eventData);
        }
    }

    private void StartDragging()
    {
        SoundManager.Instance.Play("Drag");
        // The origin is recorded only here, when a real drag starts, and OnEndDrag reads it to
        // know which slot was left. If the card came from a slot, that slot is emptied and shows
        // its help images.
        startParentTransform = transform.parent;
        var startDrophandler = startParentTransform.GetComponent<PlayerDropHandler>();
        if (startDrophandler != null)
        {
            startDrophandler.Content = null;
            startDrophandler.CheckContent();
        }
        transform.SetParent(Assets.Scripts.Shared.MovementLayerManager.Instance.transform, true);
        // Otherwise the card under the pointer would catch the raycast, and the slot beneath would
        // never get OnDrop.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        var scrollRect = GetComponentInParent<ScrollRect>();
        // A drag released over no slot. The card moves back to PlayerContainer, and only when it
        // arrives is the slot it left cleared in NewGameManager and the card put back in the
        // container.
        if (DragState == DragState.Dragging && dragsuccess == false)
        {
            Go.to(transform.transform, ParameterHolder.Instance.GUIMovementDuration,
                new GoTweenConfig().position(NewGameManager._.PlayerContainer.position).onComplete(tween =>
                                                        {
                                                            var droph = startParentTransform.GetComponent<PlayerDropHandler>();
                                                            if (droph != null)
                                                            {
                                                                droph.Content = null;
                                                                droph.CheckContent();
                                                                NewGameManager._.SetPlayer(null, droph.SlotIndex);
                                                            }
                                                            transform.transform.SetParent(NewGameManager._.PlayerContainer);
                                                            // With Horizontal, a sideways pull drags the card
                                                            // out of the list, while vertical moves scroll it.
                                                            transform.GetComponent<PlayerDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
                                                            DragState = DragState.Waiting;
                                                            GetComponent<CanvasGroup>().blocksRaycasts = true;
                                                        }));
        }
        else if (dragsuccess == false)
        {
            // The gesture never became a drag, so the card was not moved and only the scroll needs
            // finishing.
            DragState = DragState.Waiting;
            if (scrollRect != null)
                scrollRect.SendMessage("OnEndDrag", eventData);
        }
        else
        {
            var droph = startParentTransform.GetComponent<PlayerDropHandler>();
            // A card dropped back on its own slot stays there.
            if (droph != null && droph.Content != gameObject)
            {
                droph.Content = null;
                droph.CheckContent();
                NewGameManager._.SetPlayer(null, droph.SlotIndex);
            }
            DragState = DragState.Waiting;
        }

        draggedObject = null;
    }

    /// <summary>
    /// Runs from PlayerDropHandler.OnDrop, which comes before OnEndDrag, so dragsuccess is set by
    /// the time OnEndDrag branches. The card moves into the slot, may now be dragged in both
    /// directions, and moves to the slot's centre. The promise resolves after the state is back to
    /// Waiting and raycasts are on again.
    /// </summary>
    public Promise DragSuccess(Transform targetcontainer)
    {
        SoundManager.Instance.Play("Drop");
        var def = new Deferred();
        DragTriggerDir = DragTriggerDir.Both;
        dragsuccess = true;
        transform.SetParent(targetcontainer);
        Go.to(transform, ParameterHolder.Instance.GUIMovementDuration,
            new GoTweenConfig().localPosition(Vector3.zero).onComplete(tween =>
                                                {
                                                    DragState = DragState.Waiting;
                                                    GetComponent<CanvasGroup>().blocksRaycasts = true;
                                                    def.Resolve();
                                                }));
        return def.Promise();
    }
}
