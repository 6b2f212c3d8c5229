/*
 * Keeps a canvas laid out for screens wider than a minimum aspect ratio. It recomputes on Awake
 * and whenever the aspect ratio or canvas size changes, moving CanvasScaler's width-or-height
 * match toward height as the screen widens. It also insets a container so that its content keeps
 * the reference width in the centre.
 */
using UnityEngine;
using UnityEngine.UI;

public class WideScreenHelper : MonoBehaviour {

    public float match;
    public float minRes = 1.777f; // 16:9
    [SerializeField] private RectTransform scaleHelperContainer;
    private float resolution;
    public Vector2 canvasSize;

    private void Awake () {
        UpdateCanvas();
    }

    private void Update () {
        float res = ((float)Screen.width / (float)Screen.height);
        Vector2 cSize = GetComponent<RectTransform>().sizeDelta;
        if (res != resolution || cSize != canvasSize) {
            UpdateCanvas();
        }
    }

    private void UpdateCanvas () {
        resolution = ((float)Screen.width / (float)Screen.height);
        // For example, 2560x1080 gives about 2.370 - 1.777 = 0.593. At 16:9 or narrower, match is
        // 0, so the scaler matches width and the container has no inset.
        match = Mathf.Max(0, resolution - minRes);
        GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        canvasSize = GetComponent<RectTransform>().sizeDelta;
        if (match > 0) {
            // The inset is half the width above the reference on each side; a 2000-wide canvas
            // with a 1920 reference gives 40 per side. canvasSize is read before the new match is
            // applied, so when the size changes, the next Update runs this again.
            float xOffset = (canvasSize.x - GetComponent<CanvasScaler>().referenceResolution.x) * 0.5f;
            scaleHelperContainer.offsetMin = new Vector2(xOffset, 0);
            scaleHelperContainer.offsetMax = new Vector2(xOffset * -1, 0);
            GetComponent<CanvasScaler>().matchWidthOrHeight = match;
        } else {
            scaleHelperContainer.offsetMin = UnityEngine.Vector2.zero;
            scaleHelperContainer.offsetMax = UnityEngine.Vector2.zero;
        }
    }

}
