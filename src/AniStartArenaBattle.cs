/*
 * Holds the display references for the arena battle start screen. Awake only loads a tips icon
 * sprite by resource id, with a centred pivot. The callback may run after the load finishes, so it
 * checks both the sprite and the target image before assigning.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AniStartArenaBattle : MonoBehaviour
{
	public SkeletonAnimation topSkeleton;

	public SkeletonAnimation bottomSkeleton;

	public TextMeshProUGUI topText;

	public TextMeshProUGUI bottomText;

	public TextMeshProUGUI topWinText;

	public TextMeshProUGUI botWinText;

	public Text topNickname;

	public Text bottomNickname;

	public Text topGuildName;

	public Text botGuildName;

	public Image topGuildMark;

	public Image botGuildMark;

	public GameObject topWin;

	public GameObject botWin;

	public Text enemyTitle;

	public Image iconTrainingTips;

	public Text enemyShoogo;

	private void Awake()
	{
		TextureManager.Instance.LoadResourceToSprite("8336", delegate(Sprite s)
		{
			if (s != null && iconTrainingTips != null)
			{
				iconTrainingTips.sprite = s;
			}
		}, false, new Vector2(0.5f, 0.5f), default(Vector4));
	}
}
