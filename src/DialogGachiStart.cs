/*
 * Intro dialog for an arena run. Awake copies three image ids from the arena config into bound
 * properties, hides the AniStartArena animation root and starts DelayShow. DelayShow turns the
 * root back on after 0.1 seconds and gives the three text meshes fixed sorting orders. PassParams
 * sets ArenaName and starts DelaysClick. OnCloseDialog ignores taps until that delay has passed,
 * and AfterHide destroys the dialog object.
 */
using UnityEngine;
using System.Collections;
using System;

public class DialogGachiStart : DialogContext
{
	private bool _enableButton;
    private ArenaService arenaService = SF.Get<ArenaService> ();
    private ArenaOfflineService arenaOfflineService = SF.Get<ArenaOfflineService>();
    private string _arenaName = String.Empty;
	private string _startImage1 = String.Empty;
	private string _startImage2 = String.Empty;
	private string _startImage3 = String.Empty;
	private MeshRenderer text1;
	private MeshRenderer text2;
	private MeshRenderer text3;
	private GameObject animatorObj;
	public float DelayTime = 2;
	/// <summary>
	/// False from PassParams until DelaysClick has waited DelayTime seconds; with the default of 2,
	/// taps in the first two seconds do nothing.
	/// </summary>
	private bool canClick;
	public string ArenaName {
		get{ return _arenaName;}
		set {
            _arenaName = value;
			NotifyProperty ("ArenaName", value);
		}
	}
	public string StartImage1 {
		get{ return _startImage1;}
		set {
			_startImage1 = value;
			NotifyProperty ("StartImage1", value);
		}
	}
	public string StartImage2 {
		get{ return _startImage2;}
		set {
			_startImage2 = value;
			NotifyProperty ("StartImage2", value);
		}
	}
	public string StartImage3 {
		get{ return _startImage3;}
		set {
			_startImage3 = value;
			NotifyProperty ("StartImage3", value);
		}
	}

	public bool EnableButton {
		get{ return _enableButton;}
		set {
			_enableButton = value;
			NotifyProperty ("EnableButton", value);
		}
	}
	protected override void Awake ()
	{		
		base.Awake ();
		var arenaConfig = SF.Get<MasterAppSettingService> ().GetConfig<AppData.ArenaConfig> ();
		
		// With no arena config the three image properties stay empty strings.
		if (arenaConfig != null) {
			StartImage1 = arenaConfig.StartImage1Id;
			StartImage2 = arenaConfig.StartImage2Id;
			StartImage3 = arenaConfig.ImageAnimStartEnd2Id;
		} 

		text1 = transform.Find ("AniStartArena/TextContent/Text1").GetComponent<MeshRenderer>();
		text2 = transform.Find ("AniStartArena/TextContent/Text2").GetComponent<MeshRenderer>();
		text3 = transform.Find ("AniStartArena/TextContent/Text3").GetComponent<MeshRenderer>();
		animatorObj = transform.Find ("AniStartArena").gameObject;
		animatorObj.SetActive(false);
		StartCoroutine(DelayShow());
	}

	IEnumerator DelayShow(){
		yield return new WaitForSeconds(0.1f);
		animatorObj.SetActive (true);
		// Increasing orders 58, 59 and 60 make Text3 draw above Text2 and Text2 above Text1.
		text1.sortingOrder = 58;
		text2.sortingOrder = 59;
		text3.sortingOrder = 60;

	}

	void Update ()
	{
	}
	
	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
        TrainingArenaService _trainingArenaService = SF.Get<TrainingArenaService>();
        // The title comes from the online season when one exists, otherwise from the offline
        // season. Before training is completed, or with neither season, ArenaName keeps its
        // current value.
        if (_trainingArenaService.GetTrainingStage() == TrainingArenaStageEnum.COMPLETED) {
            var currentSeason = arenaService.GetCurrentSeason(false);
            if (currentSeason != null) {
                ArenaName = currentSeason.Title;
            } else {
                var currentSeasonOffine = arenaOfflineService.GetCurrentSeason();
                if (currentSeasonOffine != null) {
                    ArenaName = currentSeasonOffine.Title;
                }
            }
        }

		this.canClick = false;
		StartCoroutine(DelaysClick());
	}


	IEnumerator DelaysClick(){
		yield return new WaitForSeconds(DelayTime);
		canClick = true;
	}

	public void OnCloseDialog() {
		if (!canClick)
			return;

		this.DialogCallBack(0);
	}
  
    public override void AfterHide() {
        base.AfterHide();
		// The object is destroyed after hiding, so each showing needs a fresh instance.
		Destroy (gameObject);
    }

}
