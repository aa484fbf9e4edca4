/*
 * Shows a bot team's name, displayed power and its first three monsters, each with thumbnail,
 * level and max-level flag, through bindable properties. PassParams copies everything from the
 * MasterBotTeam passed as the first argument, and OnClickOk just hides the dialog.
 */
using AppData;
using UI;
using UnityEngine;

public class DialogMasterBotTeamInfoViewModel : DialogContext {

    #region Parameters
    /// <summary>
    /// Kept from PassParams, where it is also the only place it is read.
    /// </summary>
    private AppData.MasterBotTeam _masterBotTeam;

    /// <summary>
    /// Slots 1 to 3 map to MasterBotMonsterList positions 0 to 2.
    /// </summary>
    private string _botImage1;
    private int _botLevel1;
    private bool _bot1Max;
    private string _botImage2;
    private int _botLevel2;
    private bool _bot2Max;
    private string _botImage3;
    private int _botLevel3;
    private bool _bot3Max;
    private string _botName;
    private int _botPower;
    #endregion
    public DialogMasterBotTeamInfoViewModel() {
    }

    #region Properties

    /// <summary>
    /// Each setter notifies under the property's own name, so the bound view refreshes on every
    /// assignment, even with an unchanged value.
    /// </summary>
    public string BotImage1 {
        get {
            return _botImage1;
        }
        set {
            _botImage1 = value;
            this.NotifyProperty("BotImage1", _botImage1);
        }
    }
    public int BotLevel1 {
        get {
            return _botLevel1;
        }
        set {
            _botLevel1 = value;
            this.NotifyProperty("BotLevel1", _botLevel1);
        }
    }

    public bool Bot1Max {
        get {
            return _bot1Max;
        }
        set {
            _bot1Max = value;
            this.NotifyProperty("Bot1Max", _bot1Max);
        }
    }
    public string BotImage2 {
        get {
            return _botImage2;
        }
        set {
            _botImage2 = value;
            this.NotifyProperty("BotImage2", _botImage2);
        }
    }
    public int BotLevel2 {
        get {
            return _botLevel2;
        }
        set {
            _botLevel2 = value;
            this.NotifyProperty("BotLevel2", _botLevel2);
        }
    }

    public bool Bot2Max {
        get {
            return _bot2Max;
        }
        set {
            _bot2Max = value;
            this.NotifyProperty("Bot2Max", _bot2Max);
        }
    }

    public string BotImage3 {
        get {
            return _botImage3;
        }
        set {
            _botImage3 = value;
            this.NotifyProperty("BotImage3", _botImage3);
        }
    }
    public int BotLevel3 {
        get {
            return _botLevel3;
        }
        set {
            _botLevel3 = value;
            this.NotifyProperty("BotLevel3", _botLevel3);
        }
    }
    public bool Bot3Max {
        get {
            return _bot3Max;
        }
        set {
            _bot3Max = value;
            this.NotifyProperty("Bot3Max", _bot3Max);
        }
    }

    public string BotName {
        get {
            return _botName;
        }
        set {
            _botName = value;
            this.NotifyProperty("BotName", _botName);
        }
    }
    public int BotPower {
        get {
            return _botPower;
        }
        set {
            _botPower = value;
            this.NotifyProperty("BotPower", _botPower);
        }
    }

    #endregion

    #region methods

    public override void PassParams(params object[] args) {
        base.PassParams(args);

        // args must be non-null. With no arguments, or a null team, every property keeps its
        // current value.
        if (args.Length >= 1) {
            _masterBotTeam = (MasterBotTeam)args[0];

            if (_masterBotTeam != null) {
                this.BotName = _masterBotTeam.TeamName;
                // Power comes from TeamPowerDisplay as stored, not from a total computed over the
                // monsters.
                this.BotPower = _masterBotTeam.TeamPowerDisplay;

                // Positions 0, 1 and 2 are read without checks, so the list needs at least three
                // entries, each with a MasterMonster, and extra entries are ignored. A max-level
                // monster at level 40 in position 0, for example, gives BotLevel1 40 and Bot1Max
                // true.
                this.BotImage1 = _masterBotTeam.MasterBotMonsterList[0].MasterMonster.ThumbnailImageId;
                this.BotLevel1 =  _masterBotTeam.MasterBotMonsterList[0].Level;
                this.Bot1Max = _masterBotTeam.MasterBotMonsterList[0].IsMaxLevel;

                this.BotImage2 = _masterBotTeam.MasterBotMonsterList[1].MasterMonster.ThumbnailImageId;
                this.BotLevel2 = _masterBotTeam.MasterBotMonsterList[1].Level;
                this.Bot2Max = _masterBotTeam.MasterBotMonsterList[1].IsMaxLevel;

                this.BotImage3 = _masterBotTeam.MasterBotMonsterList[2].MasterMonster.ThumbnailImageId;
                this.BotLevel3 = _masterBotTeam.MasterBotMonsterList[2].Level;
                this.Bot3Max = _masterBotTeam.MasterBotMonsterList[2].IsMaxLevel;

            }
        }
    }

    /// <summary>
    /// Closes without returning a result.
    /// </summary>
    public void OnClickOk() {
        Hide();
    }

    #endregion
}
