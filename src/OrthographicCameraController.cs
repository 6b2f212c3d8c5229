/*
 * Sets the orthographic camera size from the screen aspect and a zoom factor, and recomputes it
 * whenever the aspect changes. MapZoom passes in the inverse of its map zoom.
 */
using UnityEngine;

public class OrthographicCameraController : MonoBehaviour {

    private float resolution;
    private float fullSize;
    private float orthoWidth = 17.76846f;
    private float zoom;

    void Awake()
    {
        zoom = 1;
        UpdateCamera();
    }

    void Update()
    {
        float screenRes = (float)Screen.width / Screen.height;
        if (screenRes != resolution)
        {
            UpdateCamera();
        }
    }

    void UpdateCamera()
    {
        resolution = (float)Screen.width / Screen.height;
        // Size is orthoWidth times height over width, so the horizontal view stays 2 * orthoWidth
        // units wide at zoom 1, whatever the aspect.
        fullSize = orthoWidth / Screen.width * Screen.height;

        GetComponent<Camera>().orthographicSize = fullSize * zoom;
    }

    public void Zoom(float zoom)
    {
        this.zoom = zoom;
        UpdateCamera();
    }
}
