/*
 * Plays a short skill preview on a battle stage. Setup builds the stage, loads a background and an
 * enemy skeleton, and staggers each enemy's entrance. PassParams stores the skill id and an
 * optional monster, hides the UI camera and starts a coroutine. That coroutine shows a cut-in when
 * a monster was passed, then plays the skill's attack effects one after another and sets the
 * crow's reaction animation. Effect then switches back to the previous state, and AfterHide
 * restores the UI camera and destroys the battle controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[BasicView]
public class BattleSimpleViewModel : SceneContext
{
    public AttachPrefab CutIn;
    public AttachPrefab gamePrefab;
    public Animator CrowControl;
    public string masterSkillId;
    public AppData.MasterMonster Monster;

    public AppData.MasterSkill masterSkill;

    /// <summary>
    /// Resolved once, when the object is created; PassParams uses it to fill masterSkill, which
    /// Delays reads.
    /// </summary>
    private MasterSkillService masterSkillService = SF.Get<MasterSkillService>();
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    public void Start()
    {
        Setup();
    }

    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum>() { ContextEnum.MODULE_HEADER, ContextEnum.MODULE_FOOTER };
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // The UI camera stays off until DelayCutIn turns it back on. The depth of -12 is reset to
        // 10 in AfterHide.
        SceneManager.Instance.MyPageRealScene.CameraUI.enabled = false;
        SceneManager.Instance.MyPageRealScene.CameraUI.depth = -12;
        masterSkillId = args[0].ToString();
        var isHaveCutIn = false;
        // Any second argument selects the cut-in branch. An argument that is not a MasterMonster
        // still selects it, but leaves Monster null.
        if (args.Length > 1)
        {
            Monster = args[1] as AppData.MasterMonster;
            isHaveCutIn = true;
        }

        masterSkill = masterSkillService.FindById(masterSkillId);
        CrowControl.SetTrigger("Idle");
        StartCoroutine(DelayCutIn(isHaveCutIn));
    }
    IEnumerator DelayCutIn(bool isHaveCutIn)
    {

        if (isHaveCutIn)
        {
            // The camera is enabled and the one-second wait starts without waiting for this load
            // callback.
            CharacterImageManager.Instance.LoadResourceToTexture(Monster.LargeImageId, MonsterImageEnum.CUT_IN, t =>
                {
                    CutIn.Enabled(0);
                    CutIn.SetCharacterImage(t);
                });
            SceneManager.Instance.MyPageRealScene.CameraUI.enabled = true;
            yield return new WaitForSeconds(1f);
        }
        else
        {
            // Waits one frame before enabling the camera.
            yield return null;
            SceneManager.Instance.MyPageRealScene.CameraUI.enabled = true;
        }
        // Delays runs as its own coroutine, so the crow's reaction comes one second after the
        // effects start.
        Effect();
        StartCoroutine(Delays());
    }
    IEnumerator Delays(){

        yield return new WaitForSeconds(1f);

        // Rarity 4 or higher plays Fly; 3, for example, plays Damage.
        if(masterSkill.RarityTypeInt >= 4)
        {
            CrowControl.SetTrigger("Fly");
        } else
        {
            CrowControl.SetTrigger("Damage");
        }
    }
    [Show]
    public void Setup()
    {
        
        gamePrefab.Create(false);
        
        AssetBundleManager.Instance.LoadPrefab("11019", delegate(GameObject prefab)
        {
            Battle.GameController.Instance.camPath.ChangeBackground(prefab);
            Battle.GameController.Instance.camPath.StopStartAnima();

            AssetBundleManager.Instance.LoadSkeleton("241",
            delegate(SkeletonDataAsset dataAsset)
            {
                // The delay grows before its first use, so three enemies appear at 1.0, 1.1 and
                // 1.2 seconds.
                float appearDelay = 0;
                foreach (var enemy in Battle.GameController.Instance.enemies)
                {
                    appearDelay += 0.1f;
                    enemy.Setup(dataAsset, null, null, null, null);
                    enemy.Appear(0.9f+ appearDelay, true, true);
                }

                ShowPower();

            });
                
        }, null);
    }

    [Show]
    public void ShowPower()
    {
    }

    [Show]
    public void Effect()
    {
        var game = Battle.GameController.Instance;
        // Looks the skill up by masterSkillId rather than using the masterSkill field, so
        // PassParams must run first.
        var skill = CRUDFactory.GetCRUDByModel<AppData.MasterSkill>().FindById(masterSkillId);
        var atkEffects = skill.ListMasterSkillEffect.Where(e => e.IsAtkEffect);
        // Builds the list once, so the Where filter is not run again by the Select below and the
        // loop.
        IList<AppData.MasterSkillEffect> masterSkillEffects = atkEffects as IList<AppData.MasterSkillEffect> ?? atkEffects.ToList();

        // Every effect's AnimationId is loaded together before any effect prefab is fetched.
        var assets = masterSkillEffects.Select(e => e.AnimationId).ToList();

        AssetBundleManager.Instance.LoadResources(assets, new List<string>(), () =>
        {
            
        float delay = 0;
            foreach (var effect in masterSkillEffects)
            {
                AssetBundleManager.Instance.LoadPrefab(effect.AnimationId, delegate(GameObject prefab)
                {
                    // A missing prefab is skipped and adds no time to the chain.
                    if (prefab == null) return;
                    var skillEffectScript = prefab.GetComponent<Battle.SkillEffect>();
                    float totalTime = skillEffectScript.GetTotalEffectTime(3);

                    // delay is read when this callback runs, so each effect starts after the total
                    // time of those already queued. For times of 2 and 1.5 seconds, the second
                    // starts at 2.
                    Run.After(delay, () => Battle.GameController.Instance.ShowSkillEffect(null, prefab, game.enemies[1].transform,
                        game.enemies.Select(e => e.transform).ToArray()));

                    delay += totalTime;

                });
            }

       // Reads delay after the loop, so it counts only the LoadPrefab callbacks that have run by
       // then. If both above have run, the switch back happens at 2 + 1.5 + 1 = 4.5 seconds.
       Run.After(delay + 1, ()=>{
           
            SceneManager.Instance.SwitchBackState();
       });

        });
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Turns the camera off and on around the depth change, setting it back from the -12 used
        // in PassParams.
        SceneManager.Instance.MyPageRealScene.CameraUI.enabled = false;
        SceneManager.Instance.MyPageRealScene.CameraUI.depth = 10;
        SceneManager.Instance.MyPageRealScene.CameraUI.enabled = true;
        // Finds whichever GameController is in the scene, then deactivates it before destroying
        // it.
        var battle = GameObject.FindObjectOfType<Battle.GameController>();
        if (battle != null)
        {
            battle.gameObject.SetActive(false);
            GameUtil.DestroyObj(battle.gameObject);
        }
    }
}
