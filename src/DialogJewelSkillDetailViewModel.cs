/*
 * Shows the detail popup for a newly obtained skill jewel. After the dialog appears, AfterShow
 * switches on its panels and the star objects for the jewel's rarity, mutes other sound and plays
 * a ducked effect. It then schedules a light effect at 0.6 s and the end of the intro at 3.5 s. A
 * screen tap closes the dialog only after that end point.
 */
using System.Collections.Generic;
using AppData;
using Foundation;
using UnityEngine;

public class DialogJewelSkillDetailViewModel : DialogContext
{
    #region Property
	
    private UserSkillJewelNew _userSkillJewelNew;

    public UserSkillJewelNew UserSkillJewelNew
    {
        get { return _userSkillJewelNew; }
        set
        {
            _userSkillJewelNew = value;
            NotifyProperty("UserSkillJewelNew", value);
        }
    }
	
	
    #endregion
    public GameObject BlackBoard;
    public GameObject Attribute;
    public GameObject SkillName;
    public GameObject Skill;
    public GameObject Description;

    public GameObject Effect5;
    public GameObject Effect6;
    public AudioSource sfx_86;


    public List<GameObject> listFiveStar = new List<GameObject>();
    public List<GameObject> listSixStar = new List<GameObject>();

    private bool isDone;

    /// <summary>
    /// Toggles the shared panels plus the five-star or six-star objects; rarity values other than 5
    /// and 6 toggle only the shared panels.
    /// </summary>
    public void PlayAnimation(bool isActive, int star)
    {
        BlackBoard.SetActive(isActive);
        Attribute.SetActive(isActive);
        SkillName.SetActive(isActive);
        Description.SetActive(isActive);
        Skill.SetActive(isActive);

        if (star == 5 && listFiveStar != null)
        {
            for (int i = 0; i < listFiveStar.Count; i++)
            {
                listFiveStar[i].SetActive(isActive);
            }
        }

        if (star == 6 && listSixStar != null)
        {
            for (int i = 0; i < listSixStar.Count; i++)
            {
                listSixStar[i].SetActive(isActive);
            }
        }

        // Muting happens only when showing; the restore comes from the UnMute scheduled in
        // PlaySFX.
        if(isActive)
        {
            SoundManager._Instance.Mute(true, false);
            PlaySFX(sfx_86, true, 0.5f);
        }
    }

    /// <summary>
    /// Plays the source with ducking and restores sound 2.25 s later; does nothing when the source
    /// is not assigned.
    /// </summary>
    private void PlaySFX(AudioSource audioSource, bool isDucking = false, float value = 0.5f)
    {
        if (audioSource != null)
        {
            SoundManager._Instance.PlayWithDucking(audioSource, isDucking, value);
            Invoke("UnMute", 2.25f);
        }
    }
    public void UnMute()
    {
        SoundManager._Instance.UnMute();
    }

	public override void PassParams( params object[] args )
	{
		base.PassParams( args );

		if( args != null && args.Length > 0 )
		{
            UserSkillJewelNew = (UserSkillJewelNew)args[0];

            isDone = false;
		}
	}

    public override void AfterShow()
    {
        base.AfterShow();
        // Relies on PassParams having set UserSkillJewelNew.
        PlayAnimation(true, UserSkillJewelNew.userSkillJewel.RarityTypeInt);
        Invoke("DoneAnimation", 3.5f);
        Invoke("EffectLight", 0.6f);
    }

    /// <summary>
    /// Only six-star jewels get the particle effect.
    /// </summary>
    public void EffectLight()
    {
        if (UserSkillJewelNew.userSkillJewel.RarityTypeInt == 6)
        {
            PlayParticle(Effect6);
        }
    }
    private void PlayParticle(GameObject go)
    {
        go.SetActive(true);

        // Includes inactive children; each system not yet playing is started with emission
        // re-enabled.
        var particleSystem = go.GetComponentsInChildren<ParticleSystem>(true);

        foreach (var item in particleSystem)
        {
            if (item.isPlaying == false)
            {
                item.Play();
                ParticleSystem.EmissionModule em = item.emission;
                em.enabled = true;
            }
        }
    }
    private void StopParticle(GameObject go)
    {
        var particleSystem = go.GetComponentsInChildren<ParticleSystem>(true);

        foreach (var item in particleSystem)
        {
            if (item.isPlaying)
            {
                item.Stop();
                ParticleSystem.EmissionModule em = item.emission;
                em.enabled = false;
            }
        }
    }

    public void DoneAnimation()
    {
        isDone = true;
    }

    /// <summary>
    /// Taps before DoneAnimation has run are ignored, so the intro cannot be skipped.
    /// </summary>
    public void OnTagScreen()
    {
        if(isDone)
        {
            Effect6.SetActive(false);
            DialogCallBack(0);
            PlayAnimation(false, UserSkillJewelNew.userSkillJewel.RarityTypeInt);
        }
    }
}
