/*
 * Animates a rank reset and the rank result. Ranks 1–25 show a number, a badge and star slots;
 * rank 0 gets the top badge; ranks above 25 show the lock. The two OnShowContent methods store the
 * earned stars and the new rank and start an animator trigger. OnFillStatus rebuilds the stars and
 * badge, and the public OnSetStarState and OnUpdateRank refresh them later from the stored state.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AniResetRank : MonoBehaviour
{
	public Sprite sprRankS;

	public Sprite sprRankA;

	public Sprite sprRankB;

	public Sprite sprRankC;

	public Sprite sprRankD;

	public Sprite sprRankE;

	public Sprite sprRankF;

	public AudioSource sfx_246;

	public AudioSource sfx_247;

	public AudioSource sfx_248;

	public Image badgeImage;

	public TextMeshProUGUI rankLabel;

	public Animator aniResetContent;

	public Animator aniResultContent;

	public GameObject starPrefab;

	public GameObject starsHolder;

	public GameObject lockIcon;

	public Material normalRankMaterial;

	public Material superRankMaterial;

	/// <summary>
	/// _ownStar is the number of stars earned, and _curStar is the number of star slots the stored
	/// rank allows.
	/// </summary>
	private int _ownStar;

	private int _rank;

	private int _curStar;

	private int _newStar;

	private int _newRank;

	private List<GameObject> _listStarsGO = new List<GameObject>();

	private List<Animator> _listStarsAnim = new List<Animator>();

	/// <summary>
	/// A first showing displays rank 26, which creates no stars or label and shows the lock.
	/// Otherwise rank 25 is displayed with the new rank's slot count: for example, newRank 12 gives
	/// 4 slots under the rank-25 badge.
	/// </summary>
	public void OnShowContentReset(int newStar, int newRank, bool isFirstTime = false)
	{
		if (aniResetContent == null)
		{
			return;
		}
		_ownStar = newStar;
		_rank = newRank;
		_curStar = GetRankStar(_rank);
		if (isFirstTime)
		{
			OnFillStatus(26, _curStar);
			OnActiveGO(lockIcon, true);
			aniResetContent.SetTrigger("START_FIRST");
			PlaySFX(sfx_246, true, 0.5f);
		}
		else
		{
			OnFillStatus(25, _curStar);
			aniResetContent.SetTrigger("RESET_RANK");
			PlaySFX(sfx_247, true, 0.5f);
		}
	}

	public void OnShowContentResult(int newStar, int newRank)
	{
		if (aniResultContent == null)
		{
			return;
		}
		_ownStar = newStar;
		_rank = newRank;
		_curStar = GetRankStar(_rank);
		aniResultContent.SetTrigger("SHOW_RESULT");
		PlaySFX(sfx_248, true, 0.5f);
	}

	/// <summary>
	/// Destroys the previous stars before building new ones. Stars and the label exist only for
	/// ranks 1–25.
	/// </summary>
	private void OnFillStatus(int rank, int curStar = 0)
	{
		_listStarsAnim.Clear();
		OnClearListGO(_listStarsGO);
		if (rank > 0 && rank < 26)
		{
			for (int i = 0; i < curStar; i++)
			{
				GameObject star = UnityEngine.Object.Instantiate(starPrefab);
				star.SetActive(true);
				star.transform.SetParent(starsHolder.transform);
				star.transform.localPosition = Vector3.zero;
				star.transform.localScale = Vector3.one;
				_listStarsGO.Insert(i, star);
				_listStarsAnim.Insert(i, star.GetComponent<Animator>());
			}
			OnSetText(rankLabel, rank.ToString());
		}
		else
		{
			OnSetText(rankLabel, string.Empty);
		}
		badgeImage.sprite = GetBadge(rank);
		// The lock follows the stored _rank, not the displayed rank, so the lock forced on for a
		// first showing can be switched off here.
		OnActiveGO(lockIcon, _rank > 25);
		CalculationSpacingStars(curStar);
	}

	/// <summary>
	/// Fills the first _ownStar star animators. Nothing happens for rank 0 or ranks above 25.
	/// </summary>
	public void OnSetStarState()
	{
		Animator animator = null;
		if (_rank == 0 || _rank > 25)
		{
			return;
		}
		for (int i = 0; i < _listStarsAnim.Count; i++)
		{
			animator = _listStarsAnim[i];
			if (animator != null && i < _ownStar)
			{
				animator.SetTrigger("IDLE_FILL");
			}
		}
	}

	public void OnUpdateRank()
	{
		OnFillStatus(_rank, _curStar);
	}

	/// <summary>
	/// Badges go in bands of five: 1–5 is A and 21–25 is E. Any other rank except 0 also falls back
	/// to E.
	/// </summary>
	private Sprite GetBadge(int rank)
	{
		if (rank == 0)
		{
			return sprRankS;
		}
		if (rank <= 25 && rank >= 21)
		{
			return sprRankE;
		}
		if (rank <= 20 && rank >= 16)
		{
			return sprRankD;
		}
		if (rank <= 15 && rank >= 11)
		{
			return sprRankC;
		}
		if (rank <= 10 && rank >= 6)
		{
			return sprRankB;
		}
		if (rank <= 5 && rank >= 1)
		{
			return sprRankA;
		}
		return sprRankE;
	}

	/// <summary>
	/// Lower rank numbers get more slots: 21–25 give 2, 16–20 give 3, 11–15 give 4 and 1–10 give 5.
	/// Everything else gives 0.
	/// </summary>
	private int GetRankStar(int rank)
	{
		if (rank <= 25 && rank >= 21)
		{
			return 2;
		}
		if (rank <= 20 && rank >= 16)
		{
			return 3;
		}
		if (rank <= 15 && rank >= 11)
		{
			return 4;
		}
		if (rank <= 10 && rank >= 1)
		{
			return 5;
		}
		return 0;
	}

	private void OnClearListGO(List<GameObject> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			UnityEngine.Object.Destroy(list[i]);
		}
		list.Clear();
	}

	private void OnSetText(TextMeshProUGUI text, string content)
	{
		if (text != null)
		{
			text.text = content;
			// The material follows the stored _rank; ranks outside 1–25 keep whatever material is
			// already set.
			if (_rank >= 1 && _rank <= 15)
			{
				text.fontMaterial = superRankMaterial;
			}
			else if (_rank >= 16 && _rank <= 25)
			{
				text.fontMaterial = normalRankMaterial;
			}
		}
	}

	private void OnActiveGO(GameObject go, bool isActive)
	{
		if (go != null && go.activeSelf != isActive)
		{
			go.SetActive(isActive);
		}
	}

	/// <summary>
	/// Spacing is 82 for one or two stars and 68 for three to five, with five also shrunk to 0.95.
	/// Zero stars keeps the previous spacing.
	/// </summary>
	private void CalculationSpacingStars(int numStar)
	{
		starsHolder.gameObject.transform.localScale = Vector3.one;
		if (numStar >= 1 && numStar <= 2)
		{
			starsHolder.gameObject.GetComponent<HorizontalLayoutGroup>().spacing = 82f;
		}
		else if (numStar >= 3 && numStar <= 5)
		{
			starsHolder.gameObject.GetComponent<HorizontalLayoutGroup>().spacing = 68f;
			if (numStar == 5)
			{
				starsHolder.gameObject.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
			}
		}
	}

	private void PlaySFX(AudioSource audioSource, bool isDucking = true, float duckValue = 0.5f)
	{
		if (audioSource != null)
		{
			SoundManager._Instance.PlayWithDucking(audioSource, isDucking, duckValue);
		}
	}
}
