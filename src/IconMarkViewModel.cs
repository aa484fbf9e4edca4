/*
 * Binds one mark icon string for a list item and keeps two flags in step with a parent dialog view
 * model. Setting DataInstance or MarkIcon stores the string, asks the dialog whether this icon is
 * the chosen one and whether it equals the guild's current mark, then raises change notifications.
 * DialogGuildChosseMarkViewModel must be assigned before any icon is set, because
 * CheckCurrentChosse reads it on every assignment.
 */
using UnityEngine;
using Foundation.Databinding;

public class IconMarkViewModel : ModuleContext, IBinding
{
    private string _markIcon;
    private bool _isChosse;
    private bool _isCurrentGuldMark;

    public DialogGuildChosseMarkViewModel DialogGuildChosseMarkViewModel;

    public IconMarkViewModel()
    {

    }
    public object DataInstance
    {
        get
        {
            return MarkIcon;
        }

        set
        {
            // A null item becomes an empty string, so the comparisons in CheckCurrentChosse run
            // against an empty value.
            if (value == null)
            {
                MarkIcon = string.Empty;
                return;
            }

            MarkIcon = value.ToString();
        }
    }

    public string MarkIcon
    {
        get
        {
            return _markIcon;
        }

        set
        {
            _markIcon = value;
            // Both flags are recomputed and notified before MarkIcon itself is announced.
            CheckCurrentChosse();
            NotifyProperty("MarkIcon", _markIcon);
        }
    }

    /// <summary>
    /// this property check if user chosse icon this
    /// </summary>
    public bool IsChosse
    {
        get
        {
            return _isChosse;
        }

        set
        {
            _isChosse = value;
            NotifyProperty("IsChosse", _isChosse);
        }
    }

    /// <summary>
    /// this property check if the icon is guild current mark
    /// </summary>
    public bool IsCurrentGuldMark
    {
        get
        {
            return _isCurrentGuldMark;
        }

        set
        {
            _isCurrentGuldMark = value;
            NotifyProperty("IsCurrentGuldMark", _isCurrentGuldMark);
        }
    }

    public void CheckCurrentChosse()
    {
        IsChosse = DialogGuildChosseMarkViewModel.IsCurrentChosse(MarkIcon);
        IsCurrentGuldMark = (MarkIcon == DialogGuildChosseMarkViewModel.currentGuildMark);
    }
}
