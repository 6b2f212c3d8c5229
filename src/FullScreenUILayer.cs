/*
 * Scales a UI layer by the screen's aspect and its own depth. On each change of height/width,
 * offSet is width/height times scaleValue times local z, and scale is (2·offSet+979)/979.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FullScreenUILayer : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    public float scaleValue = 0.573f;

    float offSet = 0f;
    float scale = 0f;

    // Update is called once per frame
    void Update ()
    {
        var screenRatio = (float)Screen.height / (float)Screen.width;
        if (screenRatio != resolution)
        {
            var rect = GetComponent<RectTransform>();

            var ratio = (float)Screen.width / (float)Screen.height;

            this.offSet = ratio * this.scaleValue * rect.localPosition.z;

            // For 1920x1080, scaleValue 0.573 and z 100, offSet is about 101.9 and scale about
            // 1.208.
            scale = ((this.offSet * 2) + 979) / 979;
            

            rect.localScale = Vector3.one * scale;

            resolution = screenRatio;
        }
	
	}

    float resolution;

}
