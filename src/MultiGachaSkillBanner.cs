/*
 * Bindable banner image id. A notification fires on each set, except when the same non-empty id is
 * set again.
 */
using UnityEngine;


public class MultiGachaSkillBanner : ModuleContext
{
	private string _imageId;

	public MultiGachaSkillBanner()
	{

	}

	public string ImageId
	{
		get
		{
			return _imageId;
		}

		set
		{
			if (!string.IsNullOrEmpty(_imageId) && _imageId == value)
			{
				return;
			}

			_imageId = value;
			this.NotifyProperty("ImageId", value);
		}
	}

	public void UpdateData(string imageId)
	{
		ImageId = imageId;
	}
}
