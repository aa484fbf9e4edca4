/*
 * Extends the attach-prefab base so that each instantiated copy of a prefab has its named children
 * patched: meshes, material textures, sprite start frames, curve scales, TextMeshPro text and
 * active state. Children are matched by exact GameObject name against the serialized lists.
 * PostCreate is the common step. It runs from the base creation hook, from EnableImmediately and
 * from every Create method, and ends by raising OnCreateGo. Setters such as SetKeyFrame, SetText,
 * SetEnable, SetScaleValue and SetMesh only edit the lists, so their values take effect on the
 * next PostCreate. Copies made here are tracked in objIns, while base-created copies can be
 * replayed through a PlayFx when reuse is on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Battle;
using UnityEngine;
using System.Linq;

//AttachPrefab是用于在动画控制器上调节一些对象的表现
public class AttachPrefab : NcAttachPrefab {
	/// <summary>
	/// When true and the base creation produced instances, the first instance gets a PlayFx that
	/// later enable calls replay instead of re-instantiating.
	/// </summary>
	public bool iReuse = true;
	/// <summary>
	/// Preload clears this so the next creation hook attaches PlayFx without starting it; the hook
	/// sets it back to true after that one skip.
	/// </summary>
	private bool canPlayFx = true;
	public PlayFx playFx;
	/// <summary>
	/// Copies made by Create, CreateSafe and the async loader; CreateAsyncFinal and CreateSafe
	/// treat a non-empty list as already created.
	/// </summary>
	public List<GameObject> objIns = new List<GameObject>();
	/// <summary>
	/// Completion callbacks queued while one async load is running; they all run, then the list is
	/// cleared, when that load finishes.
	/// </summary>
	public List<Action> waitingFinal = new List<Action>();
	public List<ChangeFrame> changeFrames;
	public List<ChangeCurveScale> curveScales;
	public List<ChangeTextureMaterial> changeTextures;
	public List<ChangeMesh> changeMeshs;
	public List<ChangeText> ChangeTexts;
	public List<ChangeEnable> changeEnables;

	/// <summary>
	/// Raised at the end of PostCreate with the objects it just patched.
	/// </summary>
	public Action<GameObject[]> OnCreateGo;


	[Serializable]
	public class ChangeFrame {
		public string name;
		public int frame;
	}

	[Serializable]
	public class ChangeCurveScale {
		public string name;
		public string curveName;
		public float scaleValue;
	}

	[Serializable]
	public class ChangeTextureMaterial {
		public string name;
		public Texture texture;
		public string textureProperty = "_MainTex";
	}

	[Serializable]
	public class ChangeMesh {
		public string name;
		public Mesh mesh;
	}

	[Serializable]
	public class ChangeText {
		public string name;
		public string text;

		/// <summary>
		/// When set, the text mesh is rebuilt, curve animations under it are enabled and its effect
		/// is replayed after the text changes.
		/// </summary>
		public bool enableCurver;
	}

	[Serializable]
	public class ChangeEnable {
		public string name;
		public bool enable;
	}

	/// <summary>
	/// A non-null value makes PostCreate pass each instance to the private SetTexture(GameObject),
	/// which applies td.
	/// </summary>
	public Texture texture { get; set; }
	/// <summary>
	/// Stored by SetTextureSafe; in PostCreate, entry i is applied to the renderer named by
	/// changeTextures[i], so both lists are paired by position.
	/// </summary>
	public TextureData[] textureData;
	public string resourcePath;
	/// <summary>
	/// Character image data kept by SetCharacterImage for the fixed-path texture step.
	/// </summary>
	private TextureData td;
	public bool IsPlaying
	{
		get { return playFx != null && playFx.isPlaying; }
	}

	/// <summary>
	/// Forces reuse and suppresses the first replay, so if enabling triggers the creation hook,
	/// PlayFx is attached to the first instance but not played.
	/// </summary>
	[ContextMenu("preload")]
	public void Preload() {
		this.canPlayFx = false;
		this.iReuse = true;
		this.EnableImmediately();
	}

	/// <summary>
	/// Only clears the prefab reference.
	/// </summary>
	protected override void OnDestroy() {
		m_AttachPrefab = null;
	}

	/// <summary>
	/// The base creation runs first so GetInstanceObjects sees the new instances; PostCreate then
	/// patches all of them.
	/// </summary>
	protected override void OnCreateAttachGameObject() {
		base.OnCreateAttachGameObject();
		var instanceObjects = GetInstanceObjects();
		if(instanceObjects.Length> 0 && iReuse) {
			playFx = instanceObjects.First().GetComponent<PlayFx>() ?? instanceObjects.First().AddComponent<PlayFx>();
			if (canPlayFx) {
				playFx.ResetPlay();
			}
			canPlayFx = true;
		}
		PostCreate(instanceObjects);
	}

	/// <summary>
	/// Each block runs only when its list is non-empty and scans every descendant, inactive ones
	/// included. Every entry whose name equals the child's name is applied in list order, so the
	/// later of two duplicates wins: two ChangeFrame entries named "a" with frames 3 and 5 leave
	/// start frame 5.
	/// </summary>
	public void PostCreate(GameObject[] objInsAll) {
		foreach (GameObject gameObject in objInsAll) {
			if (changeMeshs.Count > 0) {
				MeshFilter[] objs = gameObject.GetComponentsInChildren<MeshFilter>(true);
				foreach (MeshFilter objIn in objs) {
					foreach (ChangeMesh changeMesh in changeMeshs) {
						if (objIn.name.CompareTo(changeMesh.name) == 0) {
							objIn.sharedMesh = changeMesh.mesh;
						}
					}
				}
			}

			if (changeTextures.Count > 0) {
				MeshRenderer[] objs = gameObject.GetComponentsInChildren<MeshRenderer>(true);
				foreach (MeshRenderer objIn in objs) {
					foreach (ChangeTextureMaterial changeTexture in changeTextures) {
						if (objIn.name.CompareTo(changeTexture.name) == 0) {
							objIn.material.SetTexture(changeTexture.textureProperty, changeTexture.texture);
						}
					}
				}
				// Entry i is also overwritten with this.texture, and textureData[i] is applied to
				// the first renderer with that entry's name.
				if(textureData != null) {
					var indexCounter = 0;
					foreach(var changeTexture in changeTextures) {
						changeTexture.texture = this.texture;
						var rd = GetMeshRendererByName(gameObject, changeTexture.name);
						if (rd != null) {
							GameUtil.SetMaterialTexture(rd.material, textureData[indexCounter]);
						}
						indexCounter++;
					}
				}
			}

			if (changeFrames.Count > 0) {
				NcSpriteAnimation[] objs = gameObject.GetComponentsInChildren<NcSpriteAnimation>(true);
				foreach (NcSpriteAnimation objIn in objs) {
					foreach (ChangeFrame changeFrame in changeFrames) {
						if (objIn.name.CompareTo(changeFrame.name) == 0) {
							// Start at the chosen frame with a count of one, so the sprite
							// animation holds a single fixed frame.
							objIn.m_nStartFrame = changeFrame.frame;
							objIn.m_nFrameCount = 1;
							objIn.m_nSelectFrame = 0;
						}
					}
				}
			}

			if (curveScales.Count > 0) {
				NcCurveAnimation[] objs = gameObject.GetComponentsInChildren<NcCurveAnimation>(true);
				foreach (NcCurveAnimation objIn in objs) {
					foreach (ChangeCurveScale curveScale in curveScales) {
						if (objIn.name.CompareTo(curveScale.name) == 0) {
							NcCurveAnimation.NcInfoCurve ic = objIn.GetCurveInfo(curveScale.curveName);
							// A curve name that does not match returns null, and that entry is
							// skipped.
							if (ic != null) {
								ic.m_fValueScale = curveScale.scaleValue;
							}
						}
					}
				}
			}

			if(ChangeTexts.Count > 0) {
				var objs = gameObject.GetComponentsInChildren<TMPro.TextMeshPro>(true);
				foreach(var obj in objs) {
					foreach(var changeText in ChangeTexts) {
						if (obj.name.Equals(changeText.name)) {
							obj.text = changeText.text;
							if (changeText.enableCurver) {
								// The text mesh is rebuilt before the curve animations are enabled
								// and the effect is replayed.
								obj.ForceMeshUpdate();
								(from o in obj.GetComponentsInChildren<NcCurveAnimation>(true) select o).ToList().ForEach(oc => oc.enabled = true);
								NsEffectManager.RunReplayEffect(obj.gameObject, true);
							}
						}
					}
				}
			}
			if (changeEnables.Count > 0)
			{
				var objs = gameObject.GetComponentsInChildren<Transform>(true);
				foreach (Transform objIn in objs)
				{
					foreach (ChangeEnable changeEnable in changeEnables)
					{
						if (objIn.name.CompareTo(changeEnable.name) == 0)
						{
							objIn.gameObject.SetActive(changeEnable.enable);
						}
					}
				}
			}
		}
		// Fixed-path character texture step, applied per root only after a character image was
		// set.
		if (null != texture) {
			foreach (GameObject go in objInsAll) {
				SetTexture(go);
			}
		}
		OnCreateGo.Exec(objInsAll);
	}

	/// <summary>
	/// Gives every frame entry the same frame; instances change only on the next PostCreate.
	/// </summary>
	public void SetKeyFrame(int frame) {
		foreach (ChangeFrame changeFrame in changeFrames) {
			changeFrame.frame = frame;
		}
	}

	/// <summary>
	/// Updates the first entry with this name, or appends a new one, so repeated calls do not grow
	/// the list.
	/// </summary>
	public void SetKeyFrame(string name, int frame)
	{
		ChangeFrame f = null;
		foreach (ChangeFrame changeFrame in changeFrames)
		{
			if (changeFrame.name.CompareTo(name) == 0)
			{
				f = changeFrame;
				break;
			}
		}
		if(null == f)
		{
			f = new ChangeFrame();
			f.name = name;
			changeFrames.Add(f);
		}

		f.frame = frame;
	}

	public void SetScaleValue(float scaleValue) {
		foreach (ChangeCurveScale curveScale in curveScales) {
			curveScale.scaleValue = scaleValue;
		}
	}

	/// <summary>
	/// Applies td[i] to the renderer named by changeTextures[i]. It targets the single instance
	/// from GetInstanceObject, or every tracked objIns copy when there is none. A null array does
	/// nothing.
	/// </summary>
	public void SetTexture(params TextureData[] td)
	{
		if (td == null)
		{
			return;
		}

		int curImg = 0;
		var instance = GetInstanceObject();
		foreach (ChangeTextureMaterial changeTexture in changeTextures)
		{
			changeTexture.texture = texture;
			if(instance != null) {
				var rd = GetMeshRendererByName(instance, changeTexture.name);
				if (null != rd) {
					GameUtil.SetMaterialTexture(rd.material, td[curImg]);
				}
			}
			else {
				objIns.ForEach(o => {
					var rd = GetMeshRendererByName(o, changeTexture.name);
					if (null != rd) {
						GameUtil.SetMaterialTexture(rd.material, td[curImg]);
					}
				});
			}

			curImg++;
		}
	}

	/// <summary>
	/// Stores the texture in every entry and sets it at once, under each entry's textureProperty,
	/// on the matching renderer of the current instance.
	/// </summary>
	public void SetTextureForIns(Texture texture)
	{
		var instance = GetInstanceObject();

		foreach (var changeTexture in changeTextures)
		{
			changeTexture.texture = texture;
			var rd = GetMeshRendererByName(instance, changeTexture.name);
			rd.material.SetTexture(changeTexture.textureProperty, changeTexture.texture);
		}
	}

	/// <summary>
	/// Only stores the data; it is applied by the next PostCreate.
	/// </summary>
	public void SetTextureSafe(params TextureData[] td) {
		this.textureData = td;
	}

	/// <summary>
	/// Only updates the entries; nothing is applied to renderers here.
	/// </summary>
	public void SetTexture(Texture texture) {
		foreach (var changeTexture in changeTextures) {
			changeTexture.texture = texture;
		}
	}

	/// <summary>
	/// Returns the first renderer, inactive ones included, whose name equals name exactly, or null.
	/// </summary>
	private MeshRenderer GetMeshRendererByName(GameObject root, string name) {
		MeshRenderer[] objs = root.GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer objIn in objs) {
			if (objIn.name == name) {
				return objIn;
			}
		}
		return null;
	}

	public void SetMesh(Mesh mesh) {
		foreach (ChangeMesh changeMesh in changeMeshs) {
			changeMesh.mesh = mesh;
		}
	}

	/// <summary>
	/// A null argument clears both fields, which turns off the fixed-path texture step in
	/// PostCreate.
	/// </summary>
	public void SetCharacterImage(TextureData t) {
		td = t;
		this.texture = t != null ? t.MainTex : null;
	}

	[ContextMenu("EnableImmediately")]
	public void EnableImmediatelyE() {
		EnableImmediately();
	}

	/// <summary>
	/// With a PlayFx, repatches the current instances and replays them. Otherwise it discards the
	/// base's record of created objects and calls UpdateImmediately. A positive delay defers the
	/// same work through Run.After.
	/// </summary>
	public void EnableImmediately(float delay = 0f) {

		var evt = new Action(()=> {
			if (null != playFx) {
				PostCreate(GetInstanceObjects());
				playFx.ResetPlay();
			}
			else {
				ResetObjectIns();
				UpdateImmediately();
			}
		});
		if (delay > 0f) {
			Run.After(delay, evt);
		}
		else {
			evt.Exec();
		}
	}

	[ContextMenu("Enabled")]
	public void EnabledE() {
		Enabled();
	}

	public void Enabled(float delay = 0f) {
		EnableImmediately(delay);
	}

	/// <summary>
	/// With a PlayFx, only stops playback and keeps the objects. Otherwise it destroys base-created
	/// objects and forgets them.
	/// </summary>
	public void DestroyIns() {
		if (null != playFx) {
			playFx.Stop();
			return;
		}
		if (null == m_CreateGameObjects) return;
		foreach (var createdObject in m_CreateGameObjects) {
			GameUtil.DestroyObj(createdObject);
		}
		ResetObjectIns();
	}

	public GameObject CreateActive(bool isParent = true)
	{
		var go = Create(isParent);
		go.SetActiveIfNot(true);
		return go;
	}

	/// <summary>
	/// Loads from resourcePath when it is set, else clones m_AttachPrefab. Parenting with
	/// worldPositionStays false keeps the prefab's local transform. The copy is patched before it
	/// is tracked and returned.
	/// </summary>
	public GameObject Create(bool isParent = true) {
		GameObject objIn;
		if(!string.IsNullOrEmpty(resourcePath)) {
			var loadRes = Resources.Load(resourcePath) as GameObject;
			objIn = GameObject.Instantiate(loadRes);
		}
		else {
			objIn = GameObject.Instantiate(m_AttachPrefab);
		}

		
		if (isParent) {
			objIn.transform.SetParent(transform, false);
		}

		List<GameObject> objInsAll = new List<GameObject>();
		objInsAll.Add(objIn);
		PostCreate(objInsAll.ToArray());

		objIns.Add(objIn);
		return objIn;
	}

	/// <summary>
	/// Same PlayFx rule as DestroyIns, but for the copies tracked in objIns.
	/// </summary>
	public void DestroyObjIns() {
		if (null != playFx) {
			playFx.Stop();
			return;
		}
		foreach (GameObject objIn in objIns) {
			GameUtil.DestroyObj(objIn);
		}
		objIns.Clear();
	}

	public void ActiveObjIns(bool value) {
		if(null != playFx) {
			ActiveObject(playFx.gameObject, value);
			return;
		}
		foreach (GameObject objIn in objIns) {
			if (null != objIn) {
				objIn.SetActive(value);
			}
		}
	}

	/// <summary>
	/// 从setActive不可用问题中解决
	/// </summary>
	/// <param name="gameObj"></param>
	/// <param name="value"></param>
	private void ActiveObject(GameObject gameObj, bool value) {
		gameObj.SetActive(value);
		for (int i = gameObj.transform.childCount - 1; 0 <= i; i--) {
			if (i < gameObj.transform.childCount) {
				ActiveObject(gameObj.transform.GetChild(i).gameObject, value);
			}
		}
	}

	//加载预设物
	public void CreateAsync(Action<GameObject> action, bool isParent = true) {
		StartCoroutine(LoadCoroutine(action, isParent));
	}

	//加载预设物，并通知加载后需要做的动作
	public void CreateAsyncFinal(Action<GameObject> onCreate, Action final, bool isParent = true, MonoBehaviour mono = null) {
		if (objIns.Count > 0) {
			final.Exec();
			return;
		}
		
		waitingFinal.Add(final);
		if (waitingFinal.Count > 1) {
			
			return;
		}
		var createEvt = new Action<GameObject>(go => {
			onCreate.Exec(go);
			waitingFinal.ForEach(Battle.ActionUtils.Exec);
			waitingFinal.Clear();
		});
		if(null == mono) {
			mono = this;
		}
		mono.StartCoroutine(LoadCoroutine(createEvt, isParent));
	}

	/// <summary>
	/// Instantiates, parents, patches and tracks the loaded prefab, then waits for the end of the
	/// frame before calling back with the copy.
	/// </summary>
	private IEnumerator LoadCoroutine(Action<GameObject> action, bool isParent) {
		var request = Resources.LoadAsync(resourcePath);
		yield return request;
		if(!request.isDone) {
			Logger.LogErrorFormat(this, "Load Async NotDone -Res {0}", resourcePath);
		}
		var resource = request.asset as GameObject;
		GameObject createObj = GameObject.Instantiate(resource);

		if (isParent) {
			createObj.transform.SetParent(transform, false);
		}

		List<GameObject> objInsAll = new List<GameObject>();
		objInsAll.Add(createObj);
		PostCreate(objInsAll.ToArray());

		objIns.Add(createObj);

		yield return new WaitForEndOfFrame();

		action(createObj);
	}

	//加载预设物
	public void CreateAsyncGameObject(Action<GameObject> action, bool isParent = true) {
		StartCoroutine(LoadCoroutineGameObject(action, isParent));
	}

	/// <summary>
	/// Hands back the loaded asset itself, with no instance, patching or tracking.
	/// </summary>
	private IEnumerator LoadCoroutineGameObject(Action<GameObject> action, bool isParent) {
		var request = Resources.LoadAsync(resourcePath);
		yield return request;
		var resource = request.asset as GameObject;

		action(resource);
	}

	/// <summary>
	/// Creates a copy only when none is tracked, always from m_AttachPrefab, and otherwise returns
	/// null.
	/// </summary>
	public GameObject CreateSafe(bool isParent = true) {
		if (0 == objIns.Count) {
			GameObject objIn = GameObject.Instantiate(m_AttachPrefab);

			if (isParent) {
				objIn.transform.SetParent(transform, false);
			}

			List<GameObject> objInsAll = new List<GameObject>();
			objInsAll.Add(objIn);
			PostCreate(objInsAll.ToArray());

			objIns.Add(objIn);
			return objIn;
		}
		return null;
	}

	/// <summary>
	/// Uses fixed child paths: the char renderer must exist, while clone_eff and the shadow are
	/// optional; the shadow receives the data under "_Mask".
	/// </summary>
	private void SetTexture(GameObject instance) {

		//char cha_circle01
		Transform charTransform = instance.transform.Find("offset/char");
		Material charMaterial = (charTransform.GetComponent(typeof(MeshRenderer)) as MeshRenderer).material;

		GameUtil.SetMaterialTexture(charMaterial, td);

		//clone_eff 01
		Transform cloneEffTransform = instance.transform.Find("offset/char/clone_eff");
		if (null != cloneEffTransform) {
			Material cloneEffMaterial = (cloneEffTransform.GetComponent(typeof(ParticleSystem)) as ParticleSystem).GetComponent<Renderer>().material;
			GameUtil.SetMaterialTexture(cloneEffMaterial, td);
		}

		//char char_black_shadow
		Transform shadowTransform = instance.transform.Find("offset/char/char_black_shadow");
		if (null != shadowTransform) {
			Material shadowMaterial = (shadowTransform.GetComponent(typeof(MeshRenderer)) as MeshRenderer).material;
			GameUtil.SetMaterialTexture(shadowMaterial, td, "_Mask");
		}
	}

	/// <summary>
	/// An empty idx selects all entries; otherwise only entries whose list position is given, so
	/// SetText("x", 0, 2) sets entries 0 and 2.
	/// </summary>
	public void SetText(string text, params int[] idx) {
		var list = (from i in idx select i).ToList();

		foreach (var changeText in ChangeTexts)
		{
			if (list.Count == 0 || (from o in list select o).ToList().Contains(ChangeTexts.IndexOf(changeText))) {
				changeText.text = text;
			}
		}

	}

	/// <summary>
	/// Same selection rule as SetText, applied to the enable entries.
	/// </summary>
	public void SetEnable(bool enable, params int[] idx)
	{
		var list = (from i in idx select i).ToList();
		foreach (var curveScale in changeEnables)
		{
			if (list.Count == 0 || (from o in list select o).ToList().Contains(changeEnables.IndexOf(curveScale)))
			{
				curveScale.enable = enable;
			}
		}
	}

	/// <summary>
	/// Forgets the base's created objects without destroying them.
	/// </summary>
	public void ResetObjectIns() {
		m_CreateGameObjects = null;
	}
}
