/*
 * Draws one skill as a segment of a wheel and switches how it looks as the battle state changes.
 * SetUp or SetUpSimple must run first: they bind the Skill, rotate the segment to its slot, bend
 * the title text, clone the segment mesh into the mesh generators and cache the title and text
 * size. Later calls reuse that cached state: Active for coop, chaotic and sealed looks,
 * RemoveChaoState and ActiveFever to restore the normal look, Forcus to swap the normal and lit
 * meshes, and ShowInfo to slide the info panel. OnDestroy releases the meshes the generators hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace Battle
{
    /// <summary>
    /// ExecuteInEditMode makes Start and OnDestroy run in the editor as well, so the context-menu
    /// helpers below can rebuild the segment without entering play mode.
    /// </summary>
    [ExecuteInEditMode]
public class RouletteSkill : MonoBehaviour
{
    /// <summary>
    /// Scene references set in the inspector; almost every method reads them without a null check,
    /// so they must be assigned before SetUp, Active or ShowInfo run.
    /// </summary>
    [Serializable]
    public class Render
    {
        public Transform transform;
        public TextWarp text;
        public TextWarp coop;
        public Material materialSkill;
        public Material materialSkillInfo;
        public List<AttachPrefab> goStops;
        public MeshGen meshGen;
        public MeshGen meshGenLit;
        public MeshGen meshGenInfo;
        public MeshGen meshBlack;
        public List<Mesh> meshs;
        public List<GameObject> goCoop;
        public List<GameObject> goNotCoop;
        public Transform goTextCoop;
    }

    /// <summary>
    /// One entry per segment size, looked up by skill.numPoint; sizeText becomes the title's
    /// maxText.
    /// </summary>
    [Serializable]
    public class SkillNum
    {
        public string name;
        public int num;
        public Mesh mesh;
        public int sizeText;
    }

    //Skill minhf chính
    public Skill skill;
    /// <summary>
    /// The list is indexed directly by skill.numPoint, so it needs an entry at every numPoint a
    /// skill can have; Upgrade fills indices 0 to 24.
    /// </summary>
    public List<SkillNum> skillNums;
    public List<BadStatePrefab> badStates;
    public List<BadStatePrefab> badStatesInfo;
    public List<GameObject> goCenters;
    public float BeginIndex { get; private set; }
    public float EndIndex { get; private set; }
    public SpriteRenderer SkillTypeImg;
    public List<Sprite> SkillTypes;
    public SpriteRenderer SkillRarity;
    public List<Sprite> SkillRaritySprites;
    public SpriteRenderer SkillRarityCoop;
    public GameObject Star;
    public GameObject TextSkill;
    public GameObject TextNum;
    public GameObject TextGroup;
    public GameObject TextGroupCoop;
    public GameObject StarCoop;
    public Render render;
    public AttachPrefab XDarkness;
    public AttachPrefab XSeal;
    /// <summary>
    /// SetUp and SetUpSimple store the title and text size here, and Active, RemoveChaoState and
    /// ActiveFever restore the text from them after an override.
    /// </summary>
    string defaultStr = string.Empty;
    int defaultSize = 2;
    public bool isCoop;
    public bool effectInfo;
    /// <summary>
    /// Starts with the info mesh and its text group hidden; ShowInfo(true) reveals them later.
    /// </summary>
    void Start()
    {
        EnableInfoMesh(false);
    }

    /// <summary>
    /// Waits one frame, then starts the stop prefab for this segment size three times, with delays
    /// of 0, 0.25 and 0.5 seconds.
    /// </summary>
    public void StopAnim()
    {
        Utils.AfterOneFrame(() =>
        {
            if(render != null && skill != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    // numPoint is clamped to the last goStops index, so a segment wider than the
                    // list uses the last prefab.
                    var numStopIndex = Mathf.Min(skill.numPoint, render.goStops.Count - 1);
                    render.goStops[numStopIndex].EnableImmediately(i * 0.25f);
                }
            }else
            {
                Logger.LogErrorFormat(this, "Render hoac Skill bi NULL");
            }
        });
    }

    public void EnableAttachPrefabs()
    {
    }
    /// <summary>
    /// Turns on exactly one of the two renderers: the lit mesh when focused and the normal mesh
    /// otherwise.
    /// </summary>
    public void Forcus(bool isForcus)
    {
        if (render != null)
        {
            render.meshGen.meshRender.enabled = !isForcus;
            render.meshGenLit.meshRender.enabled = isForcus;
        }
    }

    /// <summary>
    /// Unity's bool conversion skips references that are null or destroyed, so this is safe to call
    /// before the info objects exist.
    /// </summary>
    private void EnableInfoMesh(bool enable)
    {
        if (render.meshGenInfo)
        {
            render.meshGenInfo.meshRender.enabled = enable;
        }

        if (TextGroup)
        {
            TextGroup.SetActive(enable);
        }
    }
    /// <summary>
    /// Slides the info mesh over 0.4 s between the hidden local position (0, 0, 50) and the shown
    /// one (0, 35, 50).
    /// </summary>
    public void ShowInfo(bool show, bool effect = false)
    {
        float time = 0.4f;
        if (show)
        {
            render.meshGenInfo.gameObject.SetActiveIfNot(true);
            EnableInfoMesh(true);
            // Running tweens on the object are cancelled first, so a show or hide that is still
            // moving cannot finish after this call and undo it.
            LeanTween.cancel(render.meshGenInfo.gameObject);
            LeanTween.moveLocal(render.meshGenInfo.gameObject, new Vector3(0, 35f, 50f), time);
        }
        else
        {
            LeanTween.cancel(render.meshGenInfo.gameObject);
            if (effect)
            {
                var moveTween = LeanTween.moveLocal(render.meshGenInfo.gameObject, new Vector3(0, 0, 50f), time);
                // When animated, the object is deactivated only when the tween ends, so the panel
                // stays visible while it slides back.
                moveTween.onComplete += () =>
                {
                    render.meshGenInfo.gameObject.SetActiveIfNot(false);
                    EnableInfoMesh(false);
                };
            }
            else
            {
                render.meshGenInfo.transform.localPosition = new Vector3(0, 0, 50f);
                render.meshGenInfo.gameObject.SetActiveIfNot(false);
                EnableInfoMesh(false);
            }

        }

        // Takes the requested state at once, even while a hide tween is still running.
        effectInfo = show;
    }

    /// <summary>
    /// Sets the normal materials again, sets the title back to the cached string and size, and
    /// recomputes the UVs without the coop, chaotic or sealed flags.
    /// </summary>
    public void RemoveChaoState()
    {
        var changeSkill = skill.masterSkill.IsMiss;
        render.meshGen.SetMaterial(render.materialSkill);
        render.meshGenLit.SetMaterial(render.materialSkill);
        render.meshGenInfo.SetMaterial(render.materialSkillInfo);
        render.text.maxText = defaultSize;
        render.text.SetText(defaultStr, false, changeSkill);
        render.text.CurverTMP();

        render.meshGen.SetUVAttribute(skill.masterSkill.AttributeType, skill.masterSkill.SkillAliasType, false, changeSkill);
        render.meshGenLit.SetUVAttribute(skill.masterSkill.AttributeType, skill.masterSkill.SkillAliasType, true, changeSkill);
        render.meshGenInfo.SetUVAttribute(skill.masterSkill.AttributeType, skill.masterSkill.SkillAliasType, false, changeSkill);
    }

    /// <summary>
    /// Like RemoveChaoState but resets the title only for IsMiss skills; the text of other skills
    /// is left as it is.
    /// </summary>
    public void ActiveFever()
    {
        var changeSkill = skill.masterSkill.IsMiss;
        render.meshGen.SetMaterial(render.materialSkill);
        render.meshGenLit.SetMaterial(render.materialSkill);
        render.meshGenInfo.SetMaterial(render.materialSkillInfo);
        render.meshGen.SetUVAttribute(skill.masterSkill.AttributeType, skill.masterSkill.SkillAliasType, false, changeSkill);
        render.meshGenLit.SetUVAttribute(skill.masterSkill.AttributeType, skill.masterSkill.SkillAliasType, true, changeSkill);
        render.meshGenInfo.SetUVAttribute(skill.masterSkill.AttributeType, skill.masterSkill.SkillAliasType, false, changeSkill);
        if (changeSkill)
        {
            render.text.maxText = defaultSize;
            render.text.SetText(defaultStr, false, changeSkill);
        }

    }

    /// <summary>
    /// Sets the segment's look from three flags. The checks scan skill.skillStatus only when asked,
    /// so an unchecked state never changes the visuals. The chaotic and sealed results go into the
    /// UV choice of all three meshes.
    /// </summary>
    public  void Active(bool _isCoop = false, bool checkChao = false, bool checkSeal = false)
    {
        this.isCoop = _isCoop;
        var changeSkill = skill.masterSkill.IsMiss;
        var isChao = false;
        var isseal = false;

        render.meshGen.SetMaterial(render.materialSkill);
        render.meshGenLit.SetMaterial(render.materialSkill);
        render.meshGenInfo.SetMaterial(render.materialSkillInfo);
        // Any CHAOTIC entry in the status list is enough; duplicates change nothing.
        if (checkChao)
        {
            for (int j = 0; j < skill.skillStatus.Count; j++)
            {
                var stateType = skill.skillStatus[j];

                if (stateType == StatusTypeEnum.CHAOTIC)
                {
                    isChao = true;
                }
            }
        }

        if(checkSeal)
        {
            for (int j = 0; j < skill.skillStatus.Count; j++)
            {
                var stateType = skill.skillStatus[j];

                if (stateType == StatusTypeEnum.SEALED)
                {
                    isseal = true;
                }
            }    
        }
      

        // In the chaotic case a fixed colored label replaces the title with maxText 13; otherwise
        // the cached title and size are used.
        if (isChao)
        {
            render.text.maxText = 13;
            render.text.SetTextOnlyUpdate("<#FFF744FF>自爆", false , false);
        }else
        {
            render.text.maxText = defaultSize;
            render.text.SetTextOnlyUpdate(defaultStr, true, changeSkill);
        }

        render.meshGen.SetUVAttribute(skill.masterSkill.AttributeType, skill.masterSkill.SkillAliasType, false, changeSkill, _isCoop, isChao, isseal);
        render.meshGenLit.SetUVAttribute(skill.masterSkill.AttributeType, skill.masterSkill.SkillAliasType, true, changeSkill, _isCoop, isChao, isseal);
        render.meshGenInfo.SetUVAttribute(skill.masterSkill.AttributeType, skill.masterSkill.SkillAliasType, false, changeSkill, _isCoop, isChao, isseal);

        // goCoop objects turn on only when coop is set and chaotic is not: coop true and chaotic
        // false gives active, and the other three combinations give inactive.
        for (int i = 0; i < render.goCoop.Count; i++)
        {
            var goCoop = render.goCoop[i];
          
            if(!(_isCoop ^ isChao))
            {
                goCoop.SetActive(false);
            }else
            {
                goCoop.SetActive(_isCoop);
            }
        }

        // The reverse of the loop above: goNotCoop objects turn off only when coop is set and
        // chaotic is not, so chaotic coop segments show the non-coop objects.
        for (int i = 0; i < render.goNotCoop.Count; i++)
        {
            var goNotCoop = render.goNotCoop[i];
          
            if(!(isCoop ^ isChao))
            {
                goNotCoop.SetActive(true);
            }else
            {
                goNotCoop.SetActive(!isCoop);
            }
        }
    }

    /// <summary>
    /// Clears both sprite lists, then destroys each generator's mesh with DestroyImmediate, since
    /// the meshes cloned in SetUp are not removed along with the GameObject.
    /// </summary>
    void OnDestroy()
    {
        SkillTypes.ForEach(s => s = null);
        SkillTypes.Clear();
        SkillRaritySprites.ForEach(s => s = null);
        SkillRaritySprites.Clear();

        if (render.meshGen)
        {
            DestroyImmediate(render.meshGen.mesh);
        }

        if (render.meshBlack)
        {
            DestroyImmediate(render.meshBlack.mesh);
        }

        if (render.meshGenInfo)
        {
            DestroyImmediate(render.meshGenInfo.mesh);
        }

        if (render.meshGenLit)
        {
            DestroyImmediate(render.meshGenLit.mesh);
        }
    }

    /// <summary>
    /// A lighter SetUp for display only: it sets rotation, title and the normal and lit meshes, but
    /// not the info mesh, centers, coop text or the Active and Forcus calls.
    /// </summary>
    public void SetUpSimple(Skill _skill)
    {
        skill = _skill;
        // Each slot is 15 degrees, so startPoint 6 puts the segment at 90 degrees and numPoint 4
        // makes it 60 degrees wide.
        var angleSlot = skill.startPoint * 15f;
        var skillAngle = skill.numPoint * 15f;
        var changSkill = skill.masterSkill.IsMiss;
        if (render != null)
        {
            if (render.transform != null)
            {
                render.transform.localEulerAngles = new Vector3(0, 0, -angleSlot);
            }

            if (render.text != null)
            {
                render.text.transform.localEulerAngles = new Vector3(0, 0, -skillAngle / 2);
                // This is the angle of the segment's middle. With startPoint 6 and numPoint 4 it
                // is 90 + 30 = 120, which falls in the lower half, so the text is flipped 180
                // degrees on a negative radius so it still reads upright.
                var averageAngle = Mathf.Abs(angleSlot) + Mathf.Abs(skillAngle / 2);
                if (averageAngle > 90 && averageAngle < 270)
                {
                    render.text.radius = -Mathf.Abs(render.text.radius);
                    render.text.radius = -123;
                    render.text.transform.parent.localEulerAngles = new Vector3(0, 0, 180);
                }
                else
                {
                    render.text.radius = Mathf.Abs(render.text.radius);
                    render.text.radius = 117;
                    render.text.transform.parent.localEulerAngles = new Vector3(0, 0, 0);
                }

                // IsMiss titles get 11 more characters of room than the size table gives.
                defaultStr = skill.masterSkill.Title;
                if(!skill.masterSkill.IsMiss)
                {
                    defaultSize = skillNums[skill.numPoint].sizeText;
                }else
                {
                    defaultSize = skillNums[skill.numPoint].sizeText + 11;
                }
                render.text.maxText = defaultSize;
                render.text.SetText(skill.masterSkill.Title, false, skill.masterSkill.IsMiss);
            }

            // Each generator gets its own copy of the shared mesh asset, so UV edits do not change
            // the asset or the other generator.
            var newMesh = (Mesh)GameObject.Instantiate(render.meshs[skill.numPoint]);
            var litMesh = (Mesh)GameObject.Instantiate(render.meshs[skill.numPoint]);
            render.meshGen.SetMesh(newMesh);
            render.meshGenLit.SetMesh(litMesh);
            render.meshGenLit.gameObject.SetActive(true);
            render.meshGen.SetMaterial(render.materialSkill);
            render.meshGenLit.SetMaterial(render.materialSkill);
            render.meshGen.SetUVAttribute(skill.masterSkill.AttributeType, skill.masterSkill.SkillAliasType, false, changSkill, isCoop);
            render.meshGenLit.SetUVAttribute(skill.masterSkill.AttributeType, skill.masterSkill.SkillAliasType, true, changSkill, isCoop);
        }
    }
    /// <summary>
    /// Full setup for a segment: it does everything SetUpSimple does and also sets the info
    /// sprites, centers, coop text, info mesh and the positions of the info widgets, then ends with
    /// the normal, unfocused and non-coop look.
    /// </summary>
    public void SetUp(Skill _skill)
    {
        skill = _skill;
        var angleSlot = skill.startPoint * 15f;
        var skillAngle = skill.numPoint * 15f;

        // Sprites and the text-group rotation are set before any geometry is built.
        SetUpInfo(_skill);
        // Centers point to the middle of the segment, half its width from its start.
        for (int i = 0; i < goCenters.Count; i++)
        {
            var goCenter = goCenters[i];
            goCenter.transform.localEulerAngles = new Vector3(0, 0, -skillAngle / 2);
        }

        if (render != null)
        {
            if (render.transform != null)
            {
                render.transform.localEulerAngles = new Vector3(0, 0, -angleSlot);
            }

            if (render.text != null)
            {
                render.text.transform.localEulerAngles = new Vector3(0, 0, -skillAngle / 2);
                var averageAngle = Mathf.Abs(angleSlot) + Mathf.Abs(skillAngle / 2);
                if ( averageAngle > 90 && averageAngle < 270)
                {
                    //Nghich
                    render.text.radius = -123;
                    render.text.transform.parent.localEulerAngles = new Vector3(0, 0, 180);
                }
                else
                {
                    render.text.radius = 117;
                    render.text.transform.parent.localEulerAngles = new Vector3(0, 0, 0);
                }

                render.text.maxText = skillNums[skill.numPoint].sizeText;
                render.text.SetText(skill.masterSkill.Title, false, skill.masterSkill.IsMiss);
               
                defaultStr = skill.masterSkill.Title;
                if(!skill.masterSkill.IsMiss)
                {
                    defaultSize = skillNums[skill.numPoint].sizeText;
                }else
                {
                    defaultSize = skillNums[skill.numPoint].sizeText + 11;
                }

                // The coop text follows the main title's rotation and radius, so it bends the same
                // way on a flipped segment.
                if(null != render.coop)
                {
                    render.coop.transform.localEulerAngles = render.text.transform.localEulerAngles;
                    render.coop.radius = render.text.radius;
                }
            }

            // The info mesh is given the same clone as the normal mesh, while the lit mesh keeps
            // its own copy.
            var newMesh = (Mesh)GameObject.Instantiate(render.meshs[skill.numPoint]);
            var litMesh = (Mesh)GameObject.Instantiate(render.meshs[skill.numPoint]);
            render.meshGen.SetMesh(newMesh);
            render.meshGenLit.SetMesh(litMesh);
            render.meshGenInfo.SetMesh(newMesh);

            var averageAngle2 = Mathf.Abs(angleSlot) + Mathf.Abs(skillAngle / 2);
            // The rotation is positive here to cancel the parent's negative half-width turn; z =
            // 50 matches the hidden position used by ShowInfo.
            render.meshGenInfo.transform.localEulerAngles = new Vector3(0, 0, skillAngle / 2);
            render.meshGenInfo.transform.localPosition = new Vector3(0, 0, 50);
            // Lower-half segments (middle between 90 and 270 degrees) use a mirrored layout of the
            // star, text, number and coop rarity widgets so they read upright.
            if (averageAngle2 > 90 && averageAngle2 < 270)
            {
                //Nghich

                StarCoop.transform.localPosition = new Vector3(69, 97.5f, -10);
                Star.transform.localPosition = new Vector3(51, 108, -10);
                TextSkill.transform.localPosition = new Vector3(82, 87, -10);
                TextNum.transform.localPosition = new Vector3(28, 118, -40);
                SkillRarityCoop.transform.localPosition = new Vector3(48, 111, -41);


                StarCoop.transform.localEulerAngles = new Vector3(0, 0, 146f);
                Star.transform.localEulerAngles = new Vector3(0, 0, 150);
                TextSkill.transform.localEulerAngles = new Vector3(0, 0, 175);
                TextNum.transform.localEulerAngles = new Vector3(0, 0, 167);
                SkillRarityCoop.transform.localEulerAngles = new Vector3(0, 0, 155);
            }
            else
            {
                StarCoop.transform.localPosition = new Vector3(47.3f, 113.2f, -10);
                Star.transform.localPosition = new Vector3(68, 100, -10);
                TextSkill.transform.localPosition = new Vector3(35, 113, -10);
                TextNum.transform.localPosition = new Vector3(85 , 84, -40);
                SkillRarityCoop.transform.localPosition = new Vector3(69.8f, 97, -41);


                StarCoop.transform.localEulerAngles = new Vector3(0, 0, 329.8f);
                Star.transform.localEulerAngles = new Vector3(0, 0, 325);
                TextSkill.transform.localEulerAngles = new Vector3(0, 0, 20);
                TextNum.transform.localEulerAngles = new Vector3(0, 0, 315);
                SkillRarityCoop.transform.localEulerAngles = new Vector3(0, 0, 322.1f);
            }

            // The black overlay is given the normal generator's mesh after that mesh has been set.
            render.meshBlack.SetMesh(render.meshGen.mesh);
            render.meshGenLit.gameObject.SetActive(true);
            // Setup leaves the segment non-coop, with no chaotic or seal check, and unfocused.
            Active(false);
            Forcus(false);
        }
    }


    /// <summary>
    /// SkillScope UNIT picks SkillTypes[0] and any other scope picks SkillTypes[1]. numPoint 3, 6
    /// and 4 rotate both text groups by 7, -15 and 0 degrees; other sizes keep their current
    /// rotation.
    /// </summary>
    public void SetUpInfo(Skill _skill)
    {
        if (_skill.masterSkill.SkillScope == AnimationTypeEnum.UNIT)
        {
            SkillTypeImg.sprite = SkillTypes[0];
        }
        else
        {
            SkillTypeImg.sprite = SkillTypes[1];
        }
        
        // Rarity is 1-based: rarity 3 gives SkillRaritySprites[2]. A value of 0 or below leaves
        // both rarity sprites unchanged.
        int index = int.Parse(_skill.masterSkill.RarityTypeInt.ToString());
        if((index - 1 >= 0))
        {
            SkillRarity.sprite = SkillRaritySprites[index - 1];
            SkillRarityCoop.sprite = SkillRaritySprites[index - 1];
        }
        
        if(_skill.numPoint == 3)
        {
            TextGroup.transform.localEulerAngles = new Vector3(0,0,7);
            TextGroupCoop.transform.localEulerAngles = new Vector3(0,0,7);
        }else if(_skill.numPoint == 6)
        {
            TextGroup.transform.localEulerAngles = new Vector3(0,0, -15);
            TextGroupCoop.transform.localEulerAngles = new Vector3(0,0,-15);
        }else if(_skill.numPoint == 4)
        {
            TextGroup.transform.localEulerAngles = new Vector3(0,0, 0);
            TextGroupCoop.transform.localEulerAngles = new Vector3(0,0, 0);
        }
    }

    /// <summary>
    /// Calls DestroyObjIns on every attached prefab of every entry in badStates.
    /// </summary>
    public void ResetBadState()
    {
        for(int i = 0; i < badStates.Count; i++)
        {
            var bad = badStates[i];
            for(int j =0; j < bad.prefabs.Count; j++)
            {
                var attach = bad.prefabs[j];
                attach.DestroyObjIns();
            }
        }
    }

    /// <summary>
    /// Editor helper that runs SetUp again with the skill already assigned.
    /// </summary>
    [ContextMenu("Apply")]
    public void ApplySkill()
    {
        SetUp(skill);
    }

    /// <summary>
    /// Editor helper that appends 25 SkillNum entries, 0 to 24, with sizeText = index + 1. It reads
    /// render.meshs[0..24] and does not clear the list, so running it again adds 25 more entries.
    /// </summary>
    [ContextMenu("UPP")]
    public void Upgrade()
    {
        for(int i=0;i<= 24;i++)
        {
            SkillNum s = new SkillNum();
            s.num = i;
            s.name = i.ToString();
            s.mesh = render.meshs[i];
            s.sizeText = i + 1;
            skillNums.Add(s);
        }

      
    }
}
}
