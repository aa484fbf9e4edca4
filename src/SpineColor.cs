/*
 * Copies fadeColor's channels onto the Spine skeleton every frame, in edit mode too, with negative
 * values raised to 0. If no skeleton is assigned, Start falls back to this object's
 * SkeletonAnimation.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpineColor : MonoBehaviour
{
    public Color fadeColor = Color.white;
    public SkeletonAnimation skeleton;
    void Start()
    {
        if (skeleton == null)
        {
            skeleton = GetComponent<SkeletonAnimation>();
        }
    }

    void Update()
    {
        if (skeleton != null && skeleton.skeleton != null)
        {
            skeleton.skeleton.A = fadeColor.a > 0 ? fadeColor.a : 0;
            skeleton.skeleton.B = fadeColor.b > 0 ? fadeColor.b : 0;
            skeleton.skeleton.R = fadeColor.r > 0 ? fadeColor.r : 0;
            skeleton.skeleton.G = fadeColor.g > 0 ? fadeColor.g : 0;
        }
    }
}
