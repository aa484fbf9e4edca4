/*
 * Shows a mission reward popup. InitReward fills the three labels, switches their font shaders to
 * the distance-field shader and starts loading the reward image hidden at zero alpha.
 * OnSpriteLoaded fades the image in. AfterShow fixes the text2 material and activates the content
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class AniGetRewardMission : ModuleContext
{
	public Animator aniEffBg;
	public Animator aniContent;
	public GameObject aniContentGO;
	public Image rewardImage;
	public TextMeshProUGUI labelNum;
	public TextMeshProUGUI labelTitle;
	public TextMeshProUGUI labelMissionDes;

	public GameObject text1;
	public GameObject text2;
	
	private AppData.MasterGameReward masterGameReward;
	private int imageW = 0;

	public void InitReward(string imageId, string desc, string title, string missionDes) {
		LoadImage(rewardImage, imageId);

		labelNum.text = desc;
		labelTitle.text = title;
		labelMissionDes.text = missionDes;
		// fontSharedMaterial is shared, so this shader change applies to every text using the same
		// material.
		labelNum.fontSharedMaterial.shader = Shader.Find("TextMeshPro/Distance Field");
		labelTitle.fontSharedMaterial.shader = Shader.Find("TextMeshPro/Distance Field");
		labelMissionDes.fontSharedMaterial.shader = Shader.Find("TextMeshPro/Distance Field");
	}

	public void AfterShow() {
		waitForAnimator();
	}

	void Update () {
	}

	void waitForAnimator() {
		GameUtil.FixMaterialShaderForTMPro(text2);
		aniContentGO.SetActive(true);
	}

	/// <summary>
	/// If the sprite or image is null, the image stays fully transparent; otherwise it fades to
	/// alpha 1 over GameDefine.TRANSITION_TIME.
	/// </summary>
	private void LoadImage(Image img, string imageId) {
		//Hide image
		Color color = img.color;
		color.a = 0f;
		img.color = color;

		TextureManager.Instance.LoadResourceToSprite(imageId, (Sprite sprite) =>
		{
			((System.Action<Image, Sprite>)OnSpriteLoaded)(img,sprite);
		});
	}

	public void OnSpriteLoaded(Image img,Sprite sprite) {
		if (img != null && sprite != null)
		{
			img.sprite = sprite;
			LeanTween.alpha(img.GetComponent<RectTransform>(), 1f, GameDefine.TRANSITION_TIME);
		}
	}
}
