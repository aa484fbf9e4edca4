/*
 * Applies one data-change instruction, given as a parsed JSON dictionary, to the local stores.
 * UpdateUserData reads the model name, id, action and field values. It then either runs the id as
 * a raw SQL statement (CUSTOM) or dispatches to the generic ProcessAction<T> for the matching
 * model type. ProcessAction<T> updates, inserts, deletes or rewrites rows through the CRUD object
 * for that type, and MergeFields lays the supplied values over a stored record. Failures are
 * logged and never thrown to the caller.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using AppData;
using BriteLix;

public class ChangeUserDataForTest : DomainService<UserInfo>, IService
{
    public ChangeUserDataForTest()
    {
    }

    public void Init()
    {
    }

    /// <summary>
    /// NONE matches no case in ProcessAction&lt;T&gt;, so a request with it changes nothing; CUSTOM
    /// makes modelId carry a SQL statement.
    /// </summary>
    enum Action
    {
        NONE,
        UPDATE,
        DELETE,
        INSERT,
        SYNC_TABLE,
        CUSTOM
    }

    public void UpdateUserData(Dictionary<string, object> data)
    {
        // Trimmed so surrounding whitespace does not make the model name miss every case of the
        // switch below.
        string model = JsonParser.GetString(data, "model", string.Empty).Trim();
        string modelId = JsonParser.GetString(data, "modelId", string.Empty);
        string type = JsonParser.GetString(data, "action", string.Empty);
        Action action = JsonParser.ParseEnum<Action>(type, Action.NONE);

        Dictionary<string, object> fields = JsonParser.GetDict(data, "fields");

        Logger.LogMe(string.Format("Model {0}, Id {1}, type {2}", model, modelId,type));

        try
        {
            // CUSTOM bypasses the model switch: modelId is executed as SQL, and model only decides
            // the flag passed to the database lookup.
            if (action == Action.CUSTOM)
            {
                ProcessAction(modelId, model);
                return;
            }

            // Names must match exactly; a name not listed falls through with no action and no log
            // beyond the line above.
            switch (model)
            {
                case "UserAccount":
                    ProcessAction<UserAccount>(modelId, action, fields);
                    break;
                case "UserFriend":
                    ProcessAction<UserFriend>(modelId, action, fields);
                    break;
                case "UserArea":
                    ProcessAction<UserArea>(modelId, action, fields);
                    break;
                case "UserBoughtDiamondHistory":
                    ProcessAction<UserBoughtDiamondHistory>(modelId, action, fields);
                    break;
                case "UserDiamondReceipt":
                    ProcessAction<UserDiamondReceipt>(modelId, action, fields);
                    break;
                case "UserDimension":
                    ProcessAction<UserDimension>(modelId, action, fields);
                    break;
                case "UserGift":
                    ProcessAction<UserGift>(modelId, action, fields);
                    break;
                case "UserInfo":
                    ProcessAction<UserInfo>(modelId, action, fields);
                    break;
                case "UserMonster":
                    ProcessAction<UserMonster>(modelId, action, fields);
                    break;
                case "UserNews":
                    ProcessAction<UserNews>(modelId, action, fields);
                    break;
                case "UserTeam":
                    ProcessAction<UserTeam>(modelId, action, fields);
                    break;
                case "UserMission":
                    ProcessAction<UserMission>(modelId, action, fields);
                    break;
                case "UserStage":
                    ProcessAction<UserStage>(modelId, action, fields);
                    break;
                case "UserMaterial":
                    ProcessAction<UserMaterial>(modelId, action, fields);
                    break;
                case "UserQuestTicket":
                    ProcessAction<UserQuestTicket>(modelId, action, fields);
                    break;
                case "UserInfoCommon":
                    ProcessAction<UserInfoCommon>(modelId, action, fields);
                    break;
                case "UserSkillJewel":
                    ProcessAction<UserSkillJewel>(modelId, action, fields);
                    break;
                case "UserOption":
                    ProcessAction<UserOption>(modelId, action, fields);
                    break;
                case "UserMonsterCollection":
                    ProcessAction<UserMonsterCollection>(modelId, action, fields);
                    break;
                case "UserSkillJewelCollection":
                    ProcessAction<UserSkillJewelCollection>(modelId, action, fields);
                    break;
                case "UserRental":
                    ProcessAction<UserRental>(modelId, action, fields);
                    break;
                case "UserLease":
                    ProcessAction<UserLease>(modelId, action, fields);
                    break;
                case "UserLoginBonus":
                    ProcessAction<UserLoginBonus>(modelId, action, fields);
                    break;
                case "UserLoginBonusStamp":
                    ProcessAction<UserLoginBonusStamp>(modelId, action, fields);
                    break;
                case "UserAchievement":
                    ProcessAction<UserAchievement>(modelId, action, fields);
                    break;
                case "UserTicketHistory":
                    ProcessAction <UserTicketHistory>(modelId, action, fields);
                    break;
                case "UserStamp":
                    ProcessAction<UserStamp>(modelId, action, fields);
                    break;
                case "UserPassBonus":
                    ProcessAction<UserPassBonus>(modelId, action, fields);
                    break;
            }

        }
        catch (Exception ex)
        {
            // Any exception from lookup, conversion or storage ends the request here, and only its
            // message is logged.
            Logger.LogMe(ex.Message);
        }
    }

    /// <summary>
    /// Copies every entry of fields into objField, adding new keys and overwriting existing ones,
    /// so keys absent from fields keep their stored values.
    /// </summary>
    void MergeFields(Dictionary<string, object> objField, Dictionary<string, object> fields)
    {
        foreach (var item in fields)
        {
            try
            {
                objField[item.Key] = item.Value;
            }
            catch (Exception ex)
            {
                Logger.LogMe(ex.Message);
            }
        }
    }

    void ProcessAction(string sqlQuery, string model)
    {
        // The flag is true only when model is exactly "user"; it is the only input
        // StorageManager.SqlDB receives.
        var crud = StorageManager.SqlDB(model == "user");
        int count = crud.ExecuteNonQuery(sqlQuery);
        Debug.LogError(count);
    }

    /// <summary>
    /// The constraints let one method create T, convert it to and from a dictionary and set its Id,
    /// for every model type listed above.
    /// </summary>
    void ProcessAction<T>(string id, Action action, Dictionary<string, object> fields = null) where T : BaseModel, JsonSerializer, UserModel, new()
    {
        var crud = CRUDFactory.GetCRUDByModel<T>();
        switch (action)
        {
            case Action.UPDATE:
                {
                    var model = crud.FindById(id);
                    // Both a stored record and field values are required; otherwise the update is
                    // skipped and only logged.
                    if (model != null && fields != null)
                    {
                        // Round-trips the record through a dictionary: stored {Level:3, Exp:10}
                        // merged with fields {Exp:50} deserializes to Level 3, Exp 50, then is
                        // saved.
                        var modelDict = model.ToDict();
                        MergeFields(modelDict, fields);
                        model.Deserialize(modelDict);
                        crud.Update(model);
                    }
                    else
                    {
                        Logger.LogMe(string.Format("{0}-{1}-{2}", "Process action update fail", typeof(T).Name, id));
                    }
                }
                break;
            case Action.INSERT:
                {
                    if (fields != null)
                    {
                        var model = new T();
                        model.Deserialize(fields);
                        // Id is assigned after Deserialize, so the modelId argument wins over any
                        // id inside fields.
                        model.Id = id;
                        crud.Insert(model);
                    }
                    else
                    {
                        Logger.LogMe(string.Format("{0}-{1}-{2}", "Process action insert fail", typeof(T).Name, id));
                    }
                }
                break;
            case Action.DELETE:
                // No lookup happens first; the id goes straight to Delete.
                crud.Delete(id);
                break;
            case Action.SYNC_TABLE:
                {
                    // Loads every row and writes each back unchanged between
                    // StorageHelper.Begin(true) and Commit(true); fields is ignored for this
                    // action.
                    var listData = crud.GetListAll();
                    StorageHelper.Begin(true);
                    foreach (var model in listData)
                    {
                        crud.Update(model);
                    }
                    StorageHelper.Commit(true);
                }
                break;
        }       
    }
}
