/*
 * Backs the notification settings screen with the user's option record. BeforeShow loads the
 * record and clears the change flag. Each setter writes straight into that record, marks it
 * changed and notifies the view. AfterHide saves the record only if some setter ran while the
 * screen was open.
 */
using UnityEngine;

/// <summary>
/// Notification settings (SCENE_OPTION_NOTIFY): the local push alerts that SceneManager schedules
/// on pause (full stamina, events, friend invites, rental returns, arena start). Stored when the
/// screen closes, if any changed.
/// </summary>
public class SceneOptionNotifyViewModel : SceneContext
{
    /// <summary>
    /// Null until BeforeShow runs, or when the option service has no record.
    /// </summary>
    private AppData.UserOption uOption;
    /// <summary>
    /// Set by any setter, even one that writes the value already there, so toggling a switch off
    /// and back on still saves.
    /// </summary>
    private bool _isChanged;

    public SceneOptionNotifyViewModel()
    {
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MENU;
        }
    }

    /// <summary>
    /// Reads false when there is no record. The setters then do nothing at all: no change mark and
    /// no notification.
    /// </summary>
    public bool IsAlertFullStamina
    {
        get { return uOption != null && uOption.IsAlertFullStamina; }
        set { if (uOption != null) { uOption.IsAlertFullStamina = value; _isChanged = true; NotifyProperty("IsAlertFullStamina", value); } }
    }

    public bool IsAlertEvent
    {
        get { return uOption != null && uOption.IsAlertEvent; }
        set { if (uOption != null) { uOption.IsAlertEvent = value; _isChanged = true; NotifyProperty("IsAlertEvent", value); } }
    }

    public bool IsAlertInviteFriend
    {
        get { return uOption != null && uOption.IsAlertInviteFriend; }
        set { if (uOption != null) { uOption.IsAlertInviteFriend = value; _isChanged = true; NotifyProperty("IsAlertInviteFriend", value); } }
    }

    public bool IsAlertRentalReturn
    {
        get { return uOption != null && uOption.IsAlertRentalReturn; }
        set { if (uOption != null) { uOption.IsAlertRentalReturn = value; _isChanged = true; NotifyProperty("IsAlertRentalReturn", value); } }
    }

    public bool IsAlertArenaStart
    {
        get { return uOption != null && uOption.IsAlertArenaStart; }
        set { if (uOption != null) { uOption.IsAlertArenaStart = value; _isChanged = true; NotifyProperty("IsAlertArenaStart", value); } }
    }

    /// <summary>
    /// The record is fetched again each time the screen opens, so edits made elsewhere are picked
    /// up, and the flag starts clear.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        uOption = SF.Get<UserOptionService>().GetUserOption();
        _isChanged = false;
    }

    /// <summary>
    /// Nothing is saved when no setter ran or when there is no record.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        if (uOption != null && _isChanged)
        {
            SF.Get<UserOptionService>().SaveUserOption(uOption);
        }
    }
}
