/*
 * Asks for confirmation, then on OK switches the real scene back to the title.
 */
using UnityEngine;

public class ResetGame : MonoBehaviour
{
	public void OnClickOK()
	{
		SceneManager.Instance.ShowConfirmDialog(
			"タイトルに戻ります",
			"よろしいですか？",
			OnClickResetGame);
	}

	public void OnClickResetGame(params object[] args)
	{
		SceneManager.Instance.SwitchRealScene(RealSceneDefine.TITLE);
	}
}
