/*
 * Plays an intro prefab named by IntroGameConfig.IntroResource1 and, six seconds after it appears,
 * shows a button that leads into the battle scene. With no config, an empty resource name, or a
 * prefab that loads as null, it switches straight to the battle scene instead. onGoToBattle calls
 * DependenciesV3.DestroyAsset before making the same scene switch.
 */
using UnityEngine;
using AppData;

public class TipsIntroThisGameViewModel : MonoBehaviour
{
    public GameObject btnClick;

    public void startIntro()
    {
        var data = SF.Get<MasterAppSettingService>().GetConfig<IntroGameConfig>();

        var Introsource = string.Empty;

        if(data != null)
        {
            Introsource = data.IntroResource1;
        }

        if (!string.IsNullOrEmpty(Introsource))
        {
			AssetBundleManager.Instance.LoadPrefab(Introsource, (GameObject obj) => {
				// Load effect
				if (obj != null) {
					var effectResource = GameObject.Instantiate(obj) as GameObject;
					// The instance is parented under this view and reset to unit scale so it
					// displays inside this object's hierarchy.
					effectResource.transform.SetParent(gameObject.transform);
					effectResource.transform.localScale = new Vector3(1f, 1f, 1f);

					// The button stays hidden until the delay passes, and it only appears when the
					// prefab actually loaded.
					Run.After(6f, () => {
						btnClick.SetActive(true);
					});
				} else {
					// Start game
					SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_BATTLE);
				}
			}, null);
        }
        else
        {
			// Start game
			SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_BATTLE);
        }
    }

    public void onGoToBattle()
    {
        DependenciesV3.Instance.DestroyAsset(null);
        SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_BATTLE);
    }

    public void OnDestroy()
    {
    }
}
