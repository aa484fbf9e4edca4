/*
 * Drives one battle enemy's on-screen presence: its Spine skeleton and shadow copy, its floating
 * UI, its status icons, its name label and its timed effects for appearing, attacking, being hit,
 * dying and healing. Setup loads the skeleton and builds the shadow. Reset or Revive marks the
 * enemy alive, and Appear then fades it in and turns on the UI and shadow. Die plays the death
 * sequence and tells GameController. Update runs every frame: it keeps the UI under the monster
 * from the camera's point of view, keeps the name label on screen, and pages through the status
 * icons that UpdateIconStatus collects. Many methods return or expose durations so callers can
 * time their own steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FacebookMessage;
using TMPro;
using Spine;

namespace Battle
{
	public class GameMonster : MonoBehaviour
	{
		public Transform movableTransform;

		public SkeletonAnimation skeleton;
		/// <summary>
		/// Shadow copy of the skeleton made in SetupInternal; it stays hidden until ActiveShadow
		/// and is dropped for awakened monsters.
		/// </summary>
		private GameObject skeletonClone;

		private const float SKELETON_SCALE = 1f;

		public Transform focus;

		public Transform attackEffect;
		public Transform targetArrow;
		public Transform topRight;

		public GameObject uiObjects;

		public Transform AttackEffectTransfrom;

		public GameObject appearEffect;
		public GameObject enemyDieEffect;
		public GameObject bossDieEffect;

		public GameObject idlePow;

		public GameObject[] attributeObj;

		public HpControl hpControl;
		public CylefenNumText turn;
		public GameObject turnOK;
		public TouchHandler touchHandler;
		public Transform damageEffectRoot;

		//Buff_Debuff
		public AddChild buffEffect;
		public AddChild deBuffEffect;
		//HpUpEffect
		public AttachPrefab hpUpEffect;
		public TextMeshProUGUI hpUpText;

		public GameObject starEffect;

		public Sprite iconPoison;
		public Sprite iconParalys;
		public Sprite iconFreeze;
		public Sprite iconSleep;
		public Sprite iconBurn;
		public Sprite iconDarkness;
		public Sprite iconChaotic;
		public Sprite iconSlip;
		public Sprite iconMero;
		public Sprite iconHaste;
		public Sprite iconSeal;
		public Sprite iconAtkUp;
		public Sprite iconAtkDown;
		public Sprite iconDefUp;
		public Sprite iconDefDown;
		public Sprite iconCritUp;
		public Sprite iconCritDown;
		public Sprite iconSpeedUp;
        public Sprite iconSpeedDown;

		/// <summary>
		/// Status icons in display order, with no duplicates; UpdateIconStatus keeps it in step
		/// with the character, and Update shows it four at a time.
		/// </summary>
		private List<Sprite> currentSprite = new List<Sprite>();
		/// <summary>
		/// Icon slots that Update fills; Update indexes slots 0 to 3, so the array needs at least
		/// four entries.
		/// </summary>
		public Image[] listImgStatus;
		/// <summary>
		/// Countdown to the next icon page; 0.1 makes the first refresh come almost at once, and
		/// after that Update resets it to 3 seconds.
		/// </summary>
		private float timeStatus = 0.1f;
		/// <summary>
		/// Index in currentSprite of the first icon on the current page; it moves forward by 4 and
		/// wraps to 0.
		/// </summary>
		private int indexStatus;

		/// <summary>
		/// False from Awake until Reset or Revive, so Appear does nothing for an enemy that was
		/// never reset.
		/// </summary>
		private bool isAlive;
		private bool isBoss = false;

		/// <summary>
		/// Prefab that ShowAttackPow spawns; it is set by SetAttackPow and may be null, in which
		/// case nothing is spawned.
		/// </summary>
		private GameObject attackPowPrefab;

		public GameObject removeBadStatusEffect;
		public AttachPrefab removeBadStatusTextEffect;
		public GameObject missText;

		/// <summary>
		/// Created only after the async load in Start finishes; until then DamageEffect drops its
		/// calls.
		/// </summary>
		private MonoListPool<DamageEffect> damagePool;

		/// <summary>
		/// Indexed by ShowBadStatusType2: 0 poisoned, 1 burned, 2 sleep, 3 haste, 4 slip.
		/// </summary>
		public List<AttachPrefab> listEffectBadStatusType2;

		private string AssetBundleId;

		public GameObject enemyName;
		public UnityEngine.UI.Text enemyNameText;
		public Transform AwakeEffectTransfrom;

		private const float CAMERA_MONSTER_HEIGHT_TO_DISTANCE = 1.25f;
		private AppData.UserMonster userMonsterChar;
		public GameObject effectAppear;
		public GameObject moveableObject;

		/// <summary>
		/// Name label's home local position, saved by PickTarget; Update returns the label here
		/// whenever the label fits inside the horizontal band.
		/// </summary>
		private Vector3 enemyNamePos = Vector3.zero;
		private float nameLenght = 200f;
		/// <summary>
		/// Moves AttackEffectTransfrom onto the line from the camera through attackEffect, keeping
		/// its own depth, so it lands where attackEffect appears on screen. Example: camera at x 0,
		/// z -10, effect at x 2, z 0, and the transform at z -5 give t = 0.5 and x = 1.
		/// </summary>
		public Transform GetAttackEffectTransform ()
		{
			Vector3 camPos = GameController.Instance.camPath.transform.position;
			Vector3 effectPos = attackEffect.position;
			float newT = (AttackEffectTransfrom.position.z - camPos.z) / (effectPos.z - camPos.z);
			AttackEffectTransfrom.position = new Vector3 (Mathf.Lerp (camPos.x, effectPos.x, newT), Mathf.Lerp (camPos.y, effectPos.y, newT), AttackEffectTransfrom.position.z);
			return AttackEffectTransfrom;
		}

		public bool IsAlive ()
		{
			return isAlive;
		}

		// Use this for initialization
		void Awake ()
		{
			// Root scale is set to the constant, and the renderer, UI and effect anchors are
			// hidden until SetupInternal and wAppearEffect turn them on.
			skeleton.transform.parent.localScale = new Vector3 (SKELETON_SCALE, SKELETON_SCALE, SKELETON_SCALE);

			SpineColor spineColor = skeleton.GetComponent<SpineColor> ();
			if (spineColor != null) {
				// Clear fade colour lets the appear fade start from invisible.
				spineColor.fadeColor = Color.clear;
			}
			skeleton.GetComponent<MeshRenderer>().enabled = false;
			
			uiObjects.SetActive (false);
			attackEffect.gameObject.SetActive (false);
			topRight.gameObject.SetActive (false);
		}

		// Use this for initialization
		void Start ()
		{
			touchHandler.OnDown = OnTouchDown;
			// DamageEffect checks for a null pool, because this load finishes later; the pool
			// starts with 5 entries parented under damageEffectRoot.
			Utils.LoadAsync ("Battle/DamageEffect2", (prefab) => {
				damagePool = new MonoListPool<DamageEffect> (prefab.GetComponent<DamageEffect> (), damageEffectRoot, 5);
			});
		}

		void OnDestroy () {
			iconPoison						= null;
			iconParalys						= null;
			iconFreeze						= null;
			iconSleep						= null;
			iconBurn						= null;
			iconDarkness					= null;
			iconChaotic						= null;
			iconSlip						= null;
			iconMero						= null;
			iconHaste						= null;
			iconAtkUp						= null;
			iconAtkDown						= null;
			iconDefUp						= null;
			iconDefDown						= null;
			iconCritUp						= null;
			iconCritDown					= null;
			iconSpeedUp						= null;
			iconSpeedDown					= null;
			iconSeal = null;
			currentSprite.Clear ();
			listImgStatus = null;
		}

		private void OnTouchDown (PointerEventData data) {
			GameController.Instance.OnPickTarget(this);
		}

		/// <summary>
		/// Builds the icon list in order: status icons from StatusList (unmapped types are
		/// skipped), then freeze and paralysis found in any active skill (each added once), then
		/// one up or down icon per nonzero rank. It then merges the list into currentSprite, so
		/// icons already shown keep their places.
		/// </summary>
		public void UpdateIconStatus (Character _char) {
			List<Sprite> newListStatus = new List<Sprite> ();
			for (int index = 0; index < _char.StatusList.Count; index++)
			{
				Sprite iconStatus = null;
				State state = _char.StatusList [index];
				if(state.masterStateEffect.StatusType == StatusTypeEnum.BURNED)
					iconStatus = iconBurn;
				else if(state.masterStateEffect.StatusType == StatusTypeEnum.CHAOTIC)
					iconStatus = iconChaotic;
				else if(state.masterStateEffect.StatusType == StatusTypeEnum.DARKNESS)
					iconStatus = iconDarkness;
				else if(state.masterStateEffect.StatusType == StatusTypeEnum.SEALED)
					iconStatus = iconSeal;
				else if(state.masterStateEffect.StatusType == StatusTypeEnum.HASTE)
					iconStatus = iconHaste;
				else if(state.masterStateEffect.StatusType == StatusTypeEnum.MERO_MERO)
					iconStatus = iconMero;
				else if(state.masterStateEffect.StatusType == StatusTypeEnum.POISONED)
					iconStatus = iconPoison;
				else if(state.masterStateEffect.StatusType == StatusTypeEnum.SLEEP)
					iconStatus = iconSleep;
				else if(state.masterStateEffect.StatusType == StatusTypeEnum.SLIP)
					iconStatus = iconSlip;

				// A null icon, from an unmapped status or an unassigned sprite, is left out.
				if (iconStatus != null)
					newListStatus.Add (iconStatus);
			}

			bool hasFreeze = false;
			bool hasParalys = false;
			for (int index = 0; index < _char.activeSkills.Count; index++)
			{
				Skill skill = _char.activeSkills[index];
				for (int j = 0; j < skill.skillStatus.Count; j++) {
					StatusTypeEnum statusType = skill.skillStatus[j];
					if (statusType == StatusTypeEnum.FREEZED)
						hasFreeze = true;
					else if (statusType == StatusTypeEnum.PARALYSED)
						hasParalys = true;
				}
			}
			if (hasFreeze)
				newListStatus.Add (iconFreeze);
			if (hasParalys)
				newListStatus.Add (iconParalys);


			if (_char.RankAtk != 0) {
				Sprite iconStatus = (_char.RankAtk > 0) ? iconAtkUp : iconAtkDown;
				newListStatus.Add (iconStatus);
			}

			if (_char.RankDef != 0) {
				Sprite iconStatus = (_char.RankDef > 0) ? iconDefUp : iconDefDown;
				newListStatus.Add (iconStatus);
			}

			if (_char.RankSpeed != 0) {
				Sprite iconStatus = (_char.RankSpeed > 0) ? iconSpeedUp : iconSpeedDown;
				newListStatus.Add (iconStatus);
			}

			if (_char.RankCrit != 0) {
				Sprite iconStatus = (_char.RankCrit > 0) ? iconCritUp : iconCritDown;
				newListStatus.Add (iconStatus);
			}


			// New icons go at the end; the Contains check stops duplicates, such as two burned
			// states, from being added twice.
			for (int index = 0; index < newListStatus.Count; index++) {
				Sprite status = newListStatus[index];
				if (!currentSprite.Contains(status)) {
					currentSprite.Add (status);
				}
			}

			// Index moves only when nothing is removed, because Remove shifts the next item into
			// the current slot.
			for (int index = 0; index < currentSprite.Count; ) {
				Sprite status = currentSprite[index];
				if (!newListStatus.Contains(status)) {
					currentSprite.Remove (status);
				} else {
					index++;
				}
			}

			// Makes Update redraw the slots within 0.1 seconds instead of waiting out the rest of
			// a 3 second page.
			timeStatus = 0.1f;
		}

		/// <summary>
		/// True only on a non-special skill turn, with every step from Ref.Battle() down to info
		/// checked for null.
		/// </summary>
		bool isSkillTurn()
		{
			if (Ref.Battle() != null && Ref.Battle().model != null && Ref.Battle().model.curTurn != null && Ref.Battle().model.curTurn.info != null
				&& Ref.Battle().model.curTurn.info.type == TurnEnum.Skill && Ref.Battle().model.curTurn.info.skillType != SkillTypeEnum.Special)
			{
				return true;
			}
			return false;
		}
		// Update is called once per frame
		void Update ()
		{
			if(GameController.Instance.camPath != null && GameController.Instance.camPath.gameCamera) {
				Vector3 camPos = GameController.Instance.camPath.gameCamera.transform.position;
				Vector3 uiPos = movableTransform.position;
				// Pulls the UI 1.1 units toward the camera and sets its y to 0. The x formula
				// equals camX + (x - camX) * (z - 1.1 - camZ) / (z - camZ), which keeps the same x
				// direction from the camera. Example: camera at x 0, z -10, monster at x 2, z 0
				// gives UI x 2 * 8.9 / 10 = 1.78.
				float newUIGoU = 1.1f;
				uiPos.y = 0f;
				uiPos.z -= newUIGoU;
				uiPos.x = (uiPos.x * (uiPos.z - camPos.z) + camPos.x * newUIGoU) / (uiPos.z + newUIGoU - camPos.z);
				uiObjects.transform.position = uiPos;

				if(enemyName.activeSelf) {
					var pos = GameController.Instance.camPath.gameCamera.WorldToViewportPoint(enemyName.transform.position);

					// The label goes to layer 0 when there is no battle, when the turn is not our
					// team's non-special skill turn, when a dialog, tutorial box or roulette is
					// up, or when battle UI panels are showing, and to layer 13 otherwise. With a
					// cut-in active, the label also goes to layer 0 if it sits below viewport
					// height 0.86.
					if(Ref.Battle() == null
														|| (Ref.Battle() != null && Ref.Battle().model != null && Ref.Battle().model.curTurn != null && Ref.Battle().model.curTurn.info != null && ((Ref.Battle().model.curTurn.info.team != Ref.Battle().model.Mine.team)
														|| (Ref.Battle().model.curTurn.info.type != TurnEnum.Skill) || (Ref.Battle().model.curTurn.info.type == TurnEnum.Skill && Ref.Battle().model.curTurn.info.skillType == SkillTypeEnum.Special)))
														|| (SceneManager.Instance != null && SceneManager.Instance.HasDialog)
														|| (TutorialMessageBox.Instance != null) 
														|| (DialogSwitchRoulette.Instance != null)
														|| (Ref.Battle() != null && Ref.Battle().battleUI != null && (Ref.Battle ().battleUI.turnBattle.canvas.enabled || Ref.Battle ().battleUI.monsterInfo.canvas.enabled || (Ref.Battle ().battleUI.cutIn.gameObject.activeSelf && pos.y < 0.86f)
							                            || (Ref.Battle ().battleUI.enemyRoulette != null && Ref.Battle ().battleUI.enemyRoulette.isBeingShow)))
					) {
						if(enemyName.layer != 0) {
							GameUtil.SetLayer (enemyName, 0);
						}

					} else {
						if(enemyName.layer != 13) {
							GameUtil.SetLayer (enemyName, 13);
						}
					}

					// Horizontal margin in viewport units. Example: at 1920x1080, width is 1136 /
					// 1080 * 1920 ≈ 2019.6 and the margin is (2019.6 - 640) / 4039.1 ≈ 0.34, so
					// the label x is clamped into 0.34 to 0.66.
					float widthScreen = 1136f / (float)Screen.height * (float)Screen.width;
					float rightDistance  =  (widthScreen - 640f) / (widthScreen * 2f);

					if(pos.x < rightDistance || pos.x > 1 - rightDistance) {
						Vector3 endPos = GameController.Instance.camPath.gameCamera.ViewportToWorldPoint(new Vector3(pos.x < rightDistance ? rightDistance : (1 - rightDistance), pos.y, pos.z));
						enemyName.transform.position = new Vector3(endPos.x, enemyName.transform.position.y, enemyName.transform.position.z);
					} else {
						// When the label is inside the band, it first returns home and is clamped
						// again only if home lies outside, so it drifts back once there is room.
						enemyName.transform.localPosition = enemyNamePos;
						pos = GameController.Instance.camPath.gameCamera.WorldToViewportPoint(enemyName.transform.position);
						if(pos.x < rightDistance || pos.x > 1 - rightDistance) {
							Vector3 endPos = GameController.Instance.camPath.gameCamera.ViewportToWorldPoint(new Vector3(pos.x < rightDistance ? rightDistance : (1 - rightDistance), pos.y, pos.z));
							enemyName.transform.position = new Vector3(endPos.x, enemyName.transform.position.y, enemyName.transform.position.z);
						}
					}
				}

			}
			// timeStatus is set back to 3 each time it runs out, so after the first
			// UpdateIconStatus the pages keep rotating. Example with 6 icons: slots show 0 to 3; 3
			// seconds later they show 4 and 5 with two slots hidden; then the pages wrap to 0.
			if(timeStatus > 0) {
				timeStatus -= Time.deltaTime;
				if (timeStatus <= 0)
				{
					timeStatus = 3f;

					for (int index = 0; index < 4; index++) {
						int realIndex = index + indexStatus;
						if (currentSprite.Count <= realIndex || currentSprite[realIndex] == null) {
							listImgStatus[index].gameObject.SetActive(false);
							listImgStatus[index].sprite = null;
						} else {
							listImgStatus[index].gameObject.SetActive(true);
							listImgStatus[index].sprite = currentSprite[realIndex];
						}
					}
					if (indexStatus + 4 < currentSprite.Count)
						indexStatus = indexStatus + 4;
					else
						indexStatus = 0;
				}
			}
		}


		/// <summary>
		/// Attack depth is 4 units nearer the camera (lower z) than the enemy the camera targets;
		/// this relies on GetCameraTargetEnemy returning a monster.
		/// </summary>
		float GetEnemyAttackingPosZ ()
		{
			if(GameController.Instance != null) {				//Hack fix!!!
				GameMonster enemy = GameController.Instance.GetCameraTargetEnemy();
				float enemyZPos = enemy.transform.position.z;
				return enemyZPos - 4f;
			}
			return 0f;
		}

		/// <summary>
		/// Focus point with its z replaced by the attack depth; gives Vector3.zero when focus is
		/// unset.
		/// </summary>
		public Vector3 GetTargetPositionToFocus ()
		{
			if (focus != null) {		//Hack fix!!!
				Vector3 pos = focus.position;
				pos.z = GetEnemyAttackingPosZ ();
				return pos; 
			}
			return Vector3.zero;
		}

		/// <summary>
		/// Camera sits 6.4 * zoomFactor behind the target, raised by distance * tan(rotationX
		/// degrees). Example: zoom 1 and rotation 0 give an offset of (0, 0, -6.4).
		/// </summary>
		Vector3 GetCameraPositionToFocus (float zoomFactor, float rotationX = 0f)
		{
			float distance 		= zoomFactor * 3.2f * 2f;
			return GetTargetPositionToFocus() + new Vector3(0f, distance * Mathf.Tan(rotationX * Mathf.PI/180), -distance);
		}

		/// <summary>
		/// Turns on only the object whose index equals the attribute's numeric value; a value
		/// outside the array turns them all off.
		/// </summary>
		public void UpdateAttribute (AttributeTypeEnum attribute)
		{
			for (int i = 0; i < attributeObj.Length; i++)
			{
				if (i == (int)attribute)
					attributeObj[i].SetActive(true);
				else {
					attributeObj[i].SetActive(false);
				}
			}
		}

		public void Reset (bool boss)
		{
			isBoss = boss;
			isAlive = true;
		}

		/// <summary>
		/// The coroutine runs on mono, which defaults to this, so its lifetime follows that host.
		/// The name label is sized to the text's preferred width plus 40. For objects named "E1" or
		/// "E3", the label's pivot is set to its left or right edge.
		/// </summary>
		public void Setup (SkeletonDataAsset dataAsset = null, MonoBehaviour mono = null, string assetBundleId = null, string nameEnemy = null, AppData.UserMonster userMonster = null)
		{
			if (mono == null)
				mono = this;

			AssetBundleId = assetBundleId;
			userMonsterChar = userMonster;
			if (nameEnemy != null) {
				enemyNameText.text = nameEnemy;
				nameLenght = enemyNameText.preferredWidth + 40f;
				enemyName.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(nameLenght, enemyName.transform.GetComponent<RectTransform>().sizeDelta.y);

				if(gameObject.name == "E1") {
					enemyName.transform.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
				} else if(gameObject.name == "E3") {
					enemyName.transform.GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
				}
			}
			mono.StartCoroutine (SetupInternal (dataAsset));
		}

		/// <summary>
		/// Frames between steps let the reset skeleton and destroyed clones settle before the code
		/// reads bones and slots. Without an awakened user monster, a skeleton lacking a
		/// "customshadow" bone gets a cloned shadow, while one that has the bone tints that slot
		/// white at alpha 0.8. For an awakened user monster, that slot is made transparent and no
		/// clone is kept.
		/// </summary>
		private IEnumerator SetupInternal (SkeletonDataAsset dataAsset)
		{
			skeleton.skeletonDataAsset = dataAsset;
			skeleton.Reset();
			skeleton.customShaderName = "Spine/Skeleton";
			yield return null;
				
			if (dataAsset != null) {
				// Any previous shadow is removed before a new one may be created, so repeated
				// Setup calls do not stack shadows.
				if (skeletonClone != null) {
					GameUtil.DestroyObj (skeletonClone, false);
					yield return null;
				}

				if (userMonsterChar == null || (userMonsterChar != null && userMonsterChar.Awake == 0)) {
					Bone boneName = skeleton.Skeleton.FindBone ("customshadow");
					skeletonClone = null;
					if (boneName == null) {
						skeletonClone = Instantiate (skeleton.gameObject, skeleton.transform.position, skeleton.transform.rotation);
					} else {
						Slot child = skeleton.Skeleton.FindSlot ("customshadow");
						if (child != null) {
							child.SetColor (new Color (1f, 1f, 1f, 0.8f));
						}
					}
					yield return null;

					// Setup skeleton Clone for shadow
					if (skeletonClone != null) {
						SpineColor cloneSpineColor = skeletonClone.GetComponent<SpineColor> ();
						if (cloneSpineColor != null) {
							cloneSpineColor.fadeColor = Color.black;
						} else {
							SkeletonAnimation sa = GetComponent<SkeletonAnimation> ();
					
							if (sa != null && sa.skeleton != null) {
								sa.skeleton.A		= Color.black.a;
								sa.skeleton.B		= Color.black.b;
								sa.skeleton.R		= Color.black.r;
								sa.skeleton.G		= Color.black.g;
							}

						}
						// The shadow is parented to movableTransform so it moves with the monster,
						// placed 0.2 behind it, tilted 80 degrees to lie flat, and drawn at
						// sorting order -1.
						skeletonClone.transform.SetParent (movableTransform);
						skeletonClone.transform.position = new Vector3 (movableTransform.position.x, movableTransform.position.y, movableTransform.position.z + 0.2f);
						skeletonClone.transform.localEulerAngles = new Vector3 (80, 0, 0);
						skeletonClone.transform.localScale = new Vector3 (1, 1, 1);
						skeletonClone.GetComponent<MeshRenderer> ().enabled = false;
					
						skeletonClone.GetComponent<MeshRenderer> ().sortingOrder = -1;
					}
				} 
			}
			if (userMonsterChar != null && userMonsterChar.Awake > 0) {
				Bone boneName = skeleton.Skeleton.FindBone ("customshadow");
				skeletonClone = null;
				if (boneName != null) {
					Slot child = skeleton.Skeleton.FindSlot ("customshadow");
					if (child != null) {
						child.SetColor (new Color (1f, 1f, 1f, 0f));
					}
				}
			}
			yield return null;
			// Anchors are shown only when a skeleton asset was given.
			attackEffect.gameObject.SetActive (dataAsset != null);
			topRight.gameObject.SetActive (dataAsset != null);
		}

		/// <summary>
		/// Run at the end of wAppearEffect. It shows the shadow clone with the main skeleton's
		/// material, switches every material to the shadow shader and sets the colour to black at
		/// alpha 0.8. It does nothing without a clone.
		/// </summary>
		public void ActiveShadow ()
		{
			if (skeletonClone != null) {
				MeshRenderer mesh = skeletonClone.GetComponent<MeshRenderer> ();
				SkeletonAnimation sa = skeletonClone.GetComponent<SkeletonAnimation> ();
				mesh.enabled = true;
				sa.isClone = true;
				mesh.material = skeleton.GetComponent<MeshRenderer> ().material;
				sa.skeleton.SetColor (Color.black);
				sa.skeleton.A = 1f;
				mesh.material.shader = Shader.Find ("Cylefen/SkeletonShadow");
				foreach (Material mat in mesh.materials) {
					mat.shader = Shader.Find ("Cylefen/SkeletonShadow");
					mat.SetColor ("_Color", new Color (0f, 0f, 0f, 0.8f));
				}
			}
		}

		/// <summary>
		/// Callers can wait GetDieTime() for the whole sequence; isAlive turns false at once, so
		/// Appear is ignored from then on.
		/// </summary>
		public void Die ()
		{
			if (isBoss)
				SoundManager._Instance.PlaySFX(SoundTypeEnum.BOSS_DIE, null, true);
			else
				SoundManager._Instance.PlaySFX(SoundTypeEnum.ENEMY_DIE, null, true);
			isAlive = false;
			GameController.Instance.TargetDie (this);
			StartCoroutine (wDieEffect ());
			EventNotifier<TutorialEvent>.Inst.Notify("ENEMY_DIE_EFFECT");
		}

		public void Revive ()
		{
			isAlive = true;
		}

		/// <summary>
		/// The effect flag and the sound flag are passed on to wAppearEffect.
		/// </summary>
		public void Appear (float delay = 0f, bool isEffect = true, bool playSound = true)
		{
			if (isAlive)
				StartCoroutine (wAppearEffect (delay, isEffect, playSound));
		}


		// move up down
		public void MoveUpDown(bool isUp, float delayTime = 0f)
		{
			if (isUp)
				StartCoroutine (wMoveUp(delayTime));
			else 
				StartCoroutine (wMoveDown(delayTime));
		}

		/// <summary>
		/// Moves toward the camera to the attack depth in 0.15 seconds, while the camera moves to
		/// focus over the same time.
		/// </summary>
		IEnumerator wMoveUp(float delayTime = 0f)
		{
			if (delayTime > 0f)
				yield return new WaitForSeconds(delayTime);
			
			Vector3 attackingPos = movableTransform.position;
			attackingPos.z = GetEnemyAttackingPosZ();

			float timeMove = 0.15f;
			LeanTween.move (movableTransform.gameObject, attackingPos, timeMove).setEase (LeanTweenType.linear);
			GameController.Instance.camPath.MoveToFocus(GetTargetPositionToFocus(), GetCameraPositionToFocus(1f, GameController.Instance.camPath.gameCamera.transform.eulerAngles.x), 1f, timeMove);

			yield return null;
		}

		public void ShowAttackPow()
		{
			StartCoroutine(wShowAttackPow());
		}

		/// <summary>
		/// Hides the idle aura and spawns the attack aura next to it for 3 seconds; wMoveDown turns
		/// the idle aura back on.
		/// </summary>
		IEnumerator wShowAttackPow()
		{
			float duration							= 3f;
			idlePow.SetActive(false);
			if(attackPowPrefab != null)
			{
				GameObject attackPowClone			= Instantiate(attackPowPrefab);
				attackPowClone.transform.SetParent(idlePow.transform.parent);
				attackPowClone.transform.localPosition = Vector3.zero;
				attackPowClone.SetActive(true);

				Destroy(attackPowClone, duration);
			}
			yield return new WaitForSeconds(duration);
		}

		IEnumerator wMoveDown(float delayTime = 0f)
		{
			if (delayTime > 0f) {
				yield return new WaitForSeconds (delayTime);
			}

			idlePow.SetActive(true);

			float timeMove = 0.15f;
			// Returns to this object's own root position, the rest spot for movableTransform.
			LeanTween.move (movableTransform.gameObject, transform.position, timeMove).setEase (LeanTweenType.linear);

			yield return new WaitForSeconds (timeMove);
		}

		public void BeAttack (float delayTime = 0f)
		{
			StartCoroutine (wBeAttack (delayTime));
		}

		/// <summary>
		/// Flashes red three times in 0.7 seconds. The fractional part of timer / 0.233 gives a
		/// triangle wave from 1 through 0 back to 1, so the colour goes white, red, white each
		/// cycle and ends white when timer is 0.
		/// </summary>
		IEnumerator wBeAttack (float delayTime)
		{
			yield return new WaitForSeconds (delayTime);

			float duration = 0.7f;
			int times = 3;
			float timer = duration;

			while (timer > 0f) {
				timer -= Time.deltaTime;
				if (timer < 0f)
					timer = 0f;
				float t = timer/(duration/times);
				t -= (int)t;
				t = Mathf.Abs ((t - 0.5f)*2);

				SpineColor spineColor = skeleton.GetComponent<SpineColor> ();
				if (spineColor != null) {
					spineColor.fadeColor = Color.Lerp (Color.red, Color.white, t);
				}

				yield return null;
			}
		}

		/// <summary>
		/// Fade time: 1.5 seconds for a boss, 0.5 for a normal enemy. The after-die wait is 3 or 1
		/// seconds, so GetDieTime gives 4.5 or 1.5 seconds.
		/// </summary>
		public float GetBeforeDieTime () {
			return isBoss ? 1.5f : 0.5f;
		}

		private float GetAfterDieTime () {
			return isBoss ? 3f : 1f;
		}

		public float GetDieTime () {
			return GetBeforeDieTime() + GetAfterDieTime();
		}

		IEnumerator wDieEffect (bool updateFocusMonster=false)
		{
			// Removes the awakening auras that wAppearEffect added under AwakeEffectTransfrom.
			foreach (Transform auraTf in AwakeEffectTransfrom) {
				GameObject.Destroy (auraTf.gameObject);
			}
			yield return null;

			GameObject dieEff_ = isBoss? bossDieEffect : enemyDieEffect;

			// The death effect is cloned beside its template, which stays unused for later deaths;
			// the clone is destroyed after the after-die wait.
			GameObject effectClone = Instantiate (dieEff_);
			effectClone.transform.SetParent (dieEff_.transform.parent);
			effectClone.transform.localPosition = dieEff_.transform.localPosition;

			yield return null;

			effectClone.SetActive (true);
			
			uiObjects.gameObject.SetActive (false);
			
			float duration = GetBeforeDieTime();
			float timer = duration;
			
			while (timer > 0f) {
				timer -= Time.deltaTime;
				// t falls from 1 to 0, fading the skeleton from white to clear.
				float t = timer>0 ? timer/duration : 0f;
				
				SpineColor spineColor = skeleton.GetComponent<SpineColor> ();
				if (spineColor != null) {
					spineColor.fadeColor = Color.Lerp (Color.clear, Color.white, t);
				}
				
				yield return null;
			}

			AfterDie();
			yield return new WaitForSeconds (GetAfterDieTime());
			
			GameUtil.DestroyObj (effectClone, false);
		}

		/// <summary>
		/// Hides the UI, the skeleton and the shadow, and clears the fade colour; wDieEffect calls
		/// it after the fade.
		/// </summary>
		public void AfterDie()
		{
			uiObjects.gameObject.SetActive (false);
			skeleton.GetComponent<MeshRenderer> ().enabled = false;
			SpineColor spineColor = skeleton.GetComponent<SpineColor> ();
			if (spineColor != null) {
				spineColor.fadeColor = Color.clear;
			}

			if(skeletonClone) {
				MeshRenderer mesh = skeletonClone.GetComponent<MeshRenderer> ();
				mesh.enabled = false;
			}
		}

		/// <summary>
		/// Order: wait for the delay, play the sound, spawn the appear effect, wait 0.5 seconds,
		/// show the skeleton and place focus at half of topRight's scaled height, fade in over 1
		/// second, turn on the shadow and UI, wait 1 second, then remove the effect, move the name
		/// label and attach any awakening aura.
		/// </summary>
		IEnumerator wAppearEffect (float delayAppear, bool isEffect = true, bool playSound = true)
		{
			yield return new WaitForSeconds (delayAppear);

			if (playSound)
				SoundManager._Instance.PlaySFX(SoundTypeEnum.ENEMY_APPEAR, null, false);

			GameObject effectClone = null;
			if (isEffect) {
				yield return null;
				effectClone = Instantiate (appearEffect);
				effectClone.transform.SetParent (appearEffect.transform.parent);
				effectClone.transform.localPosition = appearEffect.transform.localPosition;
				effectClone.transform.localRotation = appearEffect.transform.localRotation;
				yield return null;
				effectClone.SetActive (true);
			}
			yield return new WaitForSeconds (0.5f);
			//set monster start
			if (skeleton != null) {
				skeleton.GetComponent<MeshRenderer> ().enabled = true;
				skeleton.transform.localScale = topRight.transform.localScale;

				skeleton.customShaderName = "Spine/Skeleton";
			}
			focus.localPosition = new Vector3 (0, topRight.localPosition.y * topRight.localScale.y / 2, 0);
			//set monster end
			float duration = 1f;
			float timer = duration;

			if (isEffect) {
				while (timer > 0f) {
					timer -= Time.deltaTime;
					// t rises from 0 to 1, fading from clear to white.
					float t = timer > 0 ? (1f - timer / duration) : 1f;

					if (skeleton != null) {
						SpineColor spineColor = skeleton.GetComponent<SpineColor> ();
						if (spineColor != null) {
							spineColor.fadeColor = Color.Lerp (Color.clear, Color.white, t);
						}
					}
					yield return null;
				}
			} else {
				if (skeleton != null) {
					SpineColor spineColor = skeleton.GetComponent<SpineColor> ();
					if (spineColor != null) {
						spineColor.fadeColor = Color.white;
					}
				}
				// Without the effect, the skeleton snaps to white but the same 1 second passes, so
				// the total time matches the faded path.
				yield return new WaitForSeconds (duration);
			}

			ActiveShadow ();
			uiObjects.gameObject.SetActive (true);

			// Materials are handed to AssetBundleManager only when DeviceHelper reports low
			// memory.
			if (!DeviceHelper.IsDeviceMemoryOK ()) {
				if (skeleton != null) {
					AssetBundleManager.Instance.CacheMaterial (skeleton.GetComponent<MeshRenderer> ().material);
				}
				if (skeletonClone != null) {
					AssetBundleManager.Instance.CacheMaterial (skeletonClone.GetComponent<MeshRenderer> ().material);
				}
			}

			yield return new WaitForSeconds (1f);
			if (effectClone) {
				GameUtil.DestroyObj (effectClone, false);
			}
			yield return null;
			if (skeleton != null && enemyName != null && GameController.Instance.camPath != null && GameController.Instance.camPath.gameCamera != null) {
				// The label is moved to the top of the skeleton's render bounds, keeping its x.
				enemyName.transform.position = new Vector3(enemyName.transform.position.x, skeleton.GetComponent<MeshRenderer>().bounds.max.y, skeleton.GetComponent<MeshRenderer>().bounds.max.z);
			}

			// Any aura prefab is loaded async and parented under AwakeEffectTransfrom at zero
			// position and rotation with unit scale, and is drawn on layer 0.
			string AwakeEffect = SF.Get<AwakeService> ().GetEffectAwake (userMonsterChar, true);
			if (!string.IsNullOrEmpty (AwakeEffect)) {
				AssetBundleManager.Instance.LoadPrefab (AwakeEffect, (GameObject go) => {
					if (go != null) {
						var effect = Instantiate (go);
						GameUtil.SetLayer (effect, 0);
						effect.transform.SetParent (AwakeEffectTransfrom);
						effect.transform.localPosition = new Vector3 (0, 0, 0);
						effect.transform.localScale = Vector3.one;
						effect.transform.eulerAngles = Vector3.zero;
					}
				});
			}
		}

		/// <summary>
		/// Does nothing during the tutorial. For "E1" and "E3" the label is shifted to local x -180
		/// and 200, and for "E2" it is scaled to 0.7. Its height is capped at viewport 0.9, and
		/// that position becomes enemyNamePos for Update.
		/// </summary>
		public void PickTarget (bool isPick, bool isShowName = false)
		{
			if (TutorialService.IsTutorial ())
				return;
			targetArrow.gameObject.SetActive (isPick);
			enemyName.SetActive (isPick);
			if (isPick && skeleton != null && enemyName != null && GameController.Instance.camPath != null && GameController.Instance.camPath.gameCamera != null) {
				enemyName.transform.position = new Vector3 (enemyName.transform.position.x, skeleton.GetComponent<MeshRenderer> ().bounds.max.y, skeleton.GetComponent<MeshRenderer> ().bounds.max.z);
				if (gameObject.name == "E1") {
					enemyName.transform.GetComponent<RectTransform> ().localPosition = new Vector3 (-180, enemyName.transform.GetComponent<RectTransform> ().localPosition.y, enemyName.transform.GetComponent<RectTransform> ().localPosition.z);
				} else if (gameObject.name == "E3") {
					enemyName.transform.GetComponent<RectTransform> ().localPosition = new Vector3 (200f, enemyName.transform.GetComponent<RectTransform> ().localPosition.y, enemyName.transform.GetComponent<RectTransform> ().localPosition.z);
				} else if (gameObject.name == "E2") {
					enemyName.transform.GetComponent<RectTransform> ().localScale = new Vector3 (0.7f, 0.7f, 0.7f);
				}

				var pos = GameController.Instance.camPath.gameCamera.WorldToViewportPoint (enemyName.transform.position);
				float redPosInViewPort = 0.9f;
				if (pos.y > redPosInViewPort) {
					Vector3 endPos = GameController.Instance.camPath.gameCamera.ViewportToWorldPoint (new Vector3 (pos.x, redPosInViewPort, pos.z));
					enemyName.transform.position = new Vector3 (enemyName.transform.position.x, endPos.y, enemyName.transform.position.z);
				}
				enemyNamePos = enemyName.transform.localPosition;

				CanvasGroup c = enemyName.GetComponent<CanvasGroup> ();
				if (c != null) {
					c.alpha = 1;
					// Cancelling earlier tweens lets a repeat pick restart the fade. The label
					// stays for 2 seconds, fades over 0.3 seconds, then turns off.
					LeanTween.cancel (enemyName);
					LeanTween.alphaCanvas (c, 0, 0.3f).setDelay (2f).setOnComplete (() => {
						enemyName.SetActive (false);
					});
				}
			}
		}

		/// <summary>
		/// Returns the first child's name, which SetIdlePow sets to the prefab name; returns null
		/// when there is no aura.
		/// </summary>
		public string GetIdlePowName()
		{
			if (idlePow.transform.childCount > 0)
				return idlePow.transform.GetChild(0).name;

			return null;
		}

		/// <summary>
		/// Clears the old aura; a null prefab just leaves it empty. The prefab needs an
		/// NcAutoDestruct in its children, which is turned off, and duplicator counts are set to 0
		/// so the aura stays as one copy.
		/// </summary>
		public void SetIdlePow(GameObject prefab = null)
		{
			Transform trans 						= idlePow.transform;
			for (int index = 0; index < trans.childCount; index++)
			{
				Transform child						= trans.GetChild(index);
				GameUtil.DestroyObj(child.gameObject, false);
			}

			if (prefab == null) {
				return;
			}

			GameObject pow							= Instantiate(prefab);
			NcAutoDestruct des						= pow.GetComponentInChildren<NcAutoDestruct>();
			des.enabled								= false;

			NcDuplicator[] listDuplicator			= pow.GetComponentsInChildren<NcDuplicator>(true);
			foreach (NcDuplicator duplicator in listDuplicator)
				duplicator.m_nDuplicateCount		= 0;

			pow.name								= prefab.name;
			pow.transform.SetParent(trans);
			pow.transform.localPosition				= Vector3.zero;
			pow.SetActive(true);
		}

		public string GetAttackPowName()
		{
			return attackPowPrefab == null ? null : attackPowPrefab.name;
		}

		public void SetAttackPow(GameObject prefab = null)
		{	
			attackPowPrefab							= prefab;
		}

		/// <summary>
		/// Shows a pooled number at the attack effect point; nothing happens if the pool is not
		/// loaded or has no free entry.
		/// </summary>
		public void DamageEffect (long damage, DamageScale damageScale, bool isCritical, bool isFever)
		{
			if (damagePool == null)
				return;
			DamageEffect damageEffect = damagePool.FindOne ();
			if (damageEffect != null) {
				damageEffect.Active (GetAttackEffectTransform ().position, damage, damageScale, true, isCritical, isFever, false);
			}
		}

		public void Buff(BuffType buffType)
		{
			Utils.Buff(buffEffect, buffType);
		}

		public void DeBuff(BuffType buffType)
		{
			Utils.Debuff(deBuffEffect, buffType);
		}

		[ContextMenu("DropReward")]
		void Test ()
		{
			BattleUIControl battle = FindObjectOfType<BattleUIControl> ();
			CommonObj.Reward reward = new CommonObj.Reward ();
			reward.RewardType = RewardTypeEnum.GOLD;
			reward.Num = 30;
			reward.MonsterId = "1001";
			battle.DropReward (reward, this);
		}

		public void StarEffect(bool show)
		{
			Utils.ActiveObject(starEffect, show);
		}

		/// <summary>
		/// The text starts at local zero and scale 0.75, then rises 200 and grows to scale 1 over 1
		/// second; it is hidden after 2 seconds.
		/// </summary>
		public void HpUpEffect(string number, bool showEffect)
		{
			if (showEffect && hpUpEffect != null)
			{
				hpUpEffect.Enabled(0f);
			}
			if (hpUpText != null)
			{
				Utils.ActiveObject(hpUpText.gameObject, true);
				hpUpText.transform.localPosition = Vector3.zero;
				hpUpText.text = number;
				hpUpText.transform.localScale = .75f * Vector3.one;
				Utils.TweenPosition(hpUpText.gameObject, new Vector3(0f, 200f, 0f), 1f, LeanTweenType.easeOutExpo);
				Utils.TweenScale(hpUpText.gameObject, Vector3.one, 1f, LeanTweenType.easeOutBack);

				Run.After(2f, () =>
				{
					Utils.ActiveObject(hpUpText.gameObject, false);
				}).AddTo();
			}
		}

		/// <summary>
		/// Returns 1.5, the clone's lifetime, which does not include the delay.
		/// </summary>
		public float ShowMissText(float delayTime = 0f) {

			Run.After(delayTime, () =>
			{
				GameObject missEffect = Instantiate(missText);
				RectTransform arrestedRect = missEffect.transform as RectTransform;
				arrestedRect.SetParent(missText.transform.parent);
				arrestedRect.localPosition = missText.transform.localPosition;
				arrestedRect.localScale = missText.transform.localScale;

				missEffect.SetActive(true);
				LeanTween.moveLocalY(missEffect, 300f, 0.5f);
				Destroy(missEffect, 1.5f);
			}).AddTo();

			return 1.5f;
		}

		/// <summary>
		/// Only poisoned, burned, sleep, haste and slip have effects; other states and indexes past
		/// the list's end show nothing. It returns 1.5 in every case.
		/// </summary>
		public float ShowBadStatusType2(float delayTime = 0f, StatusTypeEnum badState = StatusTypeEnum.NONE) {
			Run.After(delayTime, () =>
			{
				int effectIndex = -1;
				switch (badState)
				{
					case StatusTypeEnum.POISONED:
						effectIndex = 0;
						break;
					case StatusTypeEnum.BURNED:
						effectIndex = 1;
						break;
					case StatusTypeEnum.SLEEP:
						effectIndex = 2;
						break;
					case StatusTypeEnum.HASTE:
						effectIndex = 3;
						break;
					case StatusTypeEnum.SLIP:
						effectIndex = 4;
						break;
				}

				if (effectIndex != -1 && effectIndex < listEffectBadStatusType2.Count) {
					listEffectBadStatusType2[effectIndex].EnableImmediately(0f);
				}
			}).AddTo();

			return 1.5f;
		}

		/// <summary>
		/// Shrinks moveableObject to half size and pushes it 4 units back in local z over 0.25
		/// seconds, then hides it. The appear effect is spawned halfway through, at 0.125 seconds.
		/// Returns 1.5.
		/// </summary>
		public float EffectDisAppear()
		{
			float duration = 0.25f;
			moveableObject.SetActive(true);
			moveableObject.transform.localScale = Vector3.one;
			moveableObject.transform.localPosition = Vector3.zero;
			LeanTween.scale(moveableObject, 0.5f * Vector3.one, duration).setEase(LeanTweenType.easeOutQuart);
			LeanTween.moveLocalZ(moveableObject, 4f, duration).setEase(LeanTweenType.easeOutQuart).setOnComplete(() => {
				moveableObject.SetActive(false);
			});
			Run.After(duration/2f, () => {
				GameObject effect= Instantiate(effectAppear);
				effect.transform.SetParent(effectAppear.transform.parent);
				effect.transform.localPosition = effectAppear.transform.localPosition;
				effect.transform.localRotation = effectAppear.transform.localRotation;
				effect.SetActive(true);
			});

			return 1.5f;
		}

		[ContextMenu("TestBuff")]
		void TestBuff () {
			Buff(BuffType.ATK);
			Run.After(3f, () => {
				Buff(BuffType.DEF);
				Run.After(3f, () => {
					Buff(BuffType.SPD);
					Run.After(3f, () => {
						Buff(BuffType.CRIT);
					});
				});
			});
		}

		[ContextMenu("TestDebuff")]
		void TestDebuff () {
			DeBuff(BuffType.ATK);
			Run.After(3f, () => {
				DeBuff(BuffType.DEF);
				Run.After(3f, () => {
					DeBuff(BuffType.SPD);
					Run.After(3f, () => {
						DeBuff(BuffType.CRIT);
					});
				});
			});
		}
	}

}
