/*
 * Drives the dialog that shows what a monster evolves and fuses into and which recipes use it.
 * PassParams must run first: it reads the monster id from args[0], switches to bonus-info mode
 * when a second argument is present, and fills the bound properties through MonsterService.
 * BeforeShow then either fills listMonster frame by frame in DelaysInit (normal mode) or marks the
 * dialog ready at once (bonus mode), and IsReadyShow reports false until that is done. Click
 * handlers open detail dialogs and share blockClick with DelayBlockClick and OnCloseDialogMonster,
 * while OnLeftBtnClick flips between the two tabs.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;

public class DialogFusionReceiptViewModel : DialogContext
{
	public GameObject BlinkBorder;
	public UnityEngine.UI.ScrollRect StatusTab;
	public UnityEngine.UI.ScrollRect FusionTab;
	
	
	[SerializeField]
	private bool _isEmptyText;

	[SerializeField]
	private bool _isShowStatus;

	[SerializeField]
	private bool _isShowAfterEvo;

	[SerializeField]
	private bool _isShowAfterFusion;

	[SerializeField]
	private bool _isShowRecommend;

	[SerializeField]
	private AppData.UserMonster _monsterEvo;

	[SerializeField]
	private AppData.UserMonster _monsterFusion;


	[SerializeField]
	private bool _isBlockFusion;
	
	
	[SerializeField]
	private AppData.UserMonster _monsterEvoMaxParam;
	[SerializeField]
	private AppData.UserMonster _monsterFusionMaxParam;
	
	
	[SerializeField]
	private AppData.UserMonster _curMonster = new AppData.UserMonster();
	[SerializeField]
	private string _recommendText = string.Empty;
	[SerializeField]
	private string _titleMonster = string.Empty;

	private AreaService areaService = SF.Get<AreaService>();
	private MonsterService monsterService = SF.Get<MonsterService>();
	private bool blockClick;
	/// <summary>
	/// True when PassParams got more than one argument; it selects the max-param variants in
	/// PassParams and skips DelaysInit in BeforeShow.
	/// </summary>
	private bool isPassBonusInfo = false;
	
	public DialogFusionReceiptViewModel()
	{
	}

	public ObservableCollection<AppData.UserMonster> listMonster = new ObservableCollection<AppData.UserMonster>();
	private string monsterId = string.Empty;

	public AppData.UserMonster CurMonster
	{
		get { return _curMonster; }
		set
		{
			_curMonster = value;
			NotifyProperty("CurMonster", value);
		}
	}

	public bool IsEmptyText
	{
		get { return _isEmptyText; }
		set
		{
			_isEmptyText = value;
			NotifyProperty("IsEmptyText", value);
		}
	}
	
	public bool IsShowStatus
	{
		get { return _isShowStatus; }
		set
		{
			_isShowStatus = value;
			NotifyProperty("IsShowStatus", value);
		}
	}

	public bool IsShowAfterEvo
	{
		get { return _isShowAfterEvo; }
		set
		{
			_isShowAfterEvo = value;
			NotifyProperty("IsShowAfterEvo", value);
		}
	}

	public bool IsShowAfterFusion
	{
		get { return _isShowAfterFusion; }
		set
		{
			_isShowAfterFusion = value;
			NotifyProperty("IsShowAfterFusion", value);
		}
	}
	
	public bool IsShowRecommend
	{
		get { return _isShowRecommend; }
		set
		{
			_isShowRecommend = value;
			NotifyProperty("IsShowRecommend", value);
		}
	}

	public string RecommendText
	{
		get { return _recommendText; }
		set
		{
			_recommendText = value;
			NotifyProperty("RecommendText", value);
		}
	}

	public AppData.UserMonster MonsterEvo
	{
		get { return _monsterEvo; }
		set
		{
			_monsterEvo = value;
			NotifyProperty("MonsterEvo", value);
		}
	}

	public AppData.UserMonster MonsterFusion
	{
		get { return _monsterFusion; }
		set
		{
			_monsterFusion = value;
			NotifyProperty("MonsterFusion", value);
		}
	}
	
	public string TitleMonster
	{
		get { return _titleMonster; }
		set
		{
			_titleMonster = value;
			NotifyProperty("TitleMonster", value);
		}
	}
	
	public bool IsBlockFusion
	{
		get => _isBlockFusion;
		set
		{
			_isBlockFusion = value;
			NotifyProperty("IsBlockFusion", value);
		}
	}

	public AppData.UserMonster MonsterEvoMaxParam
	{
		get { return _monsterEvoMaxParam; }
		set
		{
			_monsterEvoMaxParam = value;
			NotifyProperty("MonsterEvoMaxParam", value);
		}
	}

	public AppData.UserMonster MonsterFusionMaxParam
	{
		get { return _monsterFusionMaxParam; }
		set
		{
			_monsterFusionMaxParam = value;
			NotifyProperty("MonsterFusionMaxParam", value);
		}
	}
	
	public override bool IsReadyShow
	{
		get { return isReadyShow; }
	}

	/// <summary>
	/// Reset to false in PassParams and set true by BeforeShow in bonus mode or at the end of
	/// DelaysInit.
	/// </summary>
	private bool isReadyShow;

	/// <summary>
	/// Requires at least one argument; for example ("1001") opens normal mode and ("1001",
	/// anything) opens bonus mode, where the second value itself is not read.
	/// </summary>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		isReadyShow = false;

		monsterId = args[0].ToString();
		isPassBonusInfo = args.Length > 1 ? true : false;

		TitleMonster = GameDefine.GOT_EVO_MONSTER;

		// A verticalNormalizedPosition of 1 scrolls each tab back to its top, so a reopened dialog
		// does not keep the previous scroll.
		if (StatusTab != null)
			StatusTab.verticalNormalizedPosition = 1f;
		if (FusionTab != null)
			FusionTab.verticalNormalizedPosition = 1f;

		// Clearing here drops the previous monster's recipes before DelaysInit refills the list.
		listMonster.Clear();
		// The max-params flag is the inverse of the mode, and the same inverse is used for the
		// evolution and fusion results below.
		CurMonster = monsterService.NewMonsterToShowMaxParams(monsterId, !isPassBonusInfo);
		IsEmptyText = false;
		IsShowStatus = true;
		SetBlinkBorder();
		
		
		if (CurMonster.MonsterEvoReceive != null)
		{
			IsShowAfterEvo = true;
			MonsterEvo = monsterService.NewMonsterToShowMaxParams(CurMonster.MonsterEvoReceive.Id, !isPassBonusInfo);
			if (isPassBonusInfo)
			{
				// In bonus mode the evolution result is built twice, once with false for
				// MonsterEvo and once with true for MonsterEvoMaxParam.
				MonsterEvoMaxParam = monsterService.NewMonsterToShowMaxParams(CurMonster.MonsterEvoReceive.Id, true);
			}
		}
		else
		{
			IsShowAfterEvo = false;
			// Without an evolution result the title falls back to the fusion wording.
			TitleMonster = GameDefine.GOT_FUSION_MONSTER;
		}

		if (CurMonster.MonsterFusionReceive != null)
		{
			IsShowAfterFusion = true;
			MonsterFusion = monsterService.NewMonsterToShowMaxParams(CurMonster.MonsterFusionReceive.Id, !isPassBonusInfo);
			if (isPassBonusInfo)
			{
				MonsterFusionMaxParam = monsterService.NewMonsterToShowMaxParams(CurMonster.MonsterFusionReceive.Id, true);
			}
		}
		else
		{
			IsShowAfterFusion = false;
		}

		RecommendText = CurMonster.MasterMonster.Recommend;
		if (RecommendText.Length == 0)
		{
			IsShowRecommend = false;
		}
		else
		{
			IsShowRecommend = true;
		}

		blockClick = false;
		
		// Runs last so IsBlockFusion reflects the current area state each time the dialog is
		// filled.
		CheckBlockFusion();
	}

	/// <summary>
	/// Slides the highlight to x = -140 under the status tab or x = 135 under the other tab,
	/// keeping its current y; it does nothing unless both StatusTab and BlinkBorder are assigned.
	/// </summary>
	public void SetBlinkBorder()
	{
		if (StatusTab != null && BlinkBorder != null)
		{
			if (IsShowStatus)
			{
				BlinkBorder.transform.localPosition = new Vector2(-140f, BlinkBorder.transform.localPosition.y);
			}
			else
			{
				BlinkBorder.transform.localPosition = new Vector2(135f, BlinkBorder.transform.localPosition.y);
			}
		}
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
		if (!isPassBonusInfo)
		{
			StartCoroutine(DelaysInit());
		}
		else
		{
			isReadyShow = true;
		}
	}

	/// <summary>
	/// Looks up each recipe of monsterId, builds its display monster, waits one frame, then adds
	/// it, so three recipes reach the list over three frames; readiness and the empty-text flag are
	/// set only after the loop, and no recipes means IsEmptyText becomes true.
	/// </summary>
	private IEnumerator DelaysInit()
	{
		foreach (AppData.MasterMonster each in areaService.GetFusionReceive(monsterId))
		{
			AppData.UserMonster newMonster = monsterService.GetFusionMonster(each.Id);

			yield return null;
			listMonster.Add(newMonster);
		}

		isReadyShow = true;
		if (listMonster.Count == 0)
		{
			IsEmptyText = true;
		}
		else
		{
			IsEmptyText = false;
		}
	}

	public void OnConfirmBtnClick()
	{
		this.DialogCallBack(0);
	}

	public void OnClickHelpBtn()
	{
		// Produces "<server>/web/page?id=<help id>&<web params>" and opens it in the web-view
		// dialog.
		var url = string.Format("{0}/web/page?id={1}&{2}", 
			SettingHelper.SERVER_URL, 
			GameDefine.HELP_FUSION_RECEIPT,
			SettingHelper.WebParam());
		SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpFusionReceipt, url);
	}

	/// <summary>
	/// The click handlers ignore taps while blockClick is true; the flag is cleared half a second
	/// later by DelayBlockClick or when a detail dialog closes through OnCloseDialogMonster.
	/// </summary>
	public void OnClickOnMonsterMaterial(BindingContext data)
	{
		if (data != null && !blockClick)
		{
			StartCoroutine(DelayBlockClick());

			// The bound item must be a DataMonsterMaterial here; its master monster id is resolved
			// to the master record passed to the material detail dialog.
			AppData.DataMonsterMaterial dataInstance = data.DataInstance as AppData.DataMonsterMaterial;
			AppData.MasterMonster monster = monsterService.FindMasterMonsterById(dataInstance.MasterMonsterId);
			
			SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MATERIAL_DETAIL,
				DialogContext.CreateCallBacks(new Callback(OnCloseDialogMonster)), true, monster);
		}
	}

	public void OnMonsterFusionClick(BindingContext data)
	{
		if (data != null && !blockClick)
		{
			AppData.UserMonster dataInstance = data.DataInstance as AppData.UserMonster;

			if (dataInstance != null)
			{
				StartCoroutine(DelayBlockClick());
				SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MONSTER_MAX_PARAM,
					DialogContext.CreateCallBacks(new Callback(OnCloseDialogMonster)), dataInstance.MasterMonster.Id);
			}
		}
	}

	public void OnMonsterFusionResultClick(BindingContext data)
	{
		if (data != null && !blockClick)
		{
			AppData.UserMonster dataInstance = data.DataInstance as AppData.UserMonster;

			// Only items with a fusion or transform target open the max-param dialog, and they
			// show that target rather than the item itself.
			if (dataInstance != null && dataInstance.MonsterFusionOrTransform != null)
			{
				StartCoroutine(DelayBlockClick());
				SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MONSTER_MAX_PARAM,
					DialogContext.CreateCallBacks(new Callback(OnCloseDialogMonster)), dataInstance.MonsterFusionOrTransform.Id);
			}
		}
	}

	/// <summary>
	/// This handler reads data.DataInstance before any check, so data must not be null here.
	/// </summary>
	public void OnStatusMonsterClick(BindingContext data)
	{
		AppData.UserMonster dataInstance = data.DataInstance as AppData.UserMonster;
		if (dataInstance != null && !blockClick)
		{
			StartCoroutine(DelayBlockClick());
			SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_SHOW_IMAGE_MONSTER,
				DialogContext.CreateCallBacks(new Callback(OnCloseDialogMonster)), dataInstance.MasterMonster.Id);
		}
	}
	
	public void OnCloseDialogMonster(params object[] args)
	{
		blockClick = false;
	}
	
	private IEnumerator DelayBlockClick()
	{
		yield return new WaitForSeconds(0.5f);
		blockClick = false;
	}
	
	/// <summary>
	/// true selects the status tab and false the other; a request for the tab already shown changes
	/// nothing.
	/// </summary>
	public void OnLeftBtnClick(bool isLeft)
	{
		if (isLeft && !IsShowStatus)
		{
			IsShowStatus = true;
			SetBlinkBorder();
		}
		else if (!isLeft && IsShowStatus)
		{
			
			IsShowStatus = false;
			SetBlinkBorder();
		}
	}
	
	/// <summary>
	/// Clears the flag first, then blocks fusion only when push mission V2 is on and the area
	/// service reports a special area starting.
	/// </summary>
	public void CheckBlockFusion()
	{
		IsBlockFusion = false;
		if (VersionControl.IsApplyPushMissionV2)
		{
			if (SF.Get<AreaService>().CheckStartInitSpecialArea())
			{
				IsBlockFusion = true;
			}
		}
	}
}
