/*
 * A single banner slot that loads its image by id and performs the banner's link action when
 * clicked. UpdateData stores the banner and starts an asynchronous sprite load, and LoadImage
 * finishes it. The image stays fully transparent from the request until a non-null sprite arrives.
 */
using AppData;
using System;
using UnityEngine;
using UnityEngine.UI;
public class ItemBannerCRM : MonoBehaviour
{
	public string ImageId;

	public Image Image;

	private MasterBannerItem banner;

	public void UpdateData(MasterBannerItem MasterBannerItem)
	{
		this.banner = MasterBannerItem;
		// A null banner is treated like a banner with an empty image id, so passing null blanks
		// the slot.
		string imageId = (MasterBannerItem == null) ? string.Empty : MasterBannerItem.ImageId;
		if (!string.IsNullOrEmpty(imageId))
		{
			// A reload happens only when the id changed or no sprite is shown yet. When the same
			// id is already displayed, nothing is touched.
			if (this.ImageId != imageId || this.Image.sprite == null)
			{
				this.ImageId = imageId;
				this.Image.color = new Color(this.Image.color.r, this.Image.color.g, this.Image.color.b, 0f);
				TextureTipManager.Instance.LoadResourceToSprite(this.ImageId, new Action<Sprite>(this.LoadImage), false);
				return;
			}
		}
		// An empty id clears the stored id and hides the image by alpha. The old sprite stays
		// assigned but invisible.
		if (string.IsNullOrEmpty(imageId))
		{
			this.ImageId = imageId;
			this.Image.color = new Color(this.Image.color.r, this.Image.color.g, this.Image.color.b, 0f);
		}
	}

	public void LoadImage(Sprite sprite)
	{
		// A null sprite leaves the slot transparent.
		if (sprite != null)
		{
			this.Image.sprite = sprite;
			this.Image.color = new Color(this.Image.color.r, this.Image.color.g, this.Image.color.b, 1f);
		}
	}

	public void OnClickBanner()
	{
		if (this.banner == null)
		{
			return;
		}
		// Link types not matched below do nothing on click.
		switch (this.banner.LinkType)
		{
		case LinkTypeEnum.OPEN_APP:
			Logger.LogMe("schema: " + this.banner.AppAdrObj.Schema + " url: " + this.banner.AppAdrObj.InstalUrl);
			AndroidInterface.Instance.OpenApp(this.banner.AppAdrObj.Schema, this.banner.AppAdrObj.InstalUrl);
			break;
		case LinkTypeEnum.OPEN_SCENE:
		{
			// The scene's app type is converted to a string and mapped in two steps to a scene
			// context; ExtraParam is passed to that scene as its only argument.
			ContextEnum context = BannerController.getSceneName(BannerController.getAppType(this.banner.SceneObj.AppType.ToString()));
			SceneManager.Instance.SwitchState(context, new object[]
			{
				this.banner.SceneObj.ExtraParam
			});
			break;
		}
		case LinkTypeEnum.URL:
			Logger.Log("open url", string.Empty, string.Empty);
			Application.OpenURL(this.banner.Url);
			break;
		case LinkTypeEnum.WEBVIEW:
			SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_CONTACT_US, null, new object[]
			{
				this.banner.Url
			});
			break;
		}
	}
}
