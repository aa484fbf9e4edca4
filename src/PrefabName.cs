/*
 * Once a second, writes into text the prefab name that SceneManager gives for the current state's
 * context. The text is left unchanged while there is no current state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class PrefabName : MonoBehaviour
{
    public Text text;

	void Start ()
	{
        StartCoroutine(FPS());
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

    IEnumerator FPS()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            // `SceneManager.Instance` must already exist when this runs; only `CurrentState` is
            // checked for null.
            if(SceneManager.Instance.CurrentState != null)
            {
                text.text = SceneManager.Instance.GetPrefabName(SceneManager.Instance.CurrentState.ContextEnum);
            }
        }
    }
}
