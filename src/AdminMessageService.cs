/*
 * Picks which master admin messages to display and remembers which ones were already shown,
 * keeping their ids as JSON under one user preference key. CheckShowMessage keeps messages inside
 * their date window that match the device type and are not yet recorded, then sorts them by
 * numeric id. SaveShowAdminMessage appends an id to the same stored list that
 * GetListShowAdminMessage reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriteLix;
using UnityEngine;
using AppData;

public class AdminMessageService : IService {
    public void Init() { }

    public List<MasterAdminMessage> CheckShowMessage()
    {
        var listAdminMessage = new List<MasterAdminMessage>();
        var listAdmin = CRUDFactory.GetCRUDByModel<MasterAdminMessage>().GetListAll();
        var listIdShowMessage = GetListShowAdminMessage();
        if (listAdmin != null && listAdmin.Count > 0)
        {
            // With no recorded ids, only the date window and device type are checked in the branch
            // below.
            if (listIdShowMessage != null && listIdShowMessage.Count > 0)
            {
                for (int i = 0; i < listAdmin.Count; i++)
                {
                    if (CheckInTimeAdminMessage(listAdmin[i]) && !listIdShowMessage.Contains(listAdmin[i].Id) 
                        && VersionControl.CheckDeviceType(listAdmin[i].DeviceType))
                    {
                        listAdminMessage.Add(listAdmin[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < listAdmin.Count; i++)
                {
                    if (CheckInTimeAdminMessage(listAdmin[i]) && VersionControl.CheckDeviceType(listAdmin[i].DeviceType))
                    {
                        listAdminMessage.Add(listAdmin[i]);
                    }
                }
            }
        }
        if (listAdminMessage != null && listAdminMessage.Count > 0)
        {
            // Ids are parsed as long so that "10" sorts after "9"; an id that is not numeric makes
            // long.Parse throw.
            listAdminMessage = listAdminMessage.OrderBy(admin => long.Parse(admin.Id)).ToList();
        }
        return listAdminMessage;
    }

    public bool CheckInTimeAdminMessage(MasterAdminMessage masterAdminMessage)
    {
        return TimeHelper.InDate(masterAdminMessage.StartDate, masterAdminMessage.EndDate);
    }

    public List<string> GetListShowAdminMessage()
    {
        var listIdShow = new List<string>();
        var adminMessage = new AdminMessage();
        adminMessage.Deserialize(SF.Get<UserPreferenceService>().GetString(GameDefine.ADMIN_MESSAGE));
        // Falls back to an empty list when nothing has been recorded yet.
        if (adminMessage != null && adminMessage.listShowMessage != null)
        {
            // Returns the deserialized list itself, not a copy.
            listIdShow = adminMessage.listShowMessage;
        }

        return listIdShow;

    }

    public void SaveShowAdminMessage(string id)
    {
        var adminMessage = new AdminMessage();
        adminMessage.Deserialize(SF.Get<UserPreferenceService>().GetString(GameDefine.ADMIN_MESSAGE));
        if (adminMessage.listShowMessage == null)
        {
            adminMessage.listShowMessage = new List<string>();
        }
        // Duplicates are not checked, so saving the same id twice stores it twice.
        adminMessage.listShowMessage.Add(id);
        // Writes the whole list back, so the stored JSON grows by one id per call.
        SF.Get<UserPreferenceService>().SetString(GameDefine.ADMIN_MESSAGE, adminMessage.Serialize());
    }

}
