/*
 * Keeps a UI rect in line with the screen's aspect: whenever height/width changes, the rect's
 * height becomes its width times that ratio, and its scale becomes (width/height)/scaleValue.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FullScreenUI : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        var screenRatio = (float)Screen.height / (float)Screen.width;
        // resolution starts at 0, so the first frame always applies. At 1920x1080 the scale is
        // 1.778/2.8, about 0.635.
        if (screenRatio != resolution)
        {
            var size = GetComponent<RectTransform>().sizeDelta;
            size.y = size.x * screenRatio;
            GetComponent<RectTransform>().sizeDelta = size;

            var ratio = (float)Screen.width / (float)Screen.height;
            this.transform.localScale = Vector3.one * (ratio / this.scaleValue);


            resolution = screenRatio;
        }



	}

    public float scaleValue = 2.8f;

    float resolution;

}
