/*
 * Bundles a multi type, user area, user stage, ticket flag, killer monster and context value, and
 * carries them through a JSON string. ToDict writes enums as their names and each nested user
 * object as its own serialized string, or an empty string when null. Serialize encodes that
 * dictionary, and Deserialize reads the same keys back. CovertToPassParams flattens the fields
 * into a positional array and sets a retry flag on the shared logic manager.
 */
using System.Collections.Generic;

public class PassParamsMultiRetry
{
    public MultiType MultiType;
    public AppData.UserArea UserArea;
    public AppData.UserStage UserStage;
    public bool IsTicketEvent;
    public AppData.UserMonster KillerMonster;
    public ContextEnum ContextEnum;

    /// <summary>
    /// ContextEnum is not assigned here, so it keeps its type's default value.
    /// </summary>
    public PassParamsMultiRetry()
    {
        MultiType = MultiType.EVERYONE;
        UserArea = null;
        UserStage = null;
        IsTicketEvent = false;
        KillerMonster = null;
    }

    public PassParamsMultiRetry(
        MultiType multiType,
        AppData.UserArea userArea,
        AppData.UserStage userStage,
        bool isTicketEvent,
        AppData.UserMonster killerMonster,
        ContextEnum contextEnum)
    {
        MultiType = multiType;
        UserArea = userArea;
        UserStage = userStage;
        IsTicketEvent = isTicketEvent;
        KillerMonster = killerMonster;
        ContextEnum = contextEnum;
    }

    public string Serialize()
    {
        return MiniJSON.Json.Serialize(ToDict());
    }

    public Dictionary<string, object> ToDict()
    {
        // Nested objects are stored as JSON strings inside this JSON, so they are encoded twice;
        // the empty string for null is what lets Deserialize treat KillerMonster as absent.
        return new Dictionary<string, object>
            {
                { "MultiType", MultiType.ToString() },
                { "UserArea", UserArea != null ? UserArea.Serialize() : string.Empty },
                { "UserStage", UserStage != null ? UserStage.Serialize() : string.Empty },
                { "IsTicketEvent", IsTicketEvent },
                { "KillerMonster", KillerMonster != null ? KillerMonster.Serialize() : string.Empty },
                { "ContextEnum", ContextEnum.ToString() },
            };
    }

    public void Deserialize(string json)
    {
        Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

        // If the text is not a JSON object, every field keeps its current value.
        if (dict != null)
        {
            MultiType = JsonParser.ParseEnumDefault<global::MultiType>(JsonParser.GetString(dict, "MultiType", string.Empty));
            // Area and stage are always rebuilt, even from an empty string, so a null area that
            // was serialized comes back as a new object rather than null.
            UserArea = new AppData.UserArea();
            UserArea.Deserialize(JsonParser.GetString(dict, "UserArea", string.Empty));
            UserStage = new AppData.UserStage();
            UserStage.Deserialize(JsonParser.GetString(dict, "UserStage", string.Empty));
            IsTicketEvent = JsonParser.GetBool(dict, "IsTicketEvent", false);
            string KillerMonsterStr = JsonParser.GetString(dict, "KillerMonster", string.Empty);
            if (!string.IsNullOrEmpty(KillerMonsterStr))
            {
                KillerMonster = new AppData.UserMonster();
                KillerMonster.Deserialize(KillerMonsterStr);
            }
            else
            {
                KillerMonster = null;
            }
            ContextEnum = JsonParser.ParseEnumDefault<ContextEnum>(JsonParser.GetString(dict, "ContextEnum", string.Empty));
        }
    }

    public object[] CovertToPassParams()
    {
        object[] retParam;
        // The array has four entries, or five when the killer monster has a master record;
        // ContextEnum is never included.
        if (KillerMonster == null || KillerMonster.MasterMonster == null)
        {
            retParam = new object[] {
                MultiType,
                UserArea,
                UserStage,
                IsTicketEvent
            };
        }
        else
        {
            retParam = new object[] {
                MultiType,
                UserArea,
                UserStage,
                IsTicketEvent,
                KillerMonster
            };
        }
        // Every call sets this flag on the shared manager, even if the array is only inspected.
        CommonLogicManager.Instance.isRetry = true;
        return retParam;
    }
}
