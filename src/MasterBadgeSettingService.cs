/*
 * Returns the stored badge setting, or a new default MasterBadgeSetting when none exists, so
 * callers never receive null.
 */
using AppData;

public class MasterBadgeSettingService : DomainService<MasterBadgeSetting>
{
    public MasterBadgeSettingService()
    {

    }

    public static MasterBadgeSetting GetSetting()
    {
        var setting = CRUDFactory.GetCRUDByModel<MasterBadgeSetting>().FindOne();
        if (setting == null)
        {
            setting = new MasterBadgeSetting();
        }

        return setting;
    }
}
