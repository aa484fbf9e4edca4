using UnityEngine;
using System.Collections;

/// <summary>
/// The awake animation (SCENE_ANIMATION_AWAKE, opened by AwakeActionViewModel with the awakened monster). Like the
/// other monster animations it plays, then opens the monster's detail screen, which shows the pending awake results.
/// </summary>
[BasicView]
public class AwakeAniViewModel : SceneContext
{
	AppData.UserMonster _userMonster;

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		if (args != null && args.Length > 0)
			_userMonster = (AppData.UserMonster)args[0];
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get { return FooterButtonType.MONSTER; }
	}

	public override void AfterShow()
	{
		base.AfterShow();
		StartCoroutine(SwitchScene());
	}

	IEnumerator SwitchScene()
	{
		yield return new WaitForSeconds(1.5f);
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_DETAIL, _userMonster);
	}
}
