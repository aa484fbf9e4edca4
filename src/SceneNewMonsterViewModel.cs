/*
 * Shows a scene with the header and footer hidden, then moves to the quest reward state two
 * seconds after parameters are passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// scene追加り終判生
/// </summary>
public class SceneNewMonsterViewModel : SceneContext
{
	public SceneNewMonsterViewModel()
	{		
	}

	/// <summary>
	/// 非表着モジュール一覧
	/// </summary>
	/// <returns>非表着モジュール一覧</returns>
	public override List<ContextEnum> HideModules()
	{
		return new List<ContextEnum>()
		{
			ContextEnum.MODULE_HEADER,
			ContextEnum.MODULE_FOOTER,
		};
	}
	
	/// <summary>
	/// 状態パラメータの設定
	/// </summary>
	/// <param name="args">パラメータ</param>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// Each call starts a separate coroutine, so calling this more than once schedules more
		// than one state switch.
		StartCoroutine( BackToQuest() );
	}
	protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.MONSTER; } }
	IEnumerator BackToQuest()
	{
		// WaitForSeconds counts scaled time, so a Time.timeScale of zero holds back the switch
		// until the time scale is raised.
		yield return new WaitForSeconds(2f);
		SceneManager.Instance.SwitchState( ContextEnum.SCENE_QUEST_REWARD );
	}
}
