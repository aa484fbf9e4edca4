/*
 * Runtime debug overlay built on the immediate-mode GUI. An On/Off button reveals buttons that
 * fill the components array with every loaded Camera, Canvas or Image, or switch all listed
 * entries on or off; a scroll list then shows one toggle per entry. Update keeps a smoothed frame
 * time that OnGUI prints as milliseconds and frames per second on each GUI pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComponentOnOff : MonoBehaviour
{
	public Behaviour[] components;
	bool showUi;
	GUIStyle fontStyle;
	private float deltaTime = 0.0f;
	Vector2 scrollPosition = Vector2.zero;
	void Start()
	{
		fontStyle = new GUIStyle();
		// Font size is 2% of screen height in integer math, e.g. a 1080 px screen gives 21.
		fontStyle.fontSize = Screen.height * 2 / 100;
		fontStyle.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
	}
	void Update()
	{
		// Exponential moving average: each frame moves the stored value 10% of the way toward the
		// latest frame time, so a single slow frame barely shifts the readout.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}

	void OnGUI()
	{
		GUILayout.BeginArea(new Rect(0f, Screen.height / 6, Screen.width, Screen.height));
		GUILayout.BeginHorizontal();
		if (Btn("On/Off"))
		{
			showUi = !showUi;
		}
		if (showUi)
		{
			if (Btn("Camera"))
			{
				Components<Camera>();
			}
			if (Btn("Canvas"))
			{
				Components<Canvas>();
			}
			if (Btn("Image"))
			{
				Components<UnityEngine.UI.Image>();
			}
			if (Btn("EnableAll"))
			{
				EnableAll(true);
			}
			if (Btn("DisableAll"))
			{
				EnableAll(false);
			}

		}
		GUILayout.EndHorizontal();

		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUILayout.Label(text, fontStyle);
		if (showUi)
		{
			scrollPosition = GUILayout.BeginScrollView(scrollPosition);
			if (components != null && components.Length > 0)
			{
				for (int i = 0; i < components.Length; i++)
				{
					Behaviour com = components[i];
					if (com != null)
					{
						Row(com);
					}
				}
			}
			GUILayout.EndScrollView();
		}

		GUILayout.EndArea();
	}
	void Row(Behaviour component)
	{
		int width = Screen.height / 30;
		GUILayout.Label(component.gameObject.name, fontStyle);
		// The toggle's result is written back on every GUI pass, so clicking it enables or
		// disables the behaviour at once.
		component.enabled = GUILayout.Toggle(component.enabled, "   ", GUILayout.Height(width));
	}
	void Components<T>() where T : Behaviour
	{
		List<Behaviour> behaviours = new List<Behaviour>();
		T[] found = FindObjectsOfType<T>();
		foreach (T item in found)
		{
			behaviours.Add(item);
		}
		// Replaces the current list rather than adding to it.
		components = behaviours.ToArray();
	}
	bool Btn(string text)
	{
		// A 1920x1080 screen gives 274x54 px buttons.
		int width = Screen.width/7;
		int height = Screen.height/20;
		return GUILayout.Button(text, GUILayout.Width(width), GUILayout.Height(height));
	}
	void EnableAll(bool enable)
	{
		if (components != null && components.Length > 0)
		{
			for (int i = 0; i < components.Length; i++)
			{
				Behaviour com = components[i];
				if (com != null)
				{
					com.enabled = enable;
				}
			}
		}
	}
}
