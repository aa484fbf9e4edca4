/*
 * Drives a row of push-mission slots and the reward markers laid over them. InitData fills the
 * slots in order from MissionService's push mission list, and SetArrow moves the arrow to the slot
 * holding a given mission and marks that slot. The animation runs SetFakeData, then TweenFakeData,
 * then OnCompleteTween and DelayChangeAnim: the current marker is placed on the mission's slot and
 * faded out, then the flash and the next marker move to the following slot. posMission carries the
 * slot index from SetFakeData to the tween callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using UnityEngine;

public class ModuleProcessPushMission : ModuleContext
{
    public List<PushMissionCacheController> ListPushMissionCaches = new List<PushMissionCacheController>();
    public GameObject Arrow;

    private MissionService missionService = SF.Get<MissionService>();
    
    public PushMissionCacheController CurrentReward;
    public PushMissionCacheController NextReward;

    [SerializeField]
    private string _contentMsg;

    public string ContentMsg {
        get { return _contentMsg; }
        set {
            _contentMsg = value;
            NotifyProperty("ContentMsg", value);
        }
    }
    
    public GameObject AnimFlash;

    
    /// <summary>
    /// Slots beyond the length of the list keep their previous data, and list entries beyond the
    /// number of slots are ignored.
    /// </summary>
    public void InitData() {        
        List<UI.PushMissionCache> list = missionService.GetListPushMission();
        for (int i = 0; i < ListPushMissionCaches.Count; i++)
        {
            if (i < list.Count)
            {
                ListPushMissionCaches[i].UpdateData(list[i]);
            }
        }
    }

    /// <summary>
    /// Falls back to slot 0 when no slot holds the mission. The arrow takes only the slot's x
    /// position and keeps its own height, and the red mark and message are applied only when the
    /// arrow exists.
    /// </summary>
    public void SetArrow(MasterMission masterMission)
    {
        int _pos = 0;
        for (int i = 0; i < ListPushMissionCaches.Count; i++)
        {
            if (ListPushMissionCaches[i].CurData != null && masterMission.Id == (ListPushMissionCaches[i].CurData.PushMission.Id))
            {
                _pos = i;
                break;
            }
        }
        if (Arrow != null) {
            Arrow.transform.position = new Vector3(ListPushMissionCaches[_pos].transform.position.x, Arrow.transform.position.y);
            ListPushMissionCaches[_pos].SetRedPushMission();
            ContentMsg = masterMission.ConditionText;
        }
    }
    

    /// <summary>
    /// Moves the flash to the first slot whose data is in progress; if no slot is in progress, the
    /// flash stays where it is.
    /// </summary>
    public void ShowAnimFlash()
    {
        if (AnimFlash != null)
        {
            for (int i = 0; i < ListPushMissionCaches.Count; i++)
            {
                if (ListPushMissionCaches[i].CurData.IsInprogress)
                {
                    AnimFlash.transform.position = ListPushMissionCaches[i].transform.position;
                    break;    
                }   
            }
        }
    }

    /// <summary>
    /// Hides the flash and finds the slot holding the given mission; if none matches, posMission
    /// keeps its previous value. It then restores both markers to full opacity and parents them
    /// onto that slot and the next, passing one-based slot numbers. On the last slot, the next
    /// marker is hidden instead.
    /// </summary>
    public void SetFakeData(MasterMission fakeMission)
    {
        if (AnimFlash != null)
        {
            AnimFlash.SetActive(false);
            for (int i = 0; i < ListPushMissionCaches.Count; i++)
            {
                if (ListPushMissionCaches[i].CurData.PushMission.Id == fakeMission.Id)
                {
                    posMission = i;
                    break;
                }
            }

            if (CurrentReward != null && NextReward != null) {
                CurrentReward.gameObject.GetComponent<CanvasGroup>().alpha = 1;
                NextReward.gameObject.GetComponent<CanvasGroup>().alpha = 1;

                
                CurrentReward.SetDataInProcess(ListPushMissionCaches[posMission],posMission+1);
                CurrentReward.transform.SetParent(ListPushMissionCaches[posMission].transform);
                CurrentReward.transform.localPosition = Vector3.zero; 
                if (posMission+1 < ListPushMissionCaches.Count)
                {
                    NextReward.SetDataNextProcess(ListPushMissionCaches[posMission+1],posMission+2);
                    NextReward.transform.SetParent(ListPushMissionCaches[posMission+1].transform);
                    NextReward.transform.localPosition = Vector3.zero;
                }
                else
                {
                    NextReward.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Slot index shared between SetFakeData and OnCompleteTween; it stays 0 until SetFakeData
    /// finds a match.
    /// </summary>
    int posMission = 0;

    public void TweenFakeData()
    {
        if (CurrentReward != null)
        {
            // Fades the current marker's CanvasGroup from 1 to 0 over half a second, then
            // continues in OnCompleteTween.
            LeanTween.value(CurrentReward.gameObject, 1, 0, .5f).setOnUpdate(OnSetUpdate).setOnComplete(OnCompleteTween);
        }
    }

    public void OnSetUpdate(float value)
    {
        CurrentReward.GetComponent<CanvasGroup>().alpha = value;
    }

    public void OnSetUpdateNext(float value)
    {
        NextReward.GetComponent<CanvasGroup>().alpha = value;
    }

    /// <summary>
    /// Runs only when a following slot exists. It sets the next marker's image colours to opaque
    /// white and toggles the image off and on, then places the flash on the next slot.
    /// </summary>
    public void OnCompleteTween()
    {
        if (AnimFlash != null && posMission + 1 < ListPushMissionCaches.Count)
        {
            AnimFlash.SetActive(true);
            NextReward.gameObject.SetActive(true);
            NextReward.CurrentImage.m_StartColor = new Color32(255, 255, 255, 255);
            NextReward.CurrentImage.m_EndColor = new Color32(255, 255, 255, 255);
            NextReward.CurrentImage.enabled = false;
            NextReward.CurrentImage.enabled = true;

            AnimFlash.transform.position = ListPushMissionCaches[posMission + 1].transform.position;
            StartCoroutine(DelayChangeAnim());
        }
    }

    /// <summary>
    /// Waits 0.5 s, then starts a 0.5 s fade of the next marker, and hides the flash 1.5 s after
    /// that fade starts.
    /// </summary>
    IEnumerator DelayChangeAnim()
    {
        yield return new WaitForSeconds(0.5f);
        LeanTween.value(NextReward.gameObject, 1, 0, .5f).setOnUpdate(OnSetUpdateNext);
        
        yield return new WaitForSeconds(1.5f);
            AnimFlash.SetActive(false);
    }
}
