/*
 * Fills a team's result screen from a finished battle. PassParams takes the battle and a team, and
 * places the team's connected players into up to three display slots. For each slot it sets the
 * bound name, title and monster list, and adds each character's stats to the team totals. The
 * three slot-indexed helpers send an index from 0 to 2 to the matching property or collection, so
 * slot order follows the order of model.Players. While the screen is shown, the escape key steps
 * back to the previous scene state, and that hook is removed on hide.
 */
using System.Collections.Generic;
using Foundation.Databinding.Model;
using PvPData;
using Battle;

public class SceneArenaDetailResult : SceneContext
{
	/// <summary>
	/// Slot roots, one per player. PassParams activates one per matching player in order and
	/// deactivates the rest up to index 2, so at least three entries are expected.
	/// </summary>
	public UnityEngine.GameObject[] players;

	/// <summary>
	/// Monster lists per slot, reached through GetMonsterList by slot index. PassParams clears each
	/// list before refilling it, so entries from an earlier result do not remain.
	/// </summary>
	public ObservableCollection<EvrarioMonsterDetail> monsterP1 = new ObservableCollection<EvrarioMonsterDetail> ();
	public ObservableCollection<EvrarioMonsterDetail> monsterP2 = new ObservableCollection<EvrarioMonsterDetail> ();
	public ObservableCollection<EvrarioMonsterDetail> monsterP3 = new ObservableCollection<EvrarioMonsterDetail> ();

	private string _playerName1;
	public string PlayerName1 {
		get {	return _playerName1;	}
		set {
			_playerName1 = value;
			NotifyProperty("PlayerName1", _playerName1);
		}
	}

	private string _playerName2;
	public string PlayerName2 {
		get {	return _playerName2;	}
		set {
			_playerName2 = value;
			NotifyProperty("PlayerName2", _playerName2);
		}
	}

	private string _playerName3;
	public string PlayerName3 {
		get {	return _playerName3;	}
		set {
			_playerName3 = value;
			NotifyProperty("PlayerName3", _playerName3);
		}
	}

	private string _playerShogo1;
	public string PlayerShogo1 {
		get {	return _playerShogo1;	}
		set {
			_playerShogo1 = value;
			NotifyProperty("PlayerShogo1", _playerShogo1);
		}
	}

	private string _playerShogo2;
	public string PlayerShogo2 {
		get {	return _playerShogo2;	}
		set {
			_playerShogo2 = value;
			NotifyProperty("PlayerShogo2", _playerShogo2);
		}
	}

	private string _playerShogo3;
	public string PlayerShogo3 {
		get {	return _playerShogo3;	}
		set {
			_playerShogo3 = value;
			NotifyProperty("PlayerShogo3", _playerShogo3);
		}
	}

	private long _highestDamage;
	public long HighestDamage {
		get {	return _highestDamage;	 }
		set {
			_highestDamage = value;
			NotifyProperty("HighestDamage", value);
		}
	}
	//チーム単位ダメージ
	private long _totalDamage;
	public long TotalDamage {
		get {	return _totalDamage;	 }
		set {
			_totalDamage = value;
			NotifyProperty("TotalDamage", value);
		}
	}
	private int _totalRoullet;
	public int TotalRoullet {
		get {	return _totalRoullet;	 }
		set {
			_totalRoullet = value;
			NotifyProperty("TotalRoullet", value);
		}
	}
	//ミス数
	private int _totalMiss;
	public int TotalMiss {
		get {	return _totalMiss;	 }
		set {
			_totalMiss = value;
			NotifyProperty("TotalMiss", value);
		}
	}

	private int _totalTurn;
	public int TotalTurn {
		get {	return _totalTurn;	}
		set {
			_totalTurn = value;
			NotifyProperty("TotalTurn", value);
		}
	}

	private Battle.Battle model;

	protected override void Awake ()
	{
		base.Awake ();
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
		return new List<ContextEnum> {
			ContextEnum.MODULE_HEADER,
			ContextEnum.MODULE_FOOTER
		};
	}

	public override void PassParams(params object[] args)
	{
		// Totals are reset before accumulation because the view model can be reused across
		// results. HighestDamage is reset as well, so it reflects only the current result.
		HighestDamage = 0;
		TotalDamage = 0;
		TotalRoullet = 0;
		TotalMiss = 0;
		TotalTurn = 0;
		if(args!=null && args.Length>0){

			// args[0] is the battle and args[1] is the team whose players are shown.
			model = args [0] as Battle.Battle;
			TeamEnum team = (TeamEnum)args [1];

			int index = 0;
			// index advances only for connected players on the requested team. For example, if
			// connected players A (other team), B and C (both on the team) appear in that order, B
			// fills slot 0, C fills slot 1 and slot 2 is hidden below.
			foreach (Player p in model.Players) {
				if (p.IsConnecting) {
					if(p.team == team){
						players[index].SetActive(true);
						SetPlayerName(index,p.Name);
						SetPlayerShogo(index,p.Data.Shougou);
						GetMonsterList(index).Clear();
						foreach (Character c in model.characters) {
							//自PlayerのCharacterのみ
							if (c.playerId == p.Id) {
								GetMonsterList(index).Add (new EvrarioMonsterDetail (c,p.Data.ArenaClassIcon));
								// HighestDamage keeps the maximum over every character of every
								// shown player, not a sum.
								if(c.HighestDamage > HighestDamage){
									HighestDamage = c.HighestDamage;
								}
								// The roulette and turn counts both add each character's
								// TotalCycle.
								TotalRoullet += c.TotalCycle;
								TotalMiss += c.TotalMiss;
								TotalTurn += c.TotalCycle;
							}
						}
						index ++;
					}
				}
			}
			// Team damage is taken from the battle's arena result, not from the per-character
			// loop.
			TotalDamage = model.ArenaResult.TotalDamage;

			//未使用プレイヤー欄は非表示に
			for (int i = index; i < 3; i++) {
				players [i].SetActive(false);
			}
		}
	}

	public override void BeforeShow ()
	{
		base.BeforeShow ();
		// Subscribed here and unsubscribed in BeforeHide, so each show and hide pair leaves one
		// handler.
		BaseRealScene.Instance.OnEscape += OnBack;
	}

	/// <summary>
	/// Indexes outside 0 to 2 match no case and change nothing.
	/// </summary>
	public void SetPlayerName(int index,string name){
		switch (index) {
		case 0:
			PlayerName1 = name;
			break;
		case 1:
			PlayerName2 = name;
			break;
		case 2:
			PlayerName3 = name;
			break;
		}
	}

	public void SetPlayerShogo(int index,string shogo){
		switch (index) {
		case 0:
			PlayerShogo1 = shogo;
			break;
		case 1:
			PlayerShogo2 = shogo;
			break;
		case 2:
			PlayerShogo3 = shogo;
			break;
		}
	}

	/// <summary>
	/// Returns null for an index outside 0 to 2, so callers must keep to the three slots.
	/// </summary>
	public ObservableCollection<EvrarioMonsterDetail> GetMonsterList(int playerIndex){
		ObservableCollection<EvrarioMonsterDetail> list = null;
		switch (playerIndex) {
		case 0:
			list = monsterP1;
			break;
		case 1:
			list = monsterP2;
			break;
		case 2:
			list = monsterP3;
			break;
		}
		return list;
	}

	public void OnBack()
	{
		SceneManager.Instance.SwitchBackState();  
	}

	public override void BeforeHide ()
	{
		base.BeforeHide ();
		BaseRealScene.Instance.OnEscape -= OnBack;
	}
}
