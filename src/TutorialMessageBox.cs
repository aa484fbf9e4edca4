/*
 * Shows one tutorial text popup at an anchored position. On OK it runs the stored callback,
 * destroys itself and clears the static Instance that Awake set.
 */
using System;
using Battle;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessageBox : MonoBehaviour
{
	public static TutorialMessageBox Instance;
	public RectTransform popup;
	public TextMeshProUGUI text;
	public GameObject button;
	private Action callback;
	public GraphicRaycaster raycaster;

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start()
	{
		var rect = GetComponent<RectTransform>();
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;

		// Zero offsets stretch this rect to its anchors; the popup itself is activated two frames
		// later.
		Utils.AfterFrame(2, () =>
		{
			Utils.ActiveObject(popup.gameObject, true);
		});
	}

	public void Init(Vector2 localPosition, string text, bool showButton, Action callback)
	{
		popup.anchoredPosition = localPosition;
		this.text.text = text;
		// Hiding happens only here; passing true leaves the button and raycaster in whatever state
		// they already have.
		if(!showButton)
		{
			button.SetActive(false);
			raycaster.enabled = false;			
		}
		this.callback = callback;
	}

	public void OnClickOk()
	{
		if (callback != null) callback();
		Utils.TryDestroy(gameObject);
		Instance = null;
		SoundManager._Instance.PlayClick();
	}
}
