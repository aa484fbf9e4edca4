/*
 * Controls a roulette panel. Awake instantiates the items prefab under itemCanvas, and Show slides
 * the panel in or out, refreshing items from the battle model when it shows. ResetGauge lifts the
 * panel out of its parent while the coop gauges reset, then restores it and calls back. Battle
 * must be set before Show(true) or ResetGauge runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	public class EnemyRouletteControl : MonoBehaviour
	{
		public BattleControl Battle { get; set; }

		public Transform rouleteRoot = null;
		public System.Action OnStopAction = null;

		CharacterControl charControl = null;
		public RouletteItemCtrs itemControl = null;

		public Transform itemCanvas;
		public AttachSound gaugeResetSound;
		public bool isBeingShow = false;

		void Awake()
		{
			var itemsControl = Utils.AddChild("Battle/Prefabs/ItemsControl", itemCanvas);
			itemControl = itemsControl.GetComponent<RouletteItemCtrs>();
		}

		public void Show(bool iShow = true)
		{
			// The panel is hidden by shifting it 700 units right, not by deactivating it.
			Vector3 position = iShow ? Vector3.zero : Vector3.right * 700f;
			transform.localPosition = position;
			isBeingShow = iShow;

			if (iShow)
            {
				ShowItems(Battle.model, () => { });
			}
		}

		public void ShowItems(Battle model, System.Action onShowItem)
		{
			itemControl.CheckRouletteItems(model, onShowItem);
		}

		public void SelectItem(RouletteItemResult item)
		{
			itemControl.SelectItem(item);
		}

		public void ResetGauge(Action onFinish)
		{
			// Gets the team control for the enemy team of Mine's team.
			TeamControl playerTeamCtrl = TeamExt.TeamOf(Battle.teams, Battle.Mine.team.EnemyTeam());

			Transform saveParent = transform.parent;
			Vector3 savePosition = transform.localPosition;
			// The panel moves up to its grandparent and takes the old parent's y, so it stays at
			// the same height with x and z at zero.
			transform.SetParent(saveParent.parent);
			transform.localPosition = new Vector3(0.0f, saveParent.localPosition.y, 0.0f);
			// ResetGauges returns its animation length; with 1.0 returned, the restore and
			// onFinish run 1.5s later.
			float time = playerTeamCtrl.coopPower.ResetGauges() + 0.5f;
			if (gaugeResetSound != null)
            {
				gaugeResetSound.Play(false);
            }

			RunUtils.AddTo(Run.After(time, () =>
			{
				transform.SetParent(saveParent);
				transform.localPosition = savePosition;
				onFinish();
			}));
		}

		public void HideItem()
		{
			itemControl.Show(false);
		}
	}
}
