using System;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// A prefab added under this object when first needed (the stage clear and game over
	/// animations, buff and debuff marks), from the prefab set on it or its resource path; the
	/// same copy is used again later.
	/// </summary>
	public class AddChild : MonoBehaviour
	{
		public GameObject prefab;
		public string path;
		public Transform parent;

		GameObject instance;

		public GameObject Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// The copy, made on first call.
		/// </summary>
		public GameObject AddOnce()
		{
			if (instance != null)
			{
				return instance;
			}
			Transform root = parent != null ? parent : transform;
			if (prefab != null)
			{
				instance = Utils.AddChild(prefab, root);
			}
			else if (!string.IsNullOrEmpty(path))
			{
				instance = Utils.AddChild(path, root);
			}
			else
			{
				instance = Utils.CreateObject(root);
			}
			return instance;
		}

		/// <summary>
		/// The copy's component T, made on first call one frame later (after the current frame's
		/// work); onCreated (first time only) before onReady (every time).
		/// </summary>
		public void AddOnceAsyn<T>(Action<T> onReady, Action<T> onCreated = null) where T : Component
		{
			bool isNew = instance == null;
			Utils.AfterOneFrame(() =>
			{
				if (this == null)
				{
					return;
				}
				GameObject go = AddOnce();
				if (go == null)
				{
					return;
				}
				T component = go.GetComponent<T>() ?? go.AddComponent<T>();
				if (isNew && onCreated != null)
				{
					onCreated(component);
				}
				if (onReady != null)
				{
					onReady(component);
				}
			});
		}
	}
}
