/*
 * Shows a single enlarged tile preview as children of this object and toggles it on repeated
 * requests. While the preview is up outside construction, the map highlights where the tile could
 * go. ShowTile builds the preview from a tile already on screen, ShowLocalTile from an id alone,
 * and Hide shrinks it before Clear removes it.
 */
using System.Collections.Generic;
using ddNet.Logic.IXS;
using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.UI;

public class TileViewController : zfMonoBehaviourSingleton<TileViewController>
{
	/// <summary>
	/// Its raycastTarget is switched off whenever the preview is cleared or hidden.
	/// </summary>
	[SerializeField] private Image block;

	/// <summary>
	/// Id of the preview opened by ShowLocalTile, or -1 when none is open; a second call with the
	/// same id closes it.
	/// </summary>
	private int currentLocalTile = -1;
	
	// Start is called before the first frame update
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		
	}

	public void Clear()
	{
		block.raycastTarget = false;
		List<GameObject> currentTiles = new List<GameObject>();
		foreach (Transform tile in transform)
		{
			currentTiles.Add(tile.gameObject);
		}

		foreach (GameObject currentTile in currentTiles)
		{
			TrashMan.despawn(currentTile);
		}
		
		MapController.Instance.HighlightSlots(false);
		currentLocalTile = -1;
	}

	/// <summary>
	/// If any preview is showing, this call hides it instead of opening a new one, so it acts as a
	/// toggle.
	/// </summary>
	public void ShowTile(int tileId, RectTransform target)
	{
		if (!TurnOrderController.Instance.InteractionAllowed) return;

		if (transform.childCount > 0)
		{
			Hide();
			return;
		}
		
		Clear();
		
		GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -42);
		transform.localScale = target.localScale;

		GameObject prefab = Prefabholder.Instance.GetTilePrefab(tileId);
		GameObject t2 = TrashMan.spawn(prefab, new Vector3(), new Quaternion());
		// The tile is first centred under the target, then moved under this object, keeping its
		// world position. Its anchored x, times this object's scale, then shifts the container so
		// the preview appears above the target.
		t2.transform.SetParent(target);
		t2.transform.localScale = Vector3.one;
		RectTransform rTrans = t2.GetComponent<RectTransform>();
		rTrans.anchoredPosition = Vector2.zero;
		
		t2.transform.SetParent(transform);
		GetComponent<RectTransform>().anchoredPosition = new Vector2(rTrans.anchoredPosition.x * transform.localScale.x, -40);
		rTrans.anchoredPosition = Vector2.zero;

		TileDragController drag = t2.GetComponent<TileDragController>();
		drag.Setup(tileId, MapController.Instance.ViewPlayer);
		t2.GetComponent<Image>().raycastTarget = false;

		// Map slots are highlighted only after the grow-to-0.4 tween completes, and never during
		// construction.
		Go.to(transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().scale(.4f).onComplete((a) => {
			if (GameHolder._.GetCurrentGameData().Data.GamePhase != GamePhase.Construction)
			{
				MapController.Instance.PrepareSlots(drag, true);
			}
		}));

		if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring && MainGameScreenManager.instance.TutorialStep == 8)
		{
			TutorialHelper.Instance.AdvanceTutorial(false);
		}
	}

	public void ShowLocalTile(int tileId)
	{
		if (!TurnOrderController.Instance.InteractionAllowed) return;

		if (tileId == currentLocalTile)
		{
			Clear();
			return;
		}
		
		Clear();
		
		GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -42);

		GameObject t2 = TrashMan.spawn(Prefabholder.Instance.GetTilePrefab(tileId));
		t2.transform.SetParent(transform);
		t2.transform.localScale = Vector3.one;
		RectTransform rTrans = t2.GetComponent<RectTransform>();
		// The tile starts 600 units above the container's origin.
		rTrans.anchoredPosition = Vector2.up * 600;

		TileDragController drag = t2.GetComponent<TileDragController>();
		drag.Setup(tileId, MapController.Instance.ViewPlayer);

		// A preview cleared or replaced before then takes no highlights.
		Run.After(ParameterHolder.Instance.GUIMovementDuration, () =>
		{
			if (currentLocalTile == tileId && GameHolder._.GetCurrentGameData().Data.GamePhase != GamePhase.Construction)
			{
				MapController.Instance.PrepareSlots(drag, true);
			}
		});
		
		// Set after the delayed check is scheduled but before it runs, so the check sees this id
		// unless the preview was cleared or replaced.
		currentLocalTile = tileId;
	}

	public void Hide()
	{
		block.raycastTarget = false;

		// Shrinks to 0.235 before clearing, so the children remain until the tween completes.
		Go.to(transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().scale(.235f).onComplete(tween =>
		{
			Clear();
		}));

		if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring && MainGameScreenManager.instance.TutorialStep == 9)
		{
			TutorialHelper.Instance.AdvanceTutorial(false);
		}
	}
}
