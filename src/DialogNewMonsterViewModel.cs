/*
 * Reveal dialog for a newly obtained monster. PassParams stores the monster and loads its Spine
 * skeleton. AfterShow starts the content, particles, a rarity-based star animation and a sound,
 * and taps close the dialog only after a two-second delay. The hide steps fade the skeleton and
 * reset the animation objects for the next showing.
 */
using Spine.Unity;
using UnityEngine;

public class DialogNewMonsterViewModel : DialogContext
{
	public GameObject aniContent;

    public GameObject MainMonster;
    
    public SkeletonAnimation skeleton;

    public ParticleSystem particle;

    public Animator aniStar;

    public AttachSound sound;
    /// <summary>
    /// Turns true 2 s after AfterShow; OnClickOnDialog ignores taps until then.
    /// </summary>
    private bool enableTap = false;

    private AppData.UserMonster _userMonster;

    public DialogNewMonsterViewModel()
    {
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if( args != null && args.Length > 0 )
        {
            UserMonster = (AppData.UserMonster)args[0];
            OnLoadMonsterSkeleton(UserMonster.MasterMonster.AnimationId);
        }

        if ( aniContent.activeSelf )
        {
            aniContent.SetActive(false);
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        skeleton.gameObject.transform.localScale = new Vector3 (0.1f, 0.1f, 0);
    }

    public override void AfterHide()
    {
        base.AfterHide();

        // Puts the star animator back on IDLE so the next reveal starts from rest.
        aniStar.SetTrigger("IDLE");

        // reset gameobject
        if ( aniContent.activeSelf )
        {
            aniContent.SetActive(false);
        }

        if (null != particle && particle.isPlaying)
        {
            particle.Stop();
            particle.enableEmission = false;
        }
    }

    public override void BeforeHide ()
    {
        base.BeforeHide ();
        GameUtil.AlphaMonsterAt(skeleton.gameObject, 1, 0, GameDefine.TRANSITION_TIME);
    }

    public override void AfterShow()
    {
        base.AfterShow();
        aniContent.SetActive(true);
        Run.After(0.55f, delegate ()
        {
			if( null != particle )
			{
	            particle.Play();
	            particle.enableEmission = true;
			}
            
            // Rarity 3 or below gets no star trigger. 4 triggers FOUR and anything above 4
            // triggers FIVE, so rarity 6 plays FIVE.
            if ( UserMonster.Rarity > 3 )
            {
                string aniName = "IDLE";
                if ( UserMonster.Rarity == 4 )
                {
                    aniName = "FOUR";
                }
                else
                {
                    aniName = "FIVE";
                }

                if (aniStar.isInitialized)
                {
                    aniStar.SetTrigger(aniName);
                }
            }
        });

		sound.Play (false);
        Run.After(2f, delegate ()
        {
            enableTap = true;
        });
    }

    private void OnLoadMonsterSkeleton(string id)
    {
		// The skeleton loads asynchronously, and a null asset keeps the previous one. After the
		// swap, alpha is set back to 1 and the customshadow slot's attachment is removed so it is
		// not drawn.
		AssetBundleManager.Instance.LoadSkeleton (id, (skeletonAsset) => {
			if (skeletonAsset == null) return;
			skeleton.skeletonDataAsset = skeletonAsset;
			skeleton.Reset ();
			skeleton.Skeleton.A = 1;
			var spineSlot = skeleton.Skeleton.FindSlot ("customshadow");
			if (spineSlot != null) 
			{
				spineSlot.Attachment = null;
			}
		});
    }

    private void CheckScaleMonster()
    {
		MainMonster.transform.localScale = new Vector3 (77, 77, 0);
    }

    public void OnClickOnDialog()
    {
        if (enableTap)
        {
            DialogCallBack(0);
        }
    }

    /// <summary>
    /// Plain setter with no change notification.
    /// </summary>
    public AppData.UserMonster UserMonster
    {
        get
        {
            return _userMonster;
        }

        set
        {
            _userMonster = value;
        }
    }
}
