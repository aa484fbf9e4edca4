/*
 * Fills the detailed result screen for the local player's side of a finished battle. PassParams
 * takes the battle and the viewer's team, assigns each connected teammate to the next of three UI
 * slots, fills that slot's name, title, class icon and monster list, and sums all their
 * characters' statistics into team totals. Every property setter raises a change notification
 * under a string name, which is how bound UI picks up the values. BeforeShow and BeforeHide add
 * and remove the escape handler that returns to the previous state.
 */
using System.Collections.Generic;
using Battle;
using Foundation.Databinding.Model;
using UnityEngine;

public class SceneEvrarioDetailResult : SceneContext
{
    private string _playerName1;
    private string _playerName2;
    private string _playerName3;
    private string _playerShogo1;
    private string _playerShogo2;
    private string _classIcon1;
    private string _classIcon2;
    private string _classIcon3;
    private string _playerShogo3;
    private long _totalDamage;
    private long _highestDamage;
    private int _totalRoullet;
    private int _totalMiss;
    private int _totalTurn;

    /// <summary>
    /// Slot roots indexed 0 to 2, in step with the numbered name, title, icon and monster-list
    /// members; PassParams touches indices 0, 1 and 2, so the array needs at least three entries.
    /// </summary>
    public GameObject[] players;
    public ObservableCollection<PvPData.EvrarioMonsterDetail> monsterP1 = new ObservableCollection<PvPData.EvrarioMonsterDetail>();
    public ObservableCollection<PvPData.EvrarioMonsterDetail> monsterP2 = new ObservableCollection<PvPData.EvrarioMonsterDetail>();
    public ObservableCollection<PvPData.EvrarioMonsterDetail> monsterP3 = new ObservableCollection<PvPData.EvrarioMonsterDetail>();
    private Battle.Battle model;

	public SceneEvrarioDetailResult() {
	}

    public string PlayerName1
    {
        get
        {
            return _playerName1;
        }
        set
        {
            _playerName1 = value;
            NotifyProperty("PlayerName1", _playerName1);
        }
    }

    public string PlayerName2
    {
        get
        {
            return _playerName2;
        }
        set
        {
            _playerName2 = value;
            NotifyProperty("PlayerName2", _playerName2);
        }
    }

    public string PlayerName3
    {
        get
        {
            return _playerName3;
        }
        set
        {
            _playerName3 = value;
            NotifyProperty("PlayerName3", _playerName3);
        }
    }

    public string PlayerShogo1
    {
        get
        {
            return _playerShogo1;
        }
        set
        {
            _playerShogo1 = value;
            NotifyProperty("PlayerShogo1", _playerShogo1);
        }
    }

    public string PlayerShogo2
    {
        get
        {
            return _playerShogo2;
        }
        set
        {
            _playerShogo2 = value;
            NotifyProperty("PlayerShogo2", _playerShogo2);
        }
    }

    public string ClassIcon1
    {
        get
        {
            return _classIcon1;
        }
        set
        {
            _classIcon1 = value;
            NotifyProperty("ClassIcon1", _classIcon1);
        }
    }

    public string ClassIcon2
    {
        get
        {
            return _classIcon2;
        }
        set
        {
            _classIcon2 = value;
            NotifyProperty("ClassIcon2", _classIcon2);
        }
    }

    public string ClassIcon3
    {
        get
        {
            return _classIcon3;
        }
        set
        {
            _classIcon3 = value;
            NotifyProperty("ClassIcon3", _classIcon3);
        }
    }

    public string PlayerShogo3
    {
        get
        {
            return _playerShogo3;
        }
        set
        {
            _playerShogo3 = value;
            NotifyProperty("PlayerShogo3", _playerShogo3);
        }
    }

    public long TotalDamage
    {
        get
        {
            return _totalDamage;
        }
        set
        {
            _totalDamage = value;
            NotifyProperty("TotalDamage", value);
        }
    }

    public long HighestDamage
    {
        get
        {
            return _highestDamage;
        }
        set
        {
            _highestDamage = value;
            // The change notification is raised under the name TotalHighestDamage rather than the
            // property name, so bindings must listen for that string.
            NotifyProperty("TotalHighestDamage", value);
        }
    }

    public int TotalRoullet
    {
        get
        {
            return _totalRoullet;
        }
        set
        {
            _totalRoullet = value;
            NotifyProperty("TotalRoullet", value);
        }
    }

    public int TotalMiss
    {
        get
        {
            return _totalMiss;
        }
        set
        {
            _totalMiss = value;
            NotifyProperty("TotalMiss", value);
        }
    }

    public int TotalTurn
        {
        get
        {
            return _totalTurn;
        }
        set
        {
            _totalTurn = value;
            NotifyProperty("TotalTurn", value);
        }
    }

	protected override void Awake()
	{
		base.Awake();
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.NONE;
		}
	}

	public override List<ContextEnum> HideModules()
	{
		return new List<ContextEnum>
		{
			ContextEnum.MODULE_HEADER,
			ContextEnum.MODULE_FOOTER
		};
	}

	public override void PassParams(params object[] args)
	{
        // Totals are zeroed first so that a second call does not add onto a previous battle's
        // figures; each later += goes through the setter and notifies once per character.
        TotalDamage = 0;
        HighestDamage = 0;
        TotalRoullet = 0;
        TotalMiss = 0;
        TotalTurn = 0;
		if (args != null && args.Length > 0)
		{
			model = args[0] as Battle.Battle;
            // When args is non-empty it must hold a Battle at index 0 and a TeamEnum at index 1;
            // the unboxing cast throws if index 1 is missing or holds another type.
            Battle.TeamEnum myTeam = (Battle.TeamEnum)args[1];
            // Counts the teammates shown so far and doubles as the next slot index; players from
            // the other team and disconnected players take no slot.
            int playerSlotIndex = 0;
			foreach (Battle.Player player in model.Players)
			{
                if (!player.IsConnecting) continue;

                if (player.team == myTeam)
                {
                    players[playerSlotIndex].SetActive(true);
                    SetPlayerName(playerSlotIndex, player.Name);
                    SetPlayerShogo(playerSlotIndex, player.Data.Shougou);
                    SetPlayerClass(playerSlotIndex, player.Data.ArenaClassIcon);

                    // The list is cleared before refilling so monsters from an earlier call do not
                    // remain.
                    GetMonsterList(playerSlotIndex).Clear();
                    foreach (Battle.Character character in model.characters)
                    {
                        // Characters are matched to their owner by player id, and the owner's
                        // arena class icon is copied into each detail row.
                        if (character.playerId == player.Id)
                        {
                            GetMonsterList(playerSlotIndex).Add(new PvPData.EvrarioMonsterDetail(character, player.Data.ArenaClassIcon));
                            TotalDamage += character.TotalDamage;
							// This is a sum of each character's highest hit, not the largest
							// single hit: two characters with highest hits 300 and 500 give 800.
							HighestDamage += character.HighestDamage;
                            TotalRoullet += character.TotalCycle;
                            TotalMiss += character.TotalMiss;
                            TotalTurn += character.TotalCycle;
                        }
                    }
					playerSlotIndex++;
                }

			}
			// Slots past the last filled one are hidden; with two connected teammates, slots 0 and
			// 1 are shown and only players[2] is turned off.
			for (int i = playerSlotIndex; i < 3; i++)
			{
				players[i].SetActive(false);
			}
		}
	}

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Paired with the removal in BeforeHide so the handler is attached once per showing.
        BaseRealScene.Instance.OnEscape += OnBack;
    }

    public void SetPlayerName(int index, string name)
    {
        // Indices outside 0 to 2 fall through the switch and change nothing.
        switch(index)
        {
            case 0: PlayerName1 = name; break;
            case 1: PlayerName2 = name; break;
            case 2: PlayerName3 = name; break;
        }
    }

    public void SetPlayerClass(int index, string classId)
    {
        switch(index)
        {
            case 0: ClassIcon1 = classId; break;
            case 1: ClassIcon2 = classId; break;
            case 2: ClassIcon3 = classId; break;
        }
    }

    public void SetPlayerShogo(int index, string shogo)
    {
        switch (index)
        {
            case 0: PlayerShogo1 = shogo; break;
            case 1: PlayerShogo2 = shogo; break;
            case 2: PlayerShogo3 = shogo; break;
        }
    }

    /// <summary>
    /// Maps a slot index to its monster collection; any index other than 0, 1 or 2 returns null.
    /// </summary>
    public ObservableCollection<PvPData.EvrarioMonsterDetail> GetMonsterList(int playerIndex)
    {
        ObservableCollection<PvPData.EvrarioMonsterDetail> list = null;
        switch(playerIndex)
        {
            case 0: list = monsterP1; break;
            case 1: list = monsterP2; break;
            case 2: list = monsterP3; break;
        }
        return list;
    }

    public void OnBack()
    {
        // Returns to whichever state was active before this screen.
        SceneManager.Instance.SwitchBackState();
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        BaseRealScene.Instance.OnEscape -= OnBack;
    }
}
