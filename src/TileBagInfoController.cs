/*
 * Builds a three-column grid with one tile for each prefab index from 0 to 73, each covered by its
 * own overlay image, and slides the panel in and out. Show tints the overlays so that tiles still
 * in the game's UnplacedTiles stay clear and all others are dimmed. Setup must run before Show,
 * because Show picks each overlay by tile ID.
 */
using UnityEngine.UI;
using ddNet.Logic.IXS.Model;
using System.Collections.Generic;
using UnityEngine;

public class TileBagInfoController : zfMonoBehaviourSingleton<TileBagInfoController>
{
	[SerializeField] Transform content;
	private List<Image> tiles = new List<Image>();

	public void Setup()
	{
		Clear();
		// Keeps the content's x offset but resets its y offset to zero.
		content.GetComponent<RectTransform>().anchoredPosition = Vector2.right * content.GetComponent<RectTransform>().anchoredPosition.x;
		tiles = new List<Image>();
		for (int i = 0; i < 74; i++)
		{
			var tile = TrashMan.spawn(Prefabholder.Instance.GetTilePrefab(i));
			tile.transform.SetParent(content);
			tile.transform.localScale = Vector3.one * 0.3f;
			tile.transform.localPosition = Vector3.zero;

			var rectTransform = tile.GetComponent<RectTransform>();
			// Tiles sit three per row, 82 units apart: i = 4 falls in column 1 and row 1, at (0,
			// 902).
			rectTransform.anchoredPosition = new Vector2(-82 + 82 * (i % 3), 984 - i / 3 * 82);

			// The overlay is a 256-unit square child of the tile, and tiles[i] always belongs to
			// tile ID i.
			var go = new GameObject();
			go.transform.SetParent(tile.transform);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;

			var tilerect = go.AddComponent<RectTransform>();
			tilerect.sizeDelta = Vector2.one * 256;
			tilerect.anchoredPosition = Vector2.zero;

			tile.GetComponent<Image>().raycastTarget = false;
			var img = go.AddComponent<Image>();
			img.raycastTarget = false;
			tiles.Add(img);
		}
	}

	public void Show()
	{
		if (!TurnOrderController.Instance.InteractionAllowed)
			return;

		GetComponent<CanvasGroup>().alpha = 1;
		SoundManager.Instance.Play("MenuSlide");
		Go.to(transform.GetComponent<RectTransform>(), ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig()
			.vector2Prop("anchoredPosition", new Vector2(-2, 41.24f), false));

		var localGame = GameHolder.Instance.GetCurrentGameData();
		for (int i = 0; i < tiles.Count; i++)
		{
			// Black at alpha 0 leaves an unplaced tile fully visible; every other tile gets a 40%
			// black veil.
			if (localGame.Data.UnplacedTiles.Contains(i))
			{
				tiles[i].color = new Color(0, 0, 0, 0);
			}
			else
			{
				tiles[i].color = new Color(0, 0, 0, 0.4f);
			}
		}
	}

	public void Hide()
	{
		SoundManager.Instance.Play("MenuPull");
		Go.to(transform.GetComponent<RectTransform>(), ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig()
			.vector2Prop("anchoredPosition", new Vector2(280, 41.24f), false)
			.onComplete((tween) => GetComponent<CanvasGroup>().alpha = 0));
		if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring && MainGameScreenManager.Instance.TutorialStep == 25)
			TutorialHelper.Instance.AdvanceTutorial(false);
	}

	private void Clear()
	{
		// The overlays go with their tiles, so a tile the pool hands out again carries none.
		foreach (var overlay in tiles)
		{
			Destroy(overlay.gameObject);
		}
		var remove = new List<GameObject>();
		foreach (Transform child in content)
		{
			remove.Add(child.gameObject);
		}
		foreach (var child in remove)
		{
			TrashMan.despawn(child.gameObject);
		}
	}
}
