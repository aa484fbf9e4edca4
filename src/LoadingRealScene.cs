/*
 * Shows the loading UI, marks a scene switch in progress, then initializes Loom and asks the scene
 * manager to load the next scene, one frame apart.
 */
using UnityEngine;
using System.Collections;

public class LoadingRealScene : BaseRealScene
{
    protected override void Awake()
	{
		Scaler = GetComponent<UnityEngine.UI.CanvasScaler>();
		StartCoroutine(LoadNewScene());
		if (SceneManager.Instance != null)
		{
			SceneManager.Instance.IsInSwitchSceneProcess = true;
		}
		
		UILoading.Show(true);
	}

    private IEnumerator LoadNewScene()
    {
        yield return null;
        Loom.Initialize();
		yield return null;
        SceneManager.Instance.LoadNewScene();
    }

    public override void PassParams(params object[] args) {
    }
}
