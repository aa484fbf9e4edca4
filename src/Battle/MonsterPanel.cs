using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppData;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	/// <summary>
	/// The lower panel of the battle screen: the four member monsters (their slots), the drop
	/// counters (gold, other items, monsters below and from rarity 4), the menu, help and leave
	/// buttons, the stamps members send, the continue countdown, and the blue/red colouring that
	/// follows whose roulette is running.
	/// </summary>
	public class MonsterPanel : MonoBehaviour
	{
		// Player monsters on the panel, and the slots they are placed in.
		public const int MONSTER_SLOTS = 4;
		// Drop counters: 0 other items, 1 monsters below rarity 4, 2 monsters of rarity 4 or more.
		public const int DROP_SLOTS = 3;
		// Seconds a stamp stays over its member's monster.
		public const float STAMP_TIME = 2f;

		public BattleControl Battle;
		public List<CharacterControl> monsterItems = new List<CharacterControl>();
		public List<Transform> monsterItemsPos = new List<Transform>();
		public List<Transform> dropItems = new List<Transform>();
		public List<GameObject> blueObjects = new List<GameObject>();
		public List<GameObject> redObjects = new List<GameObject>();
		public List<Image> stampImages = new List<Image>();

		public AttachPrefab coolDownPref;
		public GameObject menuBtn;
		public GameObject helpBtn;
		public GameObject leaveBtn;
		public Canvas canvasBtnStamp;
		public GraphicRaycaster raycaster;

		public UnityEngine.UI.Text goldNumber;
		public UnityEngine.UI.Text dropOtherNumber;
		public UnityEngine.UI.Text dropMonster3Number;
		public UnityEngine.UI.Text dropMonster4Number;

		public bool isInMission4;
		public bool isStampCoop;

		bool isLockMenu;
		bool isMenuOn;
		bool isVisible = true;
		int defaultStampOrder;
		List<UserStamp> stamps = new List<UserStamp>();
		readonly List<Run> stampRuns = new List<Run>();

		void Awake()
		{
			// A panel without its slots gets plain ones, so the monsters and drops always have a
			// place.
			while (monsterItemsPos.Count < MONSTER_SLOTS)
			{
				monsterItemsPos.Add(Utils.CreateObject(transform).transform);
			}
			while (dropItems.Count < DROP_SLOTS)
			{
				dropItems.Add(Utils.CreateObject(transform).transform);
			}
			if (canvasBtnStamp != null)
			{
				defaultStampOrder = canvasBtnStamp.sortingOrder;
			}
		}

		#region Monsters

		/// <summary>
		/// HP left of the local player's monsters, 0 to 1.
		/// </summary>
		public float GetMonsterHPPercent()
		{
			long cur = 0;
			long max = 0;
			foreach (CharacterControl c in monsterItems)
			{
				if (c == null || c.Player == null || !c.Player.IsMine)
				{
					continue;
				}
				cur += Math.Max(0L, c.CurrentHP);
				max += c.MaxHP;
			}
			return max <= 0 ? 0f : (float)cur / max;
		}

		/// <summary>
		/// The special skill gauges of the monsters on (while no special skill plays) or off.
		/// </summary>
		public void SpecialSkillOnOff(bool isOn)
		{
			foreach (CharacterControl c in monsterItems)
			{
				if (c != null && c.monsterPanelItem != null)
				{
					c.monsterPanelItem.SpecialSkillOnOff(isOn);
				}
			}
		}

		/// <summary>
		/// Red while another member's (or the enemy's) roulette runs, blue while the local one's.
		/// </summary>
		public void SetRed(bool isRed)
		{
			blueObjects.ForEach(o => Utils.ActiveObject(o, !isRed));
			redObjects.ForEach(o => Utils.ActiveObject(o, isRed));
		}

		#endregion

		#region Visibility and buttons

		public void SetVisible(bool visible)
		{
			isVisible = visible;
			transform.localScale = visible ? Vector3.one : Vector3.zero;
		}

		public void ShowIfNot()
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
			if (!isVisible)
			{
				SetVisible(true);
			}
		}

		public void EnableClick(bool enable)
		{
			if (raycaster != null)
			{
				raycaster.enabled = enable;
			}
		}

		public void ShowLeave(bool show)
		{
			Utils.ActiveObject(leaveBtn, show);
		}

		public void HideButtons()
		{
			Utils.ActiveObject(menuBtn, false);
			Utils.ActiveObject(helpBtn, false);
			Utils.ActiveObject(leaveBtn, false);
		}

		/// <summary>
		/// While locked the menu does not open (end of battle, a summon playing).
		/// </summary>
		public void LockMenu(bool isLock)
		{
			isLockMenu = isLock;
			if (menuBtn != null)
			{
				Button button = menuBtn.GetComponent<Button>();
				if (button != null)
				{
					button.interactable = !isLock;
				}
			}
		}

		/// <summary>
		/// Opens the battle menu, unless locked or already open.
		/// </summary>
		public void OnMenu()
		{
			if (isLockMenu || isMenuOn)
			{
				return;
			}
			isMenuOn = true;
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MENU_BATTLE,
				DialogContext.CreateCallBacks(new BaseContext.Callback(o => { MenuOff(); Battle.OnLeaveBattle(); }), new BaseContext.Callback(o => { MenuOff(); })));
		}

		public void MenuOff()
		{
			isMenuOn = false;
		}

		/// <summary>
		/// The stamp buttons drawn above the end-of-battle layers (order), or back at their own
		/// order (no argument).
		/// </summary>
		public void FixLayerBtnStamp(int order = -1)
		{
			if (canvasBtnStamp != null)
			{
				canvasBtnStamp.sortingOrder = order >= 0 ? order : defaultStampOrder;
			}
		}

		#endregion

		#region Give up

		/// <summary>
		/// The whole party gives up (the host, or the last member): the battle is lost. In the arena the
		/// give-up ends the match (BattleControl.ArenaGiveUp), which goes on to its result.
		/// </summary>
		public void AllGiveUp()
		{
			if (Battle == null || Battle.model == null)
			{
				return;
			}
			if (Battle.model.IsGachi)
			{
				Battle.ArenaGiveUp();
				return;
			}
			Battle.model.BattleResult.IsGiveUp = true;
			Battle.OnLose(Battle.model.curTurn);
		}

		/// <summary>
		/// This member gives up and leaves the room; the others play on.
		/// </summary>
		public void OnGiveUp()
		{
			if (Battle == null || Battle.model == null)
			{
				return;
			}
			Battle.model.BattleResult.IsGiveUp = true;
			Battle.OnLoseMulti();
		}

		#endregion

		#region Drops

		public void UpdateGoldNumber(int number)
		{
			SetNumber(goldNumber, number);
		}

		public void UpdateDropOtherNumber(int number)
		{
			SetNumber(dropOtherNumber, number);
		}

		public void UpdateDropMonster3Number(int number)
		{
			SetNumber(dropMonster3Number, number);
		}

		public void UpdateDropMonster4Number(int number)
		{
			SetNumber(dropMonster4Number, number);
		}

		static void SetNumber(UnityEngine.UI.Text text, int number)
		{
			if (text != null)
			{
				text.text = string.Format("{0:#,0}", number);
			}
		}

		#endregion

		#region Stamps

		/// <summary>
		/// The local player's stamp set, in the order of their positions.
		/// </summary>
		public void LoadStamp()
		{
			stamps = SF.Get<StampService>().GetEditedStamp() ?? new List<UserStamp>();
		}

		/// <summary>
		/// The stamp button: opens the stamp dialog, whose stamps are shown over the local player's
		/// monster and sent to the other members (InitStamp), or on its guild tab sent to the guild chat.
		/// </summary>
		public void OnStamp()
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_STAMP_MULTI);
		}

		public UserStamp GetStampAtPosition(int position)
		{
			UserStamp stamp = stamps.FirstOrDefault(s => s.StampPosition == position);
			return stamp ?? SF.Get<StampService>().GetStampByPosition(position);
		}

		/// <summary>
		/// Shows the stamp over the monster in slot index; a stamp of the local player's own
		/// monster is sent to the other members.
		/// </summary>
		public void InitStamp(int index, string stampId, bool isCoop)
		{
			ShowStamp(index, stampId, isCoop);
			if (Battle != null && Battle.model != null && Battle.IsMode(false, true, false) && index >= 0 && index < monsterItems.Count
				&& monsterItems[index] != null && monsterItems[index].Player != null && monsterItems[index].Player.IsMine)
			{
				Battle.multi.networkView.RpcOther(StampForMulti, StampBytes(index, stampId, isCoop));
			}
		}

		/// <summary>
		/// A stamp another member sent: slot (4 bytes), coop flag (1 byte), then the stamp id.
		/// </summary>
		public void StampForMulti(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 5)
			{
				return;
			}
			int index = BitConverter.ToInt32(bytes, 0);
			bool isCoop = bytes[4] != 0;
			string stampId = Encoding.UTF8.GetString(bytes, 5, bytes.Length - 5);
			ShowStamp(index, stampId, isCoop);
		}

		static byte[] StampBytes(int index, string stampId, bool isCoop)
		{
			List<byte> bytes = new List<byte>(BitConverter.GetBytes(index));
			bytes.Add((byte)(isCoop ? 1 : 0));
			bytes.AddRange(Encoding.UTF8.GetBytes(stampId ?? string.Empty));
			return bytes.ToArray();
		}

		void ShowStamp(int index, string stampId, bool isCoop)
		{
			isStampCoop = isCoop;
			MasterStamp stamp = CRUDFactory.GetCRUDByModel<MasterStamp>().FindById(stampId);
			if (stamp == null || index < 0)
			{
				return;
			}
			while (stampImages.Count <= index)
			{
				Transform parent = index < monsterItemsPos.Count ? monsterItemsPos[stampImages.Count < monsterItemsPos.Count ? stampImages.Count : 0] : transform;
				GameObject go = Utils.CreateObject(parent);
				stampImages.Add(go.AddComponent<Image>());
			}
			Image image = stampImages[index];
			if (image == null)
			{
				return;
			}
			TextureManager.Instance.LoadResourceToSprite(stamp.IconId, sprite =>
			{
				if (image != null)
				{
					image.sprite = sprite;
				}
			});
			Utils.ActiveObject(image.gameObject, true);
			while (stampRuns.Count <= index)
			{
				stampRuns.Add(null);
			}
			RunUtils.AbortSafe(stampRuns[index]);
			stampRuns[index] = RunUtils.AddTo(Run.After(STAMP_TIME, () =>
			{
				if (image != null)
				{
					Utils.ActiveObject(image.gameObject, false);
				}
			}));
		}

		#endregion
	}
}
