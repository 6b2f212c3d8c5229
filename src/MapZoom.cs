/*
 * Controls zoom and pan of the map view. It scales the map RectTransform, rescales the content
 * offset so the view keeps its place, and tells the camera controller the inverse zoom. Update
 * turns mouse-wheel and two-finger pinch input into a per-frame zoom rate, and records each user
 * choice in manualZoom so ZoomToManual can return to it later. The PanToTile and ZoomTo coroutines
 * drive zoom and offset along zoomAnimation and resolve a promise when done. SetBounds sizes the
 * content and clouds to the given tile rectangle.
 */
using System.Collections;
using Promises;
using UnityEngine;
using UnityEngine.UI;

public class MapZoom : zfMonoBehaviourSingleton<MapZoom>
{
    public AnimationCurve zoomAnimation;
    [SerializeField] private OrthographicCameraController cameraControl;
    [SerializeField] private RectTransform map;
    [SerializeField] private RectTransform content;
    [SerializeField] private RectTransform clouds;
    [SerializeField] private float zoomSpeed;
    [SerializeField] private float pinchZoomSpeed;
    [SerializeField] private float minZoom;
    /// <summary>
    /// Zoom is kept between minZoom and this value.
    /// </summary>
    private float maxZoom = 1.0f;

    public Vector2 testVector;
    public Vector2 zoomOffset;
    private float zoom = 0.6f;
    /// <summary>
    /// Zoom used on the last UpdateZoom. It starts equal to zoom, so the first UpdateZoom leaves
    /// the content offset unchanged.
    /// </summary>
    private float oldZoom = 0.6f;

    private bool zoomEnabled = false;
    /// <summary>
    /// Last zoom the user reached by wheel or pinch; animated zooms do not change it.
    /// </summary>
    private float manualZoom = 0.6f;

    public float GetZoom()
    {
        return zoom;
    }

    public Vector2 GetMapOffset()
    {
        return map.anchoredPosition;
    }

	// Use this for initialization
	private void Start () {
        UpdateZoom();
        manualZoom = zoom;
	}

    public void SetZoom(bool activate)
    {
        zoomEnabled = activate;
    }
    
    private void Update()
    {
        // No zoom input is read while zoom is disabled or while a dragged tile is in any state
        // other than Waiting.
        if (!zoomEnabled || (TileDragController.draggedObject != null && TileDragController.draggedObject.DragState != DragState.Waiting))
        {
            return;
        }

        if (Input.mouseScrollDelta.y > 0.1f)
        {
            ZoomIn();
            manualZoom = zoom;
        }
        if (Input.mouseScrollDelta.y < -0.1f)
        {
            ZoomOut();
            manualZoom = zoom;
        }

        if (Input.touchCount>=2)
        {
            var touchZero = Input.GetTouch(0);
            var touchOne = Input.GetTouch(1);

            var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            var prevTouchDelta = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            var touchDelta = (touchZero.position - touchOne.position).magnitude;

            // Old finger distance minus new distance. For example, 300 then 280 pixels gives 20,
            // so the fingers closed and the map zooms out.
            var s = prevTouchDelta - touchDelta;
            if (s > 0.1f)
            {
                ZoomOut(true);
                manualZoom = zoom;
            }
            if (s < -0.1f)
            {
                ZoomIn(true);
                manualZoom = zoom;
            }
        }
    }

    public void ZoomIn(bool pinch = false)
    {
        // Speed is per second. The result is capped at maxZoom, then applied.
        zoom += Time.deltaTime * (pinch ? pinchZoomSpeed : zoomSpeed);
        if (zoom >= maxZoom)
        {
            zoom = maxZoom;
        }
        UpdateZoom();

        // Any zoom step at step 4 of the basic tutorial advances the tutorial.
        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == (int)TutorialHelper.TutorialType.Basic && zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep == 4)
            zfMonoBehaviourSingleton<TutorialHelper>.Instance.AdvanceTutorial(true);
	
    }

	public void ZoomOut(bool pinch = false)
    {
        // Mirror of ZoomIn, floored at minZoom.
        zoom += Time.deltaTime * (pinch ? pinchZoomSpeed : zoomSpeed) * -1;
        if (zoom <= minZoom)
        {
            zoom = minZoom;
        }
        UpdateZoom();

        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == (int)TutorialHelper.TutorialType.Basic && zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep == 4)
            zfMonoBehaviourSingleton<TutorialHelper>.Instance.AdvanceTutorial(true);

    }

    private void SetOffset()
    {
        float currentWidth = Screen.width;
        float currentHeight = Screen.height;
        // Mouse position relative to screen centre; on a 1920x1080 screen a mouse at (960, 540)
        // gives (0, 0).
        zoomOffset = new Vector2(Input.mousePosition.x - currentWidth * .5f, Input.mousePosition.y - currentHeight * .5f);
    }

    private void UpdateZoom()
    {
		map.transform.localScale = new Vector3(zoom, zoom, 1);

		// Rescales the pan offset by the zoom change so the same map point stays in view; (100, 0)
		// at zoom 0.5 becomes (200, 0) at zoom 1.0. oldZoom must be updated after this, or later
		// calls would scale by a stale ratio.
		content.anchoredPosition = content.anchoredPosition * (1.0f / oldZoom) * zoom;

        cameraControl.Zoom(1/zoom);

        oldZoom = zoom;

        if (TileDragController.draggedObject != null && TileDragController.draggedObject.DragState == DragState.Dragging)
        {
            // A tile being dragged is scaled to match the map, since it is not scaled with it.
            TileDragController.draggedObject.transform.localScale = new Vector3(zoom, zoom, 1);
        }

        MapController.Instance.UpdateBounds();
    }

	public void SetBounds(Rect bounds)
	{
		// The centre of the bounds in pixels at 256 per tile: (width + x) * 128 is their midpoint
		// times 256. With x = -2 and width = 4 this gives 256.
		var x = (bounds.width + bounds.x) * 128;
		var y = (bounds.height + bounds.y) * 128;

		// Span in tiles plus 7 columns and 3 rows of margin, times 256; x = -2 and width = 4 gives
		// (4 + 2 + 7) * 256 = 3328.
		var width = (bounds.width - bounds.x + 7) * 256;
		var height = (bounds.height - bounds.y + 3) * 256;

		content.sizeDelta = new Vector2(width * zoom, height * zoom);
		clouds.sizeDelta = new Vector2(width, height);
	    
		var swap = map.anchoredPosition;
		var newPos = new Vector2(x * -1 * zoom, y * -1 * zoom);
		// The content is shifted by however far the map anchor moves, so the visible area does not
		// jump when the bounds change.
		content.anchoredPosition = content.anchoredPosition + (swap-newPos);
		map.anchoredPosition = new Vector2(x * -1 * zoom, y * -1 * zoom);

	    testVector = new Vector2(width*zoom, height*zoom);

	}

    public void Reset()
    {
        zoom = 0.75f;
        UpdateZoom();
        // UpdateZoom runs first and rescales the offset; the offset is then cleared.
        content.anchoredPosition = Vector2.zero;
    }

    public Promise PanToTile(float X, float Y, float zoomTo)
    {
        Deferred pan = new Deferred();

        StartCoroutine(PanAndZoom(X, Y, zoomTo, pan));
        return pan.Promise();
    }

    private IEnumerator PanAndZoom(float X, float Y, float targetZoom, Deferred def)
    {
        // Scrolling is turned off for the whole pan and turned back on after the promise resolves.
        MapController.Instance.SetScroll(false);
        float timer = 0.0f;
        var startPos = content.anchoredPosition;
        var startZoom = zoom;
        float duration = zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*1.5f;
        bool done = false;
        while (timer < 1.0f)
        {
            timer += Time.deltaTime/duration;
            // A negative targetZoom pans without changing zoom.
            if (targetZoom >= 0.0f)
            {
                zoom = Mathf.Lerp(startZoom, targetZoom, zoomAnimation.Evaluate(timer));
                UpdateZoom();
            }
            var MapCenter = GetMapOffset() * -1;
            float tileWidth = 256 * GetZoom();
            // The target is recomputed each frame because the zoom, and so the tile size, changes
            // during the pan. Tile (X, Y) is placed X and Y tile widths from the map centre.
            var targetPos = new Vector2(MapCenter.x - X * tileWidth, MapCenter.y - Y * tileWidth);


            if (content.anchoredPosition == targetPos)
                done = true;
            content.anchoredPosition = Vector2.Lerp(startPos, targetPos, zoomAnimation.Evaluate(timer));
            yield return 0;
        }
        def.Resolve();
        MapController.Instance.SetScroll(true);
    }

    public Promise ZoomToManual()
    {
        return ZoomTo(manualZoom);
    }

    public Promise ZoomTo(float zoomTo)
    {
        Deferred def = new Deferred();
        // The target is clamped first, so the animation never leaves the zoom range.
        StartCoroutine(SetZoom(Mathf.Clamp(zoomTo, minZoom, maxZoom), def));
        return def.Promise();
    }

    /// <summary>
    /// Overload of the public SetZoom(bool). It animates zoom over three quarters of
    /// GUIMovementDuration.
    /// </summary>
    private IEnumerator SetZoom(float targetZoom, Deferred def)
    {
        float timer = 0.0f;
        var startZoom = zoom;
        float duration = zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.75f;
        while (timer < 1.0f)
        {
            timer += Time.deltaTime / duration;
            zoom = Mathf.Lerp(startZoom, targetZoom, zoomAnimation.Evaluate(timer));
            UpdateZoom();
            yield return 0;
        }
        def.Resolve();
    }

    /// <summary>
    /// Quadratic Bezier built from nested lerps; start 0, end 0, control 1 and t 0.5 give 0.5.
    /// </summary>
    float LerpBezierValue(float start, float end, float control, float t)
    {
        float bezier1 = Mathf.Lerp(start, control, t);
        float bezier2 = Mathf.Lerp(control, end, t);
        return Mathf.Lerp(bezier1, bezier2, t);
    }
}
