/*
 * Manages the item markers shown on a battle roulette and the pen animation that sweeps across
 * cooperative power points. Start caches each entry's icon image and builds a pool of up to 24
 * item controls. CheckRouletteItems decides whether the panel is visible and, when the current
 * team has items, starts ShowItems. ShowItems hides the previous controls, takes fresh ones from
 * the pool, binds each result to its type's display data and stores them in currentItemList, which
 * the lookups and the flare effect read. RunPen empties a range of points, then animates a handle
 * that refills them one by one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace Battle {
	public class RouletteItemCtrs : MonoBehaviour {
		const int MAX_ITEM = 24;
		public Transform textRoot;
		public RouletteItemData[] itemData;
		public RouletteItemCtr prefab;
		public GameObject positionHandle;
		public GameObject pen;
		Transform position;
		List<RouletteItemCtr> currentItemList;
		MonoListPool<RouletteItemCtr> listPool;
		void OnDestroy () {
			this.prefab = null;
			// Drops the prefab reference and each entry's sprite references when this object is
			// destroyed.
			this.itemData.ToList ().ForEach ((i) => {
				i.spriteLight = null;
				i.spriteNormal = null;
			});
		}
		// Use this for initialization
		void Start () {
			CommonUtil.ForEach (this.itemData, (RouletteItemData data) => {
				if (data.textEffect!=null) {
					// textIcon is looked up once here from a child named "Icon"; entries without a
					// textEffect keep whatever textIcon they already hold.
					data.textIcon = data.textEffect.transform.Find ("Icon").GetComponent<Image> ();
				}
			});
			this.position = this.positionHandle.transform.Find ("Position");
			// The pool is parented to this transform and sized to MAX_ITEM (24); ShowItems skips a
			// result whenever FindOne returns null.
			this.listPool = new MonoListPool<RouletteItemCtr> (this.prefab, this.transform, MAX_ITEM);
		}
		RouletteItemData GetDataByType (ItemTypeEnum itemType) {
			// Falls back to the first entry when no later entry matches, which is why the loop
			// starts at 1; a type found nowhere returns itemData[0].
			var data = this.itemData [0];
			for (int i = 1; i < this.itemData.Length; i++) {
				if (this.itemData [i].itemType == itemType) {
					data = this.itemData [i];
					break;
				}
			}
			return data;
		}
		RouletteItemCtr GetItemByIndex (RouletteItemResult item) {
			RouletteItemCtr data = null;
			if (this.currentItemList != null && item != null) {
				// Returns the first shown control whose IsSelected accepts the result, or null
				// when the list has not been built yet or item is null.
				data = this.currentItemList.FirstOrDefault ((i) => i.IsSelected (item));
			}
			return data;
		}
		public void SelectItem (RouletteItemResult item) {
			var data = GetItemByIndex (item);
			if (data != null) {
				data.SelectEffect ();
			}
		}
		public void Show (bool show) {
			// Hides by moving the panel 10000 units along x instead of deactivating the
			// GameObject.
			this.transform.localPosition = new Vector3 (show ? 0 : 10000, 0, 0);
		}

		public void CheckRouletteItems(Battle model, Action onShowItem) {
			bool hasSleepStatus =  model.curTurn.character.HasSleepStatus();
			// Items are hidden on a Fever turn or while the current character has sleep status;
			// otherwise they appear only when the current team has at least one item.
			if(model.curTurn.info.type == TurnEnum.Fever || hasSleepStatus)
			{
				Show(false);
			}
			else 
			{

				var itemList = Utils.GetCurTeamItems(model);
				if(itemList != null && itemList.Count > 0)
				{
					Show(true);
					StartCoroutine(this.ShowItems(itemList, onShowItem));
					
				}
				else
				{
					Show(false);
				}
			}
		}

		IEnumerator ShowItems (List<RouletteItemResult> itemList, Action finish) {
			// Each yield return null spreads the work over separate frames: positioning, hiding
			// old controls, hiding text effects, then building the new list.
			yield return null;
			var battle = Ref.Battle ();
			// The text root sits at y 150 on the local team's turn and at y 110 on the other
			// team's.
			if (battle.model.curTurn.info.team == battle.MyTeam()) {
				this.textRoot.localPosition = new Vector3 (0, 150, 0);
			} else {
				this.textRoot.localPosition = new Vector3 (0, 110, 0);
			}
			if (currentItemList != null) {
				foreach (var item in currentItemList) {
					item.Hide ();
				}
			}
			yield return null;
			foreach (var item in itemData) {
				Utils.ActiveObject (item.textEffect, false);
			}
			yield return null;
			// The list is replaced, not cleared, so lookups made during the frames above still see
			// the old controls.
			this.currentItemList = new List<RouletteItemCtr> ();
			foreach (var item in itemList) {
				var itemCtr = listPool.FindOne();
				if (itemCtr != null) {
					itemCtr.InitData(item, this.GetDataByType (item.Item));
					itemCtr.Show ();
					currentItemList.Add (itemCtr);
				}
			}
			yield return null;
			ActionUtils.Exec (finish);
		}

		[ContextMenu ("show all flare")]
		public void ShowAllEffectFlare () {
			if (this.gameObject.activeSelf) {
				if (this.currentItemList != null && this.currentItemList.Count > 0) {
					// Each shown item flares 0.025 s after the previous one; four shown items
					// start at 0, 0.025, 0.05 and 0.075 s.
					var delay = 0f;
					foreach (var item in this.currentItemList) {
						if (item.IsShow) {
							var _item = item;
							RunUtils.AddTo (Run.After (delay, () => {
								_item.EffectFlare ();
							}));
							delay+=0.025f;
						}
					}
				}
			}
		}

		public RouletteItemCtr GetFirstItem(ItemTypeEnum itemType) {
			if (this.currentItemList != null) {
				foreach (var item in this.currentItemList) {
					if (item.itemType == itemType) {
						return item;
					}
				}
			}
			return null;
		}

		public RouletteItemCtr GetMinIndexItem (ItemTypeEnum itemType) {
			RouletteItemCtr itemResult = null;
			// Starting at int.MaxValue lets the first match always win; the strict comparison
			// keeps the earlier item on ties.
			var minIndex = int.MaxValue;
			if (this.currentItemList != null) {
				foreach (var item in this.currentItemList) {
					if (item.itemType == itemType && item.itemResult.RoulettePointIdx < minIndex) {
						minIndex = item.itemResult.RoulettePointIdx;
						itemResult = item;
					}
				}
			}
			return itemResult;
		}
		public RouletteItemCtr GetItemByIndex (int index) {
			RouletteItemCtr itemResult = null;
			if (this.currentItemList != null) {
				foreach (var item in this.currentItemList) {
					if (item.itemResult.RoulettePointIdx == index) {
						itemResult = item;
						break;
					}
				}
			}
			return itemResult;
		}

		public void RunPen (int from, int count, TeamControl team, Action onfinish) {
			this.pen.SetActive (true);
			// The pen moves downward from `from` over `count` points: from 11 with count 6 gives
			// to 6, and from 2 with count 6 is clamped to 0.
			var to = from - count + 1;
			if (to < 0) {
				to = 0;
			}
			for (int i = from; i >= to; i--) {
				// Every point in the range is emptied first so Fill can mark each one again as the
				// animation passes it.
				team.coopPower.Fill (i, false);
			}
			var fromAngle = Utils.PointToAngle(from);
			var toAngle = Utils.PointToAngle(to);
			var delay = .2f;
			// Duration is 0.2 s per requested point, so 6 points take 1.2 s even when the range
			// was clamped shorter.
			var timer = count * delay;
			var finish = false;
			Run.Lerp (timer, (float t) => {
				this.positionHandle.transform.localEulerAngles = new Vector3 (0, 0, Mathf.LerpAngle (fromAngle, toAngle, t));
				this.pen.transform.position = this.position.position;
				// Rounds the interpolated point so each frame fills the point nearest the pen.
				var index = Mathf.RoundToInt (Mathf.Lerp (from, to, t));
				this.Fill (team, index);
				// The finish flag keeps onfinish from running more than once if t is at or above 1
				// on several frames.
				if (t >= 1 && !finish) {
					finish = true;
					this.pen.SetActive (false);
					onfinish.Invoke ();
				};
			});
		}

		[ContextMenu ("test pen")]
		public void TestPen () {
			Show (true);
			this.RunPen (11, 6, Ref.Battle ().teams [1], () => { });
		}
		/// <summary>
		/// Marks point i as filled in both the team data and the coopPower display; i must be a
		/// valid index into coopFilled.
		/// </summary>
		void Fill (TeamControl team, int i) {
			team.team.coopFilled [i] = true;
			team.coopPower.Fill (i, true);
		}
	}
}
