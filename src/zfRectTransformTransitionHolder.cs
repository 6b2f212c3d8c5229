/*
 * Holds one named RectTransform layout snapshot, with ease type and duration, for zfUGUITweener.
 * SaveData copies the element's current local transform and anchoring values. When ScreenRelation
 * is not Custom, Update overwrites the snapshot with a layout that stretches over the whole
 * parent, so the snapshot stays valid after a screen size change.
 */
using System;
using UnityEngine;

[Serializable]
public class zfRectTransformTransitionHolder
{
    public string TransitionName;

    public Quaternion LocalRotation;
    public Vector3 LocalPosition;
    public Vector3 LocalScale;

    public Vector2 AnchorMin;
    public Vector2 AnchorMax;
    public Vector2 AnchoredPosition;
    public Vector2 SizeDelta;
    public Vector2 Pivot;

    public GoEaseType EaseType;
    public float TransitionTime = 0.5f;

    public ScreenRelatedTweenPosition ScreenRelation = ScreenRelatedTweenPosition.Custom;

    /// <summary>
    /// Captures both local transform and RectTransform anchoring values, so the whole layout can be
    /// restored later.
    /// </summary>
    public void SaveData(RectTransform data)
    {
        LocalRotation = new Quaternion(data.localRotation.x, data.localRotation.y, data.localRotation.z, data.localRotation.w);
        LocalPosition = new Vector3(data.localPosition.x, data.localPosition.y, data.localPosition.z);
        LocalScale = new Vector3(data.localScale.x, data.localScale.y, data.localScale.z);
        AnchorMin = new Vector2(data.anchorMin.x, data.anchorMin.y);
        AnchorMax = new Vector2(data.anchorMax.x, data.anchorMax.y);
        AnchoredPosition = new Vector2(data.anchoredPosition.x, data.anchoredPosition.y);
        SizeDelta = new Vector2(data.sizeDelta.x, data.sizeDelta.y);
        Pivot = new Vector2(data.pivot.x, data.pivot.y);
    }

    public void Update()
    {
        // Custom snapshots are left exactly as saved.
        if (ScreenRelation == ScreenRelatedTweenPosition.Custom) return;
        
        LocalRotation = Quaternion.identity;
        LocalScale = new Vector3(1,1,1);
        // Anchors at (0,0) and (1,1) with a zero size delta make the element fill its parent
        // whatever the screen size.
        AnchorMin = new Vector2(0, 0);
        AnchorMax = new Vector2(1, 1);
        SizeDelta = new Vector2(0, 0);
        Pivot = new Vector2(0.5f, 0.5f);

        switch (ScreenRelation)
        {
            // Only Zero also clears the positions; any other non-Custom relation keeps the stored
            // positions.
            case ScreenRelatedTweenPosition.Zero:
                LocalPosition = new Vector3(0, 0, 0);
                AnchoredPosition = new Vector2(0, 0);
                break;
        }


    }
}
