/*
 * Captures the area entered and the diamond split spent on entry, and Serialize returns them as a
 * dictionary for the action log.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs entry to a ticket area: paid with a ticket (no diamonds) or with diamonds.
/// </summary>
public class TicketConsumeAction : ActionBase
{
    private string AreaId;
    private string AreaTitle;
    private long DiamondBought;
    private long DiamondFree;

    public TicketConsumeAction(MasterArea area, DiamondSendInfo spend)
    {
        actionType = ActionLogType.TICKET_CONSUME;
        // A null area leaves the id and title null, and a null spend leaves both diamond counts at
        // 0.
        if (area != null)
        {
            AreaId = area.Id;
            AreaTitle = area.Title;
        }
        if (spend != null)
        {
            DiamondBought = spend.DiamondBought;
            DiamondFree = spend.DiamondFree;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        // The keys are fixed, and null values are still written as entries.
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "area_id", AreaId },
            { "area_title", AreaTitle },
            { "diamond_bought", DiamondBought },
            { "diamond_free", DiamondFree },
        };
        return dictRet;
    }
}
