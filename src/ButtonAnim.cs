/*
 * Plays a click animation on a Button and on an optional set of dependent objects, chosen by
 * AnimType. Awake hooks OnClickAnim onto the button's onClick, so every click dispatches to one of
 * three animations. SCALE grows this RectTransform and each target to 1.3x, and ScaleToNomal
 * shrinks them back when a grow tween completes. FACE fades each target in, and FaceToNormal then
 * fades it out. ROTATION plays each target's Animation component. Every tween uses unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonAnim : MonoBehaviour
{
	public enum ButtonAnimType
	{ 
		SCALE,
		FACE,
		ROTATION
	}

    public ButtonAnimType AnimType = ButtonAnimType.SCALE;

	public GameObject[] DependencyTargets;

    /// <summary>
    /// Length of each half of the scale pulse. A full SCALE click takes about 0.3 s: 0.15 s up and
    /// 0.15 s back.
    /// </summary>
    private float HALF_ANIMATION_TIME = 0.15f;

    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClickAnim);
    }

    private void OnClickAnim()
    {
        switch (AnimType)
        {
            case ButtonAnimType.SCALE:
				ScaleAnim();
                break;
			case ButtonAnimType.FACE:
				FaceAnim();
				break;
			case ButtonAnimType.ROTATION:
				RotateAnim();
				break;
            default:
                break;
        }
    }

	private void RotateAnim()
	{
		if (DependencyTargets != null && DependencyTargets.Length > 0)
		{
			for(int i = 0; i < DependencyTargets.Length; i++)
			{
				// Targets without an Animation component are skipped silently.
				var animation = DependencyTargets[i].GetComponent<Animation>();
				if (animation != null)
				{
					animation.Play();
				}
			}
		} 
	}

    private void ScaleAnim()
    {
        // ScaleToNomal is the completion callback of this tween and of each target's tween. With N
        // targets it therefore runs N+1 times, and each run restarts the shrink of every object.
        LeanTween.scale(transform.GetComponent<RectTransform>(), Vector3.one * 1.3f, HALF_ANIMATION_TIME).setEase(LeanTweenType.easeOutCubic).setOnComplete(ScaleToNomal).setIgnoreTimeScale(true);
        if (DependencyTargets != null && DependencyTargets.Length > 0)
        {
            for (int i = 0; i < DependencyTargets.Length; i++)
            {
                LeanTween.scale(DependencyTargets[i].transform.GetComponent<RectTransform>(), Vector3.one * 1.3f, HALF_ANIMATION_TIME).setEase(LeanTweenType.easeOutCubic).setOnComplete(ScaleToNomal).setIgnoreTimeScale(true);
            }
        } 
    }

	private void FaceAnim()
	{		
		if (DependencyTargets != null && DependencyTargets.Length > 0)
		{
			for (int i = 0; i < DependencyTargets.Length; i++)
			{
				// setFrom(0) makes each target start fully transparent. The target itself is
				// passed to FaceToNormal, so the fade-out acts on that same object.
				LeanTween.alpha(DependencyTargets[i].transform.GetComponent<RectTransform>(), 1, GameDefine.TRANSITION_TIME).setOnComplete(FaceToNormal, DependencyTargets[i]).setFrom(0).setIgnoreTimeScale(true);
			}
		}
	}

    void FaceToNormal(object obj)
    {
        GameObject go = obj as GameObject;
        LeanTween.alpha(go.transform.GetComponent<RectTransform>(), 0, GameDefine.TRANSITION_TIME).setIgnoreTimeScale(true);
    }
	private void ScaleToNomal(object obj)
	{
		if (_button != null)
		{
            LeanTween.scale(transform.GetComponent<RectTransform>(), Vector3.one, HALF_ANIMATION_TIME).setEase(LeanTweenType.easeInCubic).setIgnoreTimeScale(true);
            if (DependencyTargets != null && DependencyTargets.Length > 0)
            {
                for (int i = 0; i < DependencyTargets.Length; i++)
                {
                    LeanTween.scale(DependencyTargets[i].transform.GetComponent<RectTransform>(), Vector3.one, HALF_ANIMATION_TIME).setEase(LeanTweenType.easeInCubic).setIgnoreTimeScale(true);
                }
            } 
		} 
	}
}
