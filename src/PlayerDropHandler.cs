/*
 * A setup slot that takes a dropped player card, either a list card or a spawned copy. It stores
 * the card as Content and registers it with NewGameManager once the card's move into the slot
 * finishes. A different card already in the slot is sent back to ThrowbackList or destroyed.
 * HelpImage objects show only while the slot is empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class PlayerDropHandler : MonoBehaviour, IDropHandler
{
    public int SlotIndex;
    public Transform ThrowbackList;
    /// <summary>
    /// The card now in the slot, or null when empty. Drag handlers set it to null when a card
    /// leaves.
    /// </summary>
    public GameObject Content;
    public GameObject[] HelpImage;

    private static UnityAction bog;

    /// <summary>
    /// Destroys the card in the slot, if any, and shows the help images again.
    /// </summary>
    public void Clear()
    {
        if(Content != null)
        {
            Destroy(Content);
            Content = null;
        }
        CheckContent();

    }

    public void OnDrop(PointerEventData eventData)
    {
        // A drop counts only while one of the two static dragged cards is in the Dragging state,
        // so a tap or a scroll that ends over the slot does nothing.
        if (PlayerDragHandler.draggedObject == null || PlayerDragHandler.draggedObject.GetComponent<PlayerDragHandler>().DragState != DragState.Dragging)
        {
            if (PlayerCopyDragHandler.draggedObject == null || PlayerCopyDragHandler.draggedObject.GetComponent<PlayerCopyDragHandler>().DragState != DragState.Dragging)
            {
                return;
            }

        }

        // The list-card handler is checked first. Its draggedObject is set to null on every
        // release, unlike the copy handler's.
        if (PlayerDragHandler.draggedObject != null)
        {
            SwitchContent(PlayerDragHandler.draggedObject.gameObject);
            PlayerDragHandler.draggedObject.DragSuccess(transform).Done(() =>
                                                        {
                                                            // The player is registered only after the card has
                                                            // settled in the slot.
                                                            NewGameManager.Instance.SetPlayer(Content.GetComponent<MenuPlayer>(), SlotIndex);
                                                        });
        }
        else if (PlayerCopyDragHandler.draggedObject != null)
        {
            var copy = PlayerCopyDragHandler.draggedObject;
            SwitchContent(PlayerCopyDragHandler.draggedObject.gameObject);
            PlayerCopyDragHandler.draggedObject.DragSuccess(transform).Done(() =>
                                                    {
                                                            // Checked again because the copy may have been
                                                            // destroyed before the tween finished.
                                                            if (copy != null)
                                                            {
                                                                var button = copy.GetComponent<Button>();
                                                                // A copy placed in a slot gets a click listener that
                                                                // passes the copy to NewGameManager.PlayerClicked.
                                                                button.onClick.AddListener(() => NewGameManager._.PlayerClicked(copy.gameObject));
                                                                NewGameManager.Instance.SetPlayer(Content.GetComponent<MenuPlayer>(), SlotIndex);
                                                            }
                                                    });
        }
    }

    public void SwitchContent(GameObject newcontent)
    {
        var newcontentplayer = newcontent.GetComponent<MenuPlayer>();
        // Cards are compared by player Name, so a card with the same name as the current one
        // replaces it without anything being sent back.
        if (Content != null && Content.GetComponent<MenuPlayer>().Name != newcontentplayer.Name)
        {
            var _throwback = Content;
            // Only list cards carry PlayerDragHandler. They move back to ThrowbackList and can be
            // dragged out sideways again there, while copies are destroyed.
            if (_throwback.GetComponent<PlayerDragHandler>() != null)
            {
                Go.to(_throwback.transform, ParameterHolder.Instance.GUIMovementDuration,
                    new GoTweenConfig().position(ThrowbackList.position).onComplete(tween =>
                                                        {
                                                            _throwback.transform.SetParent(ThrowbackList);
                                                            _throwback.GetComponent<PlayerDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
                                                        }));
            }
            else
            {
                Destroy(_throwback);
            }
        }
        Content = newcontent;
        CheckContent();
    }

    public void CheckContent()
    {
        // Each help image is active exactly when the slot has no Content.
        foreach (var hi in HelpImage)
            hi.SetActive(Content == null);
    }
}
