/*
 * Shows one member slot in a room, either an empty placeholder or a filled entry that marks the
 * member's position. Assigning data through the binding interface or the CurMemberInfo property
 * stores it, notifies bindings and then rebuilds the slot's visibility, so the position labels
 * always follow the latest member.
 */
using UnityEngine;

public class EvrarioMemeberController : ModuleContext, IBinding
{
    public SceneEvrarioRoom roomController;

    [SerializeField] PvPData.EvrarioMemberInfo _memberInfo;

    [SerializeField] public GameObject[] PositionLabels;

    [SerializeField] public GameObject empty;

    [SerializeField] public GameObject info;

    public object DataInstance
    {
        get
        {
            return _memberInfo;
        }
        set
        {
            // The cast needs an EvrarioMemberInfo or null; any other type throws
            // InvalidCastException before anything is stored.
            CurMemberInfo = (PvPData.EvrarioMemberInfo)value;
        }
    }

    public PvPData.EvrarioMemberInfo CurMemberInfo
    {
        get
        {
            return _memberInfo;
        }
        set
        {
            _memberInfo = value;
            NotifyProperty("CurMemberInfo", value);

            // Runs after the notification, so bound views see the new data before the label
            // objects are toggled.
            UpdatePosition();
        }
    }

    void UpdatePosition()
    {
        // Check data instance
        if (_memberInfo == null)
        {
            // With no data nothing is toggled, and the slot keeps whatever state it showed last.
            return;
        }

        // Each pass sets empty and info the same way, and only the label states differ from pass
        // to pass.
        for (int i = 0; i < PositionLabels.Length; i++)
        {
            // A null or empty Id counts as an empty slot, so the placeholder shows and all
            // position labels are hidden.
            if (string.IsNullOrEmpty(_memberInfo.Id))
            {
                // Set position for empty member
                info.SetActive(false);
                empty.SetActive(true);
                PositionLabels[i].SetActive(false);
            }
            else
            {
                // Set position for member has information
                empty.SetActive(false);
                info.SetActive(true);
                // Labels count from 1 while the array counts from 0. Position 2 with three labels
                // turns on only PositionLabels[1]. A Position of 0 or one past the array turns on
                // no label.
                PositionLabels[i].SetActive(_memberInfo.Position == i + 1);
            }
        }
    }
}
