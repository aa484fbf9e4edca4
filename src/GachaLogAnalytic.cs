/*
 * Gathers one gacha play before it is sent. AddGachaItem and AddEntityInfo append entries to two
 * lists, SetGachaMode picks the mode, and WriteLog packs all of it into one GACHA event through
 * LANBETOLogBuilder. Nothing is reset after WriteLog, so each instance describes one play. Until
 * SetGachaMode gets a non-null argument, the mode stays NORMAL with an empty id and title.
 */
using System.Collections.Generic;
using AppData;
using GarveTec;

/// <summary>
/// Collects one gacha play for the event log: the gachas played, what was paid (diamonds, real
/// money, friend points or nothing) and the mode (normal, campaign, package, step-up), then sends
/// it as one GACHA event.
/// </summary>
public class GachaLogAnalytic
{
    const string GACHA_EVENT_NAME = "GACHA";

    private readonly List<object> gachaItems = new List<object>();
    private readonly List<object> entities = new List<object>();
    private string gachaMode = "NORMAL";
    private string gachaModeId = string.Empty;
    private string gachaModeTitle = string.Empty;

    public void AddGachaItem(MasterGacha masterGacha, bool isShop, int turn, bool isDiscount = false)
    {
        // A null gacha adds nothing and raises no error.
        if (masterGacha == null)
        {
            return;
        }
        gachaItems.Add(new Dictionary<string, object>
        {
            { "gacha_id", masterGacha.Id },
            { "gacha_type", masterGacha.GachaType.ToString() },
            { "gacha_title", masterGacha.Title },
            { "is_shop", isShop },
            { "turn", turn },
            { "is_discount", isDiscount }
        });
    }

    /// <summary>
    /// With a DiamondSendInfo the diamonds are split into the bought and free parts spent.
    /// </summary>
    public void AddEntityInfo(EntityTypeEnum entityType, long num, DiamondSendInfo diamondSendInfo = null)
    {
        // With diamond info, entityType and num are ignored and only parts above zero are logged.
        // For example, DiamondBought 30 and DiamondFree 0 add a single DIAMOND_BOUGHT entry of 30,
        // and both at zero add nothing.
        if (diamondSendInfo != null)
        {
            if (diamondSendInfo.DiamondBought > 0)
            {
                entities.Add(Entity(EntityTypeEnum.DIAMOND_BOUGHT, diamondSendInfo.DiamondBought));
            }
            if (diamondSendInfo.DiamondFree > 0)
            {
                entities.Add(Entity(EntityTypeEnum.DIAMOND_FREE, diamondSendInfo.DiamondFree));
            }
            return;
        }
        entities.Add(Entity(entityType, num));
    }

    public void SetGachaMode(MasterGachaCampaign gachaCampaign, MasterDiamondPackage diamondPackage = null, MasterGachaStepUp gachaStepUp = null)
    {
        // The arguments are checked in the order campaign, package, step-up, so the first non-null
        // one wins; with all three null, the earlier mode is kept.
        if (gachaCampaign != null)
        {
            gachaMode = "CAMPAIGN";
            gachaModeId = gachaCampaign.Id;
            gachaModeTitle = gachaCampaign.Title;
        }
        else if (diamondPackage != null)
        {
            gachaMode = "PACKAGE";
            gachaModeId = diamondPackage.Id;
            gachaModeTitle = diamondPackage.Title;
        }
        else if (gachaStepUp != null)
        {
            gachaMode = "STEP_UP";
            gachaModeId = gachaStepUp.Id;
            gachaModeTitle = gachaStepUp.Title;
        }
    }

    public void WriteLog()
    {
        LANBETOLogBuilder builder = new LANBETOLogBuilder();
        builder.SetName(GACHA_EVENT_NAME);
        // The lists are handed over as they stand, without a copy here, and are not cleared
        // afterwards, so a second WriteLog would send them again.
        builder.Append("gacha_mode", gachaMode)
            .Append("gacha_mode_id", gachaModeId)
            .Append("gacha_mode_title", gachaModeTitle)
            .Append("gacha_items", gachaItems)
            .Append("entities", entities);
        LANBETOLog.LogEvent(builder);
    }

    /// <summary>
    /// The entity type goes out as the enum member's name, for example DIAMOND_FREE.
    /// </summary>
    private static Dictionary<string, object> Entity(EntityTypeEnum entityType, long num)
    {
        return new Dictionary<string, object>
        {
            { "entity_type", entityType.ToString() },
            { "num", num }
        };
    }
}
