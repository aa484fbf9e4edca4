/*
 * Arena training info dialog that shows a title, a text and a sprite loaded by resource name, and
 * returns callback index 0 on OK. Before fading in, its show transition waits a time that depends
 * on the current tutorial step.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DialogArenaTrainingInfoViewModel : DialogContext
{
    string _title = string.Empty;
    string _content = string.Empty;
    public Image mainImage;

    public string Title
    {
        get { return _title; }
        set { _title = value; NotifyProperty("Title", value); }
    }
    public string Content
    {
        get { return _content; }
        set { _content = value; NotifyProperty("Content", value); }
    }
    protected override IEnumerator ShowTransition()
    {
        TrainingArenaService trainingArenaService = SF.Get<TrainingArenaService>();
        TrainingArenaTutorialStageEnum CurrentStep = trainingArenaService.CurrentStep;
        float time = 0.5f;
        // Step A_STEP_3 waits 3 seconds, other steps ordered before C_STEP_1 wait 1 second, and
        // all later steps wait 0.5 seconds. This test depends on the enum's numeric order.
        if (CurrentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3)
        {
            time = 3f;
        }
        else if (CurrentStep < TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_C_STEP_1)
        {
            time = 1f;
        }
        yield return new WaitForSeconds(time);
        yield return StartCoroutine(FadeIn(null));
    }
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // The arguments are used only when exactly three are given: the title, the content and the
        // sprite resource name.
        if(args!= null && args.Length == 3){
            Title = (string)args[0];
            Content = (string)args[1];
            TextureManager.Instance.LoadResourceToSprite((string)args[2],(Sprite sprite) =>
                {
                    OnSpriteLoaded(mainImage,sprite);
                });
        }
    }
    public void OnSpriteLoaded(Image Target, Sprite sprite)
    {
        if (Target != null)
        {
            Color color = Target.color;
            // The colour is set to white before the sprite is assigned, then a short tween runs
            // from the original colour at zero alpha back to the original colour.
            Target.color = Color.white;
            Target.sprite = sprite;
            LeanTween.value(gameObject, new Color(color.r, color.g, color.b, 0f), color, 0.01f);
        }
    }
    public void OnOkClick()
    {
        DialogCallBack(0);
    }
}
