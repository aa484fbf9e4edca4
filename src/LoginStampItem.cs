/*
 * Drives one day's cell in a login stamp grid. Awake hides the stamp, next, glow and skill
 * overlays, and Init then fills in the icon, the day number and the gift count. Init also shows
 * the skill frame or the plain icon, and covers the cell if that day is already claimed. OnNextDay
 * and OnGetGift play the highlight and claim effects, and OnLoadThumb swaps in an icon loaded
 * asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoginStampItem : MonoBehaviour
{
	public Image ThumbIcon;
	public TextMeshProUGUI NumIndexLabel;
	public TextMeshProUGUI NumItemLabel;
	public GameObject stampGo;
	public GameObject nextGo;
	public GameObject glowGo;
	public GameObject skillFrame;
	public GameObject blackCover;
	public Animator animator;

	[HideInInspector] public string description;
	[HideInInspector] public string numOfItem;
	[HideInInspector] public AppData.MasterSkill masterSkill;
	[HideInInspector] public string globalID;

	void Awake()
	{
		OnReset();
	}
	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// A null sprite keeps whatever icon is already set. An empty numGift hides the "NumBg" child
	/// and clears the label, so no count badge shows.
	/// </summary>
	public void Init(Sprite spr, int index, string numGift, bool isChecked, string desc = "", AppData.MasterSkill mSkill = null, string globalId = "")
	{
		globalID = globalId;
		masterSkill = mSkill;
		numOfItem = numGift;
		description = desc;
		if (spr != null)
		{
			ThumbIcon.color = Color.white;
			ThumbIcon.sprite = spr;
		}
		NumIndexLabel.text = index.ToString();
		if (string.IsNullOrEmpty(numGift))
		{
			GameUtil.FindChildName(gameObject, "NumBg").SetActive(false);
			NumItemLabel.text = string.Empty;
		}
		else
		{
			// A count of "5" renders as a small "x" followed by 5.
			NumItemLabel.text = "<size=18>x</size>" + numGift;
		}

		// The skill frame replaces the icon only when there is no global id, a skill is given and
		// a count is present. In every other case the frame is hidden.
		if (string.IsNullOrEmpty(globalId))
		{
			if (masterSkill != null && !string.IsNullOrEmpty(numOfItem))
			{
				ThumbIcon.enabled = false;
				skillFrame.SetActive(true);
				//Databinding
				skillFrame.GetComponent<Foundation.Databinding.View.BindingContext>().DataInstance = masterSkill;
			}
			else
			{
				ThumbIcon.enabled = true;
				skillFrame.SetActive(false);
			}
		}
		else
		{
			skillFrame.SetActive(false);
		}

		// When isChecked is false, only the cover is cleared. The stamp keeps the hidden state
		// that Awake's OnReset gave it.
		if (isChecked)
		{
			blackCover.SetActive(true);
			stampGo.SetActive(true);
		}
		else
		{
			blackCover.SetActive(false);
		}
	}

	public void OnNextDay()
	{
		glowGo.SetActive(true);
		nextGo.SetActive(true);

		// This reads the Animator on this object itself rather than the animator field, and fires
		// only once that Animator is initialized.
		Animator anim = gameObject.GetComponent<Animator>();
		if (anim != null && anim.isInitialized)
		{
			anim.SetTrigger("SHOW");
		}
	}

	public void OnGetGift()
	{
		stampGo.SetActive(true);
		animator.SetTrigger("SHOW");
		// The dark cover appears half a second after the stamp, so the stamp animation can play
		// first.
		Run.After(0.5f, () =>
		{
			blackCover.SetActive(true);
		});
	}

	public void OnLoadThumb(string id)
	{
		// A clear colour hides the icon until the sprite arrives. An empty id leaves the icon
		// blank and transparent.
		ThumbIcon.color = Color.clear;
		if (string.IsNullOrEmpty(id))
		{
			ThumbIcon.sprite = new Sprite();
			return;
		}

		TextureManager.Instance.LoadResourceToSprite(id, sprite =>
		{
			// Unity's overloaded null check also catches an Image that was destroyed before the
			// load finished.
			if (ThumbIcon != null)
			{
				ThumbIcon.color = Color.white;
				ThumbIcon.sprite = sprite;
			}
		});
	}

	public void OnReset()
	{
		if (nextGo.activeSelf)
		{
			nextGo.SetActive(false);
		}

		if (stampGo.activeSelf)
		{
			stampGo.SetActive(false);
		}

		if (glowGo.activeSelf)
		{
			glowGo.SetActive(false);
		}

		if (skillFrame.activeSelf)
		{
			skillFrame.SetActive(false);
		}
	}

}
