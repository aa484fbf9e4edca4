/*
 * Binding adapter that receives a StampIconBoxData as DataInstance and passes it to its
 * StampIconViewModel. A null value clears the stored data without updating the view model.
 */
using Foundation.Databinding;
using UnityEngine;

public class StampIconBoxControl : MonoBehaviour, IBinding
{
    private AppData.StampIconBoxData _stampIconBoxData;

    public object DataInstance
    {
        get
        {
            return _stampIconBoxData;
        }
        set
        {
            if (value == null)
            {
                _stampIconBoxData = null;
                return;
            }

            _stampIconBoxData = (AppData.StampIconBoxData)value;
            UpdateData(_stampIconBoxData);
        }
    }
    public StampIconViewModel StampIconViewModel;
    public void UpdateData(AppData.StampIconBoxData stampIcon)
    {
        StampIconViewModel.UpdateData(stampIcon);
    }
}
