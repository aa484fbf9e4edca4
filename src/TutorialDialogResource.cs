/*
 * Describes one tutorial dialog as a title, a rich-text description, an image name, a step name
 * and a finger position. It also builds the fixed table that maps each covered TutorialStepType to
 * its dialog. Each InitDialogResource call creates a new dictionary and new dialog objects, so
 * changing a returned entry does not alter the tables from later calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialDialogResource
{
	/// <summary>
	/// Set to the image name unless the four-string constructor is used, so steps that share an
	/// image also share a step name.
	/// </summary>
	public string StepName;
	public string Title;
	public string Description;
	public string ImageResource;
	/// <summary>
	/// Sentinel assigned by the constructors that take no position, so code that reads
	/// FingerPosition can compare against it to tell that no position was given.
	/// </summary>
	public static readonly Vector2 FINGER_POST_DEFAULT = new Vector2(-1000f, -1000f);
	public Vector2 FingerPosition;

	public TutorialDialogResource(string title, string description, string imageResource, Vector2 fingerPos)
	{
		this.Title = title;
		this.Description = description;
		this.ImageResource = imageResource;
		this.FingerPosition = fingerPos;
		this.StepName = imageResource;
	}

	public TutorialDialogResource(string title, string description, string imageResource)
	{
		this.Title = title;
		this.Description = description;
		this.ImageResource = imageResource;
		this.FingerPosition = TutorialDialogResource.FINGER_POST_DEFAULT;
		this.StepName = imageResource;
	}

	/// <summary>
	/// The only constructor that sets StepName apart from the image. COOP_GAUGE_HELP passes equal
	/// values, so its result matches the three-argument form.
	/// </summary>
	public TutorialDialogResource(string title, string description, string imageResource, string stepName)
	{
		this.Title = title;
		this.Description = description;
		this.ImageResource = imageResource;
		this.FingerPosition = TutorialDialogResource.FINGER_POST_DEFAULT;
		this.StepName = stepName;
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException on a repeated key, so each step type can be added
	/// only once. Step types not added here have no entry, and indexing the result with one of them
	/// throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<TutorialStepType, TutorialDialogResource> InitDialogResource()
	{
		Dictionary<TutorialStepType, TutorialDialogResource> dialogs = new Dictionary<TutorialStepType, TutorialDialogResource>();
		TutorialDialogResource dialog = new TutorialDialogResource("攻撃のしかた", "<color=red>【ストップ!】を押して</color>攻撃しよう!", "Y012");
		dialogs.Add(TutorialStepType.MONSTER_ATTACK, dialog);
		dialog = new TutorialDialogResource("敵の攻撃", "敵が攻撃してきた!\nミスになるように祈ろう...", "Y013");
		dialogs.Add(TutorialStepType.ENEMY_ATTACK, dialog);
		dialog = new TutorialDialogResource("OK状態になると...", "レボリューションスパーク発動のチャンス!\nターンが経過するとOK状態になるよ!", "Y014");
		dialogs.Add(TutorialStepType.MONSTER_TURN_OK, dialog);
		dialog = new TutorialDialogResource("レボリューションスパークをしてみよう", "<color=white>レバーを</color><color=red>左から右に動かして、\n【GO!】を押そう!</color>", "Y015");
		dialogs.Add(TutorialStepType.MONSTER_SPECIAL_SKILL_ACTIVE, dialog);
		dialog = new TutorialDialogResource("レボリューションスパーク発動!", "<color=red>【PUSH!!】を連打</color>してパワーをためよう!\nゲージを<color=red>100%以上ためる</color>と発動だ!", "Y016");
		dialogs.Add(TutorialStepType.MONSTER_SPECIAL_SKILL_TAP, dialog);
		dialog = new TutorialDialogResource("ドライブモード突入", "ドライブモード突入の表示がでたら\n【ストップ!】で連続攻撃をしよう!", "Y023");
		dialogs.Add(TutorialStepType.FEVER_HELP, dialog);
		// FEVER_RETRY reuses image Y023, so its StepName equals that of FEVER_HELP.
		dialog = new TutorialDialogResource("ドライブモードで全ての敵を撃破しよう", "ドライブモード突入の表示がでたら\n【ストップ!】で連続攻撃をしよう!", "Y023");
		dialogs.Add(TutorialStepType.FEVER_RETRY, dialog);
		dialog = new TutorialDialogResource("ステージクリアまでもう少し！", string.Empty, "16047");
		dialogs.Add(TutorialStepType.BOSS_WARNING, dialog);
		dialog = new TutorialDialogResource("連携召喚ゲージがたまった!", "止まったスキルのところが<color=red>虹色に光る!</color>\nゲージを<color=red>全てためると連携召喚</color>ができるぞ!", "Y032", "Y032");
		dialogs.Add(TutorialStepType.COOP_GAUGE_HELP, dialog);
		dialog = new TutorialDialogResource("連携召喚をしよう!", "今回は特別に連携召喚ゲージが\nたまっている状態になりました!\n連携召喚ゲージの残りはあと1つ!", "16048");
		dialogs.Add(TutorialStepType.COOP_RETRY_1, dialog);
		dialog = new TutorialDialogResource("連携召喚をしよう!", "<color=red>連携召喚を狙って</color>【ストップ!】を押そう!", "16049");
		dialogs.Add(TutorialStepType.COOP_RETRY_2, dialog);
		dialog = new TutorialDialogResource("初クリアボーナス", "<color=red>ダイヤ５個獲得!</color>\nダイヤを使ってガチャをしてみよう!", "16050");
		dialogs.Add(TutorialStepType.GET_DIAMOND, dialog);
		dialog = new TutorialDialogResource("★5モンスター獲得!", "おめでとうございます!\n<color=red>★5は最高のレア度</color>\nです!", "Y046A");
		dialogs.Add(TutorialStepType.GET_MONSTER_FIVE_STAR, dialog);
		dialog = new TutorialDialogResource("もう１回ガチャをまわそう！", "早速\n<color=red>★5は最高のレア度</color>\nです!", "Y047");
		dialogs.Add(TutorialStepType.START_DOWNLOAD, dialog);
		return dialogs;
	}
}
