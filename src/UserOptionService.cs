/*
 * Loads the single stored user-options record, inserting a default record with Id "0" when none is
 * found, and writes edits back under that same Id before requesting a user data sync. Two display
 * toggles are not part of that record: they are read and written as named booleans through
 * Battle.Utils.
 */
using AppData;
using UnityEngine;

public class UserOptionService : DomainService<UserOption>
{
    public UserOptionService()
    {
        fda = CRUDFactory.GetCRUDByModel<UserOption>();
    }

    public override UserOption FindOne()
    {
        return GetUserOption();
    }

    private const string ATTRIBUTE_RELATION = "attribute_relation";
    private const string MULTY_AUTO_CONFIG = "multy_auto_config";
    
    public UserOption GetUserOption()
    {
        UserOption userOption = fda.FindOne();
        // A missing record is created with every alert on except invite-friend and both volumes at
        // 10, then inserted so later calls find it.
        if (userOption == null)
        {
            userOption = new UserOption()
            {
                Id = "0",
                IsAlertFullStamina = true,
                IsAlertEvent = true,
                IsAlertInviteFriend = false,
                IsAlertRentalReturn = true,
                IsAlertArenaStart = true,
                IsNotifyAction = true,
                IsShowChart = true,
                MusicBackground = 10.0f,
                SoundEffect = 10.0f,
            };
            fda.Insert(userOption, null, null);
        }
        return userOption;
    }

    public void SaveUserOption(UserOption userOption)
    {
        if (userOption != null)
        {
            // The Id is forced to "0" so the update targets the one record GetUserOption reads,
            // whatever Id the caller set.
            userOption.Id = "0";
            fda.Update(userOption, null, null);
            UserDataSyncService.InvokeIfNeeded(null);
        }
    }

    public bool ShowAttributeRelation
    {
        get
        {
            return Battle.Utils.GetBool(ATTRIBUTE_RELATION, true);
        }

        set
        {
            Battle.Utils.SetBool(ATTRIBUTE_RELATION, value);
        }
    }

    public bool ShowMultyAutoConfig
    {
        get
        {
            return Battle.Utils.GetBool(MULTY_AUTO_CONFIG, false);
        }

        set
        {
            Battle.Utils.SetBool(MULTY_AUTO_CONFIG, value);
        }
    }
}
