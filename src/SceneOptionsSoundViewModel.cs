/*
 * Backs the sound settings screen with the user's option record. BeforeShow loads the record,
 * snapshots both volumes and pushes them to the view. Each setter stores the value and passes it
 * to SoundManager, so the change is heard at once. AfterHide saves only if a volume differs from
 * its snapshot.
 */
using UnityEngine;

/// <summary>
/// Sound settings (SCENE_OPTION_SOUND): background music and sound effect volumes. A change is
/// heard at once through the sound manager and stored when the screen closes.
/// </summary>
public class SceneOptionsSoundViewModel : SceneContext
{
    private AppData.UserOption uOption;
    /// <summary>
    /// Values when the screen opened; AfterHide compares against them to decide whether to save.
    /// </summary>
    private float BgSound;
    private float SESound;

    public SceneOptionsSoundViewModel()
    {
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MENU;
        }
    }

    /// <summary>
    /// Reads 0 without a record, and the setter then changes nothing.
    /// </summary>
    public float MusicBackground
    {
        get
        {
            return uOption != null ? uOption.MusicBackground : 0f;
        }
        set
        {
            if (uOption != null)
            {
                uOption.MusicBackground = value;
                NotifyProperty("MusicBackground", value);
                // The volume reaches SoundManager only once that instance exists; the stored
                // option still changes either way.
                if (SoundManager._Instance != null)
                {
                    SoundManager._Instance.UpdateUserBGMVol(value);
                }
            }
        }
    }

    public float SoundEffect
    {
        get
        {
            return uOption != null ? uOption.SoundEffect : 0f;
        }
        set
        {
            if (uOption != null)
            {
                uOption.SoundEffect = value;
                NotifyProperty("SoundEffect", value);
                if (SoundManager._Instance != null)
                {
                    SoundManager._Instance.UpdateUserSFXVol(value);
                }
            }
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        uOption = SF.Get<UserOptionService>().GetUserOption();
        BgSound = uOption.MusicBackground;
        SESound = uOption.SoundEffect;
        // Both volumes are notified so bound controls show the loaded values.
        NotifyProperty("MusicBackground", MusicBackground);
        NotifyProperty("SoundEffect", SoundEffect);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Because the check compares with the snapshot and not with a change flag, moving a slider
        // from 5 to 8 and back to 5 saves nothing.
        if (uOption != null && (BgSound != uOption.MusicBackground || SESound != uOption.SoundEffect))
        {
            SF.Get<UserOptionService>().SaveUserOption(uOption);
        }
    }
}
