using UnityEngine;
using _DDNetLibs;


/// <summary>
/// Keeps every target material cycling through the paired MultColors/AddColors entries, moving to
/// the next pair every TransitionLength seconds and wrapping back to the first.
/// </summary>
public class AutoMaterialTweener : MonoBehaviour
{
    public Material[] TargetMaterials; //The materials to apply the effect to

    //Use these to cycle colors on the materials
    public Color[] MultColors;
    public Color[] AddColors;

    public int DayTimeIndex;
    public int NightTimeIndex;

    private int colorindex;

    public float TransitionLength = 1f; //How long the transition should take

    // This makes sure that theres only one AutoMaterialTweener active in the entire game, stops the colors flacker
    private static bool instanceTaken = false;

    public void Start()
    {
        // The flag is static, so only the first instance to start survives and persists across
        // scene loads. Later copies destroy themselves before touching any material.
        if (instanceTaken)
        {
            Destroy(gameObject);
            return;
        }
        instanceTaken = true;
        DontDestroyOnLoad(gameObject);

        // A length mismatch is only logged and the cycle still runs over the pairs that both arrays
        // hold. Both arrays are indexed with the same colorindex.
        if (MultColors.Length != AddColors.Length)
        {
            Db.Log("Multcolor and Addcolors need to be of same length", null);
        }

        if (MultColors.Length == 0 || AddColors.Length == 0)
            return;

        // Sets the initial colors
        foreach (var m in TargetMaterials)
        {
            m.SetColor("_MultColor", MultColors[0]);
            m.SetColor("_AddColor", AddColors[0]);
        }

        // A single color pair needs no cycle, so no tween is started.
        if (MultColors.Length == 1)
            return;

        TransitionToNextColor();
    }

    private void TransitionToNextColor()
    {
        // colorindex starts at 0 and Start already applied pair 0, so the first tween heads to
        // pair 1. With 3 pairs the order is 1, 2, 0, 1, and so on.
        colorindex++; // Increments the color index

        if (colorindex >= MultColors.Length || colorindex >= AddColors.Length)
        {
            colorindex = 0; //if at the end of the array, jumps to the start
        }
        // Tweens the color blending
        Go.to(TargetMaterials[0], TransitionLength, new GoTweenConfig().materialColor(MultColors[colorindex], "_MultColor",false)
                                      .materialColor(AddColors[colorindex], "_AddColor",false)
                                      .onComplete((t) => TransitionToNextColor()));

        // The other materials use the same duration, so they finish together with material 0,
        // whose completion drives the next step.
        for (int i = 1; i < TargetMaterials.Length; i++) //The tween complete is only triggered on firstmaterial, so put in rest
        {
            Go.to(TargetMaterials[i], TransitionLength, new GoTweenConfig().materialColor(MultColors[colorindex], "_MultColor",false)
                                      .materialColor(AddColors[colorindex], "_AddColor",false));
        }
    }
}
