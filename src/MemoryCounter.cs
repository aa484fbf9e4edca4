/*
 * Every `frequency` seconds, while the static `active` flag is on, shows the count of pending
 * async downloads and the memory reported by NativeHelper in MB. The download count only appears
 * on the my-page scene after the tutorial. `Active` toggles the flag, which is shared by all
 * instances. `Update` destroys the GameObject on its first frame, which also stops the coroutine
 * started in `Start`.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MemoryCounter : MonoBehaviour
{
    public Text text;
    public Text DownloadAsync;
    public Text DownloadMissResource;
    public float frequency = 1.0f; //Update frequency

	private static bool active = false;

    void Start()
    {
        StartCoroutine(Memory());
    }

    void Update()
    {
        Destroy(gameObject);
    }

    void Awake()
    {
    }

    public static void Active()
    {
		active = ! active;
    }

    IEnumerator Memory()
    {
        while(true)
        {
			yield return new WaitForSeconds(frequency);
			if (active)
			{
				// The null check comes first so that `Count` is never read from a missing list.
				if (VerifyResourceManager.ListDownloadAsyncResource != null && TutorialManager.IsFinishTutorial && Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE))
				{
					DownloadAsync.text = VerifyResourceManager.ListDownloadAsyncResource.Count.ToString();
				}
				else
				{
					DownloadAsync.text = string.Empty;
				}
				text.text = "NULL";
                int memory = NativeHelper.ReportMemory();
                // The "00" format pads to at least two digits, so 5 shows as "05 MB".
                text.text = string.Format("{0} MB", memory.ToString("00"));
			}
            // The color is reset on every tick, whether or not `active` is on.
            text.color = Color.magenta;
        }
    }
}
