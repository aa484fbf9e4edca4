/// <summary>
/// Callback indexes of OK/Cancel dialogs: OK is the first callback. The second callback is
/// Cancel in confirm dialogs and Detail in the update dialog, whose second button opens details.
/// </summary>
public enum DialogButtonTypeEnum
{
    OK = 0,
    Cancel = 1,
    Detail = 1,
}
