/*
 * Plays the new-skill reveal. ActionAnimation first clears any previous run, then creates a fresh
 * copy of AnimText under AnimPos at 100x scale. It fills the observable skill list for binding and
 * plays the get-skill sound through the normal SFX mixer group. ResetData destroys the spawned
 * copy and empties the list; the awake result dialog calls it on hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;
using Foundation.Databinding.Model;

public class LearnSkillAwakeResult : ModuleContext
{
    public ObservableCollection<AppData.MasterSkill> ListMasterSkill = new ObservableCollection<AppData.MasterSkill>();

    public Transform AnimPos;
    public GameObject AnimText;
    public GameObject curAnimTextNewSkill;
    public AudioSource getSkill;

    public void ResetData()
    {
        ListMasterSkill.Clear();
        if(curAnimTextNewSkill != null)
        {
            GameUtil.DestroyObj(curAnimTextNewSkill, false);
            curAnimTextNewSkill = null;
        }
    }

    public void ActionAnimation(List<AppData.MasterSkill> list)
    {
        ResetData();
        GameObject obj = GameObject.Instantiate(AnimText);
        obj.transform.SetParent(AnimPos);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = new Vector3(100f, 100f, 100f);
        curAnimTextNewSkill = obj;
        curAnimTextNewSkill.SetActive(true);
        for (int i = 0; i < list.Count; i++)
        {
            ListMasterSkill.Add(list[i]);
        }

        getSkill.outputAudioMixerGroup = SoundManager._Instance.sfxNormal;
        getSkill.Play();
    }
}
