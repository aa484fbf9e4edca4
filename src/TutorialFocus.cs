/*
 * In Start, adds a listener to the assigned button, if there is one; on each click it runs the
 * optional onClickAction and then calls TutorialService.UnFocus.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialFocus : MonoBehaviour
{
	public string name;
	public Button button;
	public Action onClickAction;

	void Start()
	{
		if (button != null)
		{
			button.onClick.AddListener(delegate()
			{
				if (onClickAction != null)
				{
					onClickAction();
				}
				TutorialService.UnFocus();
			});
		}
	}
}
