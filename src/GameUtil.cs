/*
 * Static helpers for Unity scenes that walk a GameObject's hierarchy, inactive children included,
 * to rebind shaders, set layers and sorting, and toggle or destroy objects. They also set texture
 * scale and offset on materials, and there are small checks for strings and room settings. The
 * methods share no state except one public static flag, and none needs calling in a set order;
 * FitMaterialTexture-style fitting is reached through the TextureData overload, which delegates to
 * the size-based overload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static class GameUtil
{
	/// <summary>
	/// Re-looks up every renderer's and particle system's shader by name so each material points at
	/// the shader the running build resolves. useSharedMaterial edits the shared asset; otherwise
	/// Unity's material accessor gives each renderer its own copy.
	/// </summary>
	public static void FixMaterialShader(GameObject obj, bool useSharedMaterial = false)
	{
		if (obj == null)
		{
			return;
		}
		var allChildRenderer = obj.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer renderer in allChildRenderer)
		{
			if (useSharedMaterial)
			{
				if (renderer.sharedMaterial == null)
				{
					continue;
				}

				// With an empty shader name, AssetBundleManager is asked for a shader name keyed
				// by the material's name.
				if (string.IsNullOrEmpty(renderer.sharedMaterial.shader.name))
				{
					string shaderName = AssetBundleManager.Instance.GetShaderName(renderer.sharedMaterial.name);
					renderer.sharedMaterial.shader = Shader.Find(shaderName);
				}
				else
				{
					renderer.sharedMaterial.shader = Shader.Find(renderer.sharedMaterial.shader.name);
				}
			}
			else
			{
				if (renderer.material == null)
				{
					continue;
				}

				if (string.IsNullOrEmpty(renderer.material.shader.name))
				{
					string shaderName = AssetBundleManager.Instance.GetShaderName(renderer.material.name);
					renderer.material.shader = Shader.Find(shaderName);
				}
				else
				{
					renderer.material.shader = Shader.Find(renderer.material.shader.name);
				}
			}
		}

		var allChildParticle = obj.GetComponentsInChildren<ParticleSystem>(true);
		foreach (ParticleSystem particle in allChildParticle)
		{
			if (useSharedMaterial)
			{
				Material mat = particle.GetComponent<Renderer>().sharedMaterial;
				if (mat != null)
				{
					mat.shader = Shader.Find(mat.shader.name);
				}
			}
			else
			{
				Material mat = particle.GetComponent<Renderer>().material;
				if (mat != null)
				{
					mat.shader = Shader.Find(mat.shader.name);
				}
			}
		}
	}

	public static void FixMaterialShaderForTMPro(GameObject obj)
	{
		var allChildText = obj.GetComponentsInChildren<TextMeshProUGUI>(true);
		foreach (TextMeshProUGUI tmp in allChildText)
		{
			tmp.BaseMaterial.shader = Shader.Find(tmp.BaseMaterial.shader.name);
		}
	}

	public static void SetLayer(GameObject obj, int layer)
	{
		Transform[] allChild = obj.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in allChild)
		{
			t.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// A negative sortingLayerID leaves each renderer's layer unchanged and only sets the order.
	/// </summary>
	public static void SetSortingLayer(GameObject obj, int sortingOrder, int sortingLayerID = -1)
	{
		var allChilds = obj.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer render in allChilds)
		{
			if (sortingLayerID >= 0)
			{
				render.sortingLayerID = sortingLayerID;
			}

			render.sortingOrder = sortingOrder;
		}
	}

	public static void SetParticleSortingLayer(GameObject obj, int sortingOrder, int sortingLayerID = -1)
	{
		var allChilds = obj.GetComponentsInChildren<ParticleSystem>(true);
		foreach (ParticleSystem particle in allChilds)
		{
			if (sortingLayerID >= 0)
			{
				particle.GetComponent<Renderer>().sortingLayerID = sortingLayerID;
			}
			particle.GetComponent<Renderer>().sortingOrder = sortingOrder;
		}
	}

	public static void SetSortingOrder(GameObject obj, int sortingOrder)
	{
		var allChilds = obj.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer render in allChilds)
		{
			render.sortingOrder = sortingOrder;
		}
		var particles = obj.GetComponentsInChildren<ParticleSystem>(true);
		foreach (ParticleSystem particle in particles)
		{
			particle.GetComponent<Renderer>().sortingOrder = sortingOrder;
		}
	}    

	/// <summary>
	/// Fits the texture to expectedSize by scale and offset on one axis, with an empty name meaning
	/// _MainTex. Example: expectedSize 200x100 on a 100x100 texture gives scale (2,1); x wins, so
	/// tiling is (2,1) and offset is ((1-2)/2,0) = (-0.5,0).
	/// </summary>
	public static void SetMaterialTexture(Material material, Texture newTexture, Vector2 expectedSize, string textTureName = "")
	{
		if (textTureName.Length == 0)
		{
			textTureName = "_MainTex";
		}

		material.SetTexture(textTureName, newTexture);

		// Sizes are floats, so this is float division even though texture width and height are
		// ints.
		Vector2 scale = new Vector2(expectedSize.x / newTexture.width, expectedSize.y / newTexture.height);

		if (scale.x > scale.y)
		{
			material.SetTextureScale(textTureName, new Vector2(scale.x / scale.y, 1));
			material.SetTextureOffset(textTureName, new Vector2((1 - scale.x / scale.y) / 2, 0));
		}
		else
		{
			material.SetTextureScale(textTureName, new Vector2(1, scale.y / scale.x));
			material.SetTextureOffset(textTureName, new Vector2(0, (1 - scale.y / scale.x) / 2));
		}
	}

	/// <summary>
	/// Maps the UV0..UV1 sub-rectangle of td.MainTex onto the material, unless fit is set, in which
	/// case it uses the size-based overload with td.Width and td.Height. Example: UV0 (0.25,0) and
	/// UV1 (0.75,1) give scale (0.5,1) and offset (0.25,0).
	/// </summary>
	public static void SetMaterialTexture(Material material, TextureData td, string texName = "", bool fit = false)
	{
		if (material == null || td == null)
		{
			return;
		}
		float x = td.UV1.x - td.UV0.x;
		float y = td.UV1.y - td.UV0.y;
		if (string.IsNullOrEmpty(texName))
		{
			texName = "_MainTex";
		}
		if (!fit)
		{
			material.SetTexture(texName, td.MainTex);
			if (!td.Flip)
			{
				material.SetTextureScale(texName, new Vector2(x, y));
				material.SetTextureOffset(texName, td.UV0);
			}
			else
			{
				// Flip negates the x scale and starts at UV1.x, mirroring horizontally; the
				// example above becomes scale (-0.5,1) and offset (0.75,0).
				material.SetTextureScale(texName, new Vector2(-x, y));
				material.SetTextureOffset(texName, new Vector2(td.UV1.x, td.UV0.y));
			}
		}
		else
		{
			SetMaterialTexture(material, td.MainTex, new Vector2(td.Width, td.Height), texName);
		}
	}

	public static void ObjectsOn(List<GameObject> gos, bool iOn)
	{
		foreach (GameObject obj in gos)
		{
			if (obj != null)
			{
				obj.SetActive(iOn);
			}
		}
	}

	/// <summary>
	/// Aborts only unfinished, non-null runs, then empties the caller's list in every case.
	/// </summary>
	public static void RunAbort(List<Run> runs)
	{
		foreach (Run run in runs)
		{
			if (run != null && run.isDone == false)
			{
				run.Abort();
			}
		}
		runs.Clear();
	}

	public static void ActiveNcAttachPrefabs(List<NcAttachPrefab> gos)
	{
		foreach (NcAttachPrefab go in gos)
		{
			go.enabled = true;
		}
	}

	public static void DestroysNcAttachPrefab(NcAttachPrefab gos)
	{
		GameObject[] gameObjects = gos.GetInstanceObjects();
		foreach (GameObject go in gameObjects)
		{
			DestroyObj(go);
		}
	}

	public static void DestroysNcAttachPrefabs(List<NcAttachPrefab> gos)
	{
		foreach (NcAttachPrefab go in gos)
		{
			GameObject[] gameObjects = go.GetInstanceObjects();
			foreach (GameObject _go in gameObjects)
			{
				DestroyObj(_go);
			}
		}
	}

	/// <summary>
	/// Extension method that checks the object itself and inactive descendants, returning the first
	/// whose name matches, or null. String.CompareTo is culture-sensitive.
	/// </summary>
	public static GameObject FindChildName(this GameObject fromGameObject, string withName)
	{
		Transform[] ts = fromGameObject.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in ts)
		{
			if (t.gameObject.name.CompareTo(withName) == 0)
				return t.gameObject;
		}
		return (null);
	}

	public static Roulette Clone(Roulette ins, Transform _parrent)
	{
		Roulette _clone = UnityEngine.Object.Instantiate<Roulette>(ins);
		// Passing false keeps the clone's local position, rotation and scale relative to the new
		// parent.
		_clone.transform.SetParent(_parrent, false);
		return _clone;
	}

	/// <summary>
	/// Returns false at the first char outside 12353..12436 inclusive; an empty string returns
	/// true.
	/// </summary>
	public static bool IsHiragana(string src)
	{
		char[] chars = src.ToCharArray();
		foreach (char ch in chars)
		{
			int val = (int)ch;
			if (val < 12353 || val > 12436) return false;
		}
		return true;
	}

	public static void ActiveObject(GameObject objNew, bool isActive)
	{
		objNew.SetActive(isActive);
	}

	/// <summary>
	/// Hides by zero scale rather than deactivating, so the object's components keep running.
	/// </summary>
	public static void ScaleObject(GameObject objNew, bool isActive)
	{
		if (isActive == true)
			objNew.transform.localScale = Vector3.one;
		else
			objNew.transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// The exact-type check means only plain GameObjects get deactivated and their Image children
	/// destroyed. Those go at the end of the frame, while obj itself is destroyed after a 0.1
	/// second delay.
	/// </summary>
	public static void DestroyObj(UnityEngine.Object obj, bool UnloadUnusedAssets = false)
	{
		if (obj != null && obj.GetType() == typeof(GameObject))
		{
			if((GameObject)obj)
				((GameObject)obj).SetActive(false);
			GameObject tempobj = (GameObject)obj;
			Image[] imgs = tempobj.GetComponentsInChildren<Image>(true);
			if (imgs != null)
			{
				for (int i = 0; i < imgs.Length; i++)
				{
					if (imgs[i] != null)
					{
						UnityEngine.Object.Destroy(imgs[i].gameObject);
					}
				}
			}
		}
		
		// Optional unload and GC pass, which runs before the delayed destroy of obj takes effect.
		if( UnloadUnusedAssets)
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
		UnityEngine.Object.Destroy(obj, 0.1f);
	}

	/// <summary>
	/// True when any setting differs from its default, including a non-empty message.
	/// </summary>
	public static bool IsCustomRoomSetting(RoomSetting roomSetting)
	{
		// Includes checkFriend checkGuild minPoint passcode
		return roomSetting.CheckGuild || roomSetting.CheckFriend || roomSetting.MinPoint > 0 || !string.IsNullOrEmpty(roomSetting.PassCode) || !roomSetting.IsDefaultAttributes || !string.IsNullOrEmpty(roomSetting.Message);
	}

	/// <summary>
	/// Same test as IsCustomRoomSetting with the message left out.
	/// </summary>
	public static bool IsCustomRoomSettingNonCheckMessage(RoomSetting roomSetting)
	{
		return roomSetting.CheckGuild || roomSetting.CheckFriend || roomSetting.MinPoint > 0 || !string.IsNullOrEmpty(roomSetting.PassCode) || !roomSetting.IsDefaultAttributes;
	}

	/// <summary>
	/// Process-wide flag, false until something outside this class sets it.
	/// </summary>
	public static bool bIsIphoneX_Resolution = false;
	/// <summary>
	/// Tweens the Spine skeleton's alpha from from to to over time seconds, writing each tween
	/// value to skeleton.A. Does nothing if the skeleton has no data asset.
	/// </summary>
	public static void AlphaMonsterAt(GameObject go,float from, float to, float time)
	{
		SkeletonAnimation spine = go.GetComponent<SkeletonAnimation>();

		if (spine.skeletonDataAsset != null)
		{
			LeanTween.value(go, from, to, time).setOnUpdate((float newVal) =>
			{
				float val = Convert.ToSingle(newVal);
				spine.skeleton.A = val;
			});
		}
	}
}
