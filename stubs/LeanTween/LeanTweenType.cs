// Stand-in for the LeanTween library (LeanTweenType, global namespace): the easing curves a tween can follow. LTDescr
// evaluates each one (see LeanTween.Ease); punch and easeShake are shakes that end where they started.
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeOutQuart,
    easeInSine,
    easeOutSine,
    easeInOutSine,
    easeOutExpo,
    easeInCirc,
    easeOutCirc,
    easeInBack,
    easeOutBack,
    easeInOutBack,
    easeInElastic,
    punch,
    easeShake,
}
