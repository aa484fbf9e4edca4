using UnityEngine;

/// <summary>
/// View model for one gameplay tip; setting MasterTip recomputes IsHaveMonster and requests the tip
/// image.
/// </summary>
public class TipViewModel : ModuleContext
{
	public ClearCacheTip clearCacheTip;

	private AppData.MasterTip _masterTip;

	private bool _isHaveMonster;

	public AppData.MasterTip MasterTip
	{
		get
		{
			return _masterTip;
		}
		set
		{
			_masterTip = value;
			// A monster is shown only when the image id is not valid and a MasterMonster exists; a
			// valid image id always wins over the monster.
			IsHaveMonster = !(ResourceHelper.IsValideId(_masterTip.ImageId) || _masterTip.MasterMonster == null);
			string imageResourceId = _masterTip.ImageResourceId;
			if (!string.IsNullOrEmpty(imageResourceId) && clearCacheTip != null)
			{
				clearCacheTip.GetNewTextTure(imageResourceId);
			}
			NotifyProperty("MasterTip", value);
		}
	}

	public bool IsHaveMonster
	{
		get
		{
			return _isHaveMonster;
		}
		set
		{
			_isHaveMonster = value;
			NotifyProperty("IsHaveMonster", value);
		}
	}

	/// <summary>
	/// Skips the update when the same tip id is already set, unless isCenter forces a refresh. A
	/// null masterTip is ignored.
	/// </summary>
	public void UpdateData(AppData.MasterTip masterTip, bool isCenter = false)
	{
		if (MasterTip != null && masterTip != null && MasterTip.Id == masterTip.Id && !isCenter)
		{
			return;
		}
		if (masterTip != null)
		{
			MasterTip = masterTip;
		}
	}
}
