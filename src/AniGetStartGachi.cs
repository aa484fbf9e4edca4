/*
 * Animates a rank badge after a match: OnShowContent seeds the rank, the filled stars and the
 * number of star steps to play, then starts the SHOW animation. OnSetStarState splits the star
 * animators into filled ones, which can be lost, and empty ones, which can be gained.
 * OnCheckStarState then starts a coroutine chain that plays one star per step and, once a rank's
 * stars run out, triggers RANK_UP or RANK_DOWN. OnRankUp and OnRankDown rebuild the stars for the
 * new rank while the remaining step count carries over in _indexExtraStar. Lower rank numbers are
 * better: 1–25 show stars, 0 is the top rank and above 25 shows a lock.
 */
using AppData;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AniGetStartGachi : MonoBehaviour
{
    public Sprite sprRankS;
    public Sprite sprRankA;
    public Sprite sprRankB;
    public Sprite sprRankC;
    public Sprite sprRankD;
    public Sprite sprRankE;
    public Sprite sprRankF;

    public Image badgeImage;
    public TextMeshProUGUI rankLabel;
    public GameObject starPrefab;
    public GameObject starsHolder;

    public GameObject textRankUp;
    public GameObject textRankDown;
    public GameObject textRankBonus;

    public GameObject lockIcon;

    public Material normalRankMaterial;
    public Material superRankMaterial;

    public Animator aniContent;
    public Animator aniEff;

    public AudioSource sfx_249;
    public AudioSource sfx_250;
    public AudioSource sfx_251;
    public AudioSource sfx_253;
    public AudioSource sfx_254;
    public AudioSource sfx_257;
    public AudioSource sfx_258;
    public AudioSource sfx_259;
    public AudioSource sfx_260;

    /// <summary>
    /// _curStar is the star capacity of the current rank, _ownStar how many of them start filled,
    /// and _triggerIdx counts steps played within the current rank.
    /// </summary>
    private int _curStar;
    private int _ownStar;
    private int _rank;
    private int _extraStar;
    /// <summary>
    /// _indexExtraStar is the number of star steps still to play; OnInit leaves it alone and only
    /// OnShowContent sets it outright.
    /// </summary>
    private int _indexExtraStar;
    private int _triggerIdx;
    private bool _isBonus;
    private bool _isWin;
    /// <summary>
    /// Seconds between gained stars; lost stars wait one second longer.
    /// </summary>
    public float timeCap = 1.4f;

    /// <summary>
    /// _listStarsGO owns the spawned star objects and is destroyed on each refill; the three
    /// animator lists only reference them.
    /// </summary>
    private List<GameObject> _listStarsGO = new List<GameObject>();
    private List<Animator> _listStarsAnim = new List<Animator>();
    private List<Animator> _listStarsGet = new List<Animator>();
    private List<Animator> _listStarsLose = new List<Animator>();

    public int Rank
    {
        get
        {
            return _rank;
        }
        set
        {
            _rank = value;
        }
    }

    /// <summary>
    /// Resets per-rank state and rebuilds the stars; _triggerIdx returns to zero so the next chain
    /// starts at the first star of the new rank.
    /// </summary>
    private void OnInit(int ownStar, int rank, int extraStar, bool isWin, bool isBonus)
    {
        _curStar = GetRankStar(rank);
        _ownStar = ownStar;
        _isWin = isWin;
        _rank = rank;
        _extraStar = extraStar;
        _isBonus = isBonus;
        _triggerIdx = 0;
        OnCheckFillContent();
    }

    public void OnCheckFillContent()
    {
        OnDeactiveText();
        // Old animators are dropped and old star objects destroyed before spawning, so both lists
        // line up index for index.
        _listStarsAnim.Clear();
        OnClearListGO(_listStarsGO);

        // Only ranks 1 to 25 get stars and a number; rank 0 and locked ranks above 25 get an empty
        // label.
        if (_rank > 0 && _rank < 26)
        {
            for (int i = 0; i < _curStar; i++)
            {
                GameObject star = Instantiate(starPrefab);
                star.SetActive(true);
                star.transform.SetParent(starsHolder.transform);
                star.transform.localPosition = Vector3.zero;
                star.transform.localScale = Vector3.one;
                _listStarsGO.Insert(i, star);
                _listStarsAnim.Insert(i, star.GetComponent<Animator>());
            }
            OnSetText(rankLabel, _rank.ToString());
        }
        else
        {
            OnSetText(rankLabel, string.Empty);
        }
        badgeImage.sprite = GetBadge(_rank);
        OnActiveGO(lockIcon, _rank > 25);
        CalculationSpacingStars(_curStar);
    }

    public void OnSetStarState()
    {
        Animator animStar = null;
        _listStarsGet.Clear();
        _listStarsLose.Clear();
        // Rank 0 and locked ranks have no stars, so both lists stay empty.
        if (_rank == 0 || _rank > 25) return;
        for (int i = 0; i < _listStarsAnim.Count; i++)
        {
            animStar = _listStarsAnim[i];
            if (animStar != null)
            {
                // The first _ownStar stars show filled and become candidates to lose; the rest are
                // empty and can be gained, e.g. capacity 3 with _ownStar 2 gives two to lose and
                // one to gain.
                if (i < _ownStar)
                {
                    animStar.SetTrigger("IDLE_FILL");
                    _listStarsLose.Add(animStar);
                }
                else
                {
                    _listStarsGet.Add(animStar);
                }
            }
        }
    }

    /// <summary>
    /// Plays one lost star per step, from the last filled star backwards, and restarts itself as a
    /// new coroutine after each step.
    /// </summary>
    IEnumerator OnLoseStar()
    {
        // Stops when no steps remain or more steps were played than stars owned; the rank-down
        // check then decides whether a rank is lost.
        if (_indexExtraStar <= 0 || _ownStar - _triggerIdx < 0)
        {
            OnCheckRankDown();
            yield break;
        }

        int leng = _listStarsLose.Count;
        if (_triggerIdx < leng)
        {
            Animator animStar = _listStarsLose[leng - 1 - _triggerIdx];
            if (animStar != null)
            {
                animStar.SetTrigger("LOSE");
                PlaySFX(sfx_257);
                PlaySFX(sfx_258);
                SwapOnTop(animStar.gameObject);
                _indexExtraStar--;
            }
        }
        else
        {
            // Past the last filled star one more step is counted so _ownStar - _triggerIdx goes
            // negative. Example: _ownStar 1 with 2 steps loses the star, then this branch makes
            // _triggerIdx 2 and 1 - 2 < 0 drops the rank.
            _triggerIdx++;
            OnCheckRankDown();
            yield break;
        }
        _triggerIdx++;
        yield return new WaitForSeconds(timeCap + 1f);
        StartCoroutine(OnLoseStar());
    }

    private void OnCheckRankDown()
    {
        // Dropping a rank uses one step; at rank 25 no drop happens, but the step is still spent.
        if (_ownStar - _triggerIdx < 0)
        {
            _indexExtraStar--;
            if (_rank < 25)
            {
                aniContent.SetTrigger("RANK_DOWN");
                PlaySFX(sfx_259);
                PlaySFX(sfx_260);
                // A higher number is a worse rank.
                _rank++;
            }
        }
    }

    public void OnRankDown()
    {
        // Rebuilds for the rank just dropped to with every star filled, so losing continues from
        // the top star of that rank.
        OnInit(GetRankStar(_rank), _rank, _indexExtraStar, _isWin, _isBonus);
        StartCoroutine(DelayShow(textRankDown, 0.6f));
    }

    public void OnCheckStarState()
    {
        if (_rank == 0 || _rank > 25) return;
        if (_isWin)
        {
            StartCoroutine(OnGetStar());
        }
        else
        {
            StartCoroutine(OnLoseStar());
        }
    }

    /// <summary>
    /// Gains empty stars in order, one per timeCap seconds, each step as a fresh coroutine.
    /// </summary>
    IEnumerator OnGetStar()
    {
        // Stops when no steps remain or the filled count passes capacity; the rank-up check then
        // decides whether to promote.
        if (_indexExtraStar <= 0 || _triggerIdx + _ownStar > _curStar)
        {
            OnCheckRankUp();
            yield break;
        }
        if (_triggerIdx < _listStarsGet.Count)
        {
            Animator animStar = _listStarsGet[_triggerIdx];
            if (animStar != null)
            {
                animStar.SetTrigger("GET");
                PlaySFX(sfx_250);
                PlaySFX(sfx_254);
                SwapOnTop(animStar.gameObject);
                _indexExtraStar--;
            }
        }
        else
        {
            // After the last empty star one extra step pushes _triggerIdx + _ownStar above
            // _curStar. Example: capacity 3, _ownStar 2 and 2 steps fill star three, then this
            // branch gives 2 + 2 > 3 and the rank goes up.
            _triggerIdx++;
            OnCheckRankUp();
            yield break;
        }
        _triggerIdx++;

        yield return new WaitForSeconds(timeCap);
        StartCoroutine(OnGetStar());
    }

    private void OnCheckRankUp()
    {
        if (_triggerIdx + _ownStar > _curStar)
        {
            // Promotion uses one step, except with the bonus flag set, where the decrement is
            // undone.
            _indexExtraStar--;
            if (_isBonus)
            {
                _indexExtraStar++;
            }
            aniContent.SetTrigger("RANK_UP");
            PlaySFX(sfx_251);
            OnDeactiveText();
            // Lower is better; reaching 0 clears the bonus flag, as does landing on ranks 1 to 5.
            _rank--;
            if (_rank == 0)
            {
                _isBonus = false;
                Debug.LogError("you're legend");
            }
            if(_rank > 0 && _rank < 6 && _isBonus)
            {
                _isBonus = false;
            }
        }
    }

    public void OnRankUp()
    {
        // Starts the new rank with no filled stars; the bonus text appears later than the rank-up
        // text and plays its own sound.
        OnInit(0, _rank, _indexExtraStar, _isWin, _isBonus);
        if (_isBonus)
        {
            StartCoroutine(DelayShow(textRankBonus, 1.2f));
        }
        StartCoroutine(DelayShow(textRankUp, 0.3f));
    }

    public void OnShowContent(int oldStar, int rank, int newRank, int newStar, bool isWin, bool isBonus = false, bool isLevelUpBonus = true)
    {
        // The step count is the star difference, one less when the rank improved and one less for
        // a bonus. Example: 12 to 15 stars while moving from rank 18 to 17 gives 3 - 1 = 2 steps.
        int extraStar = Mathf.Abs(newStar - oldStar);
        if (newRank < rank)
        {
            extraStar--;
        }
        if (isBonus)
        {
            extraStar--;
        }
        // The master table gives a per-rank offset subtracted from the old total to get the stars
        // filled within the current rank; ranks 25 and above use no offset. If it gave 10 for rank
        // 18, 12 stars would mean 2 filled. A rank absent from the table throws.
        Dictionary<int, int> levelStars = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().GachiLevelStar;
        int remainder = 0;
        if (rank < 25)
        {
            remainder = levelStars[rank];
        }
        int ownStar = oldStar - remainder;
        // The level-up bonus flag, not isBonus, becomes _isBonus.
        OnInit(ownStar, rank, extraStar, isWin, isLevelUpBonus);
        // Set after OnInit because OnInit never touches the step counter.
        _indexExtraStar = _extraStar;
        aniContent.SetTrigger("SHOW");
        PlaySFX(sfx_249);
    }

    /// <summary>
    /// Stopping coroutines ends any running star chain, so a re-enabled object does not resume it.
    /// </summary>
    void OnDisable()
    {
        OnDeactiveText();
        StopAllCoroutines();
    }

    void OnDestroy()
    {
        OnDisable();
    }

    private void OnDeactiveText()
    {
        OnActiveGO(textRankBonus, false);
        OnActiveGO(textRankUp, false);
        OnActiveGO(textRankDown, false);
    }

    /// <summary>
    /// A null target ends at once; showing the bonus text also plays its sound.
    /// </summary>
    private IEnumerator DelayShow(GameObject go, float time)
    {
        if (go == null)
        {
            yield break;
        }
        yield return new WaitForSeconds(time);
        go.SetActive(true);
        if (go == textRankBonus)
        {
            PlaySFX(sfx_253);
        }
    }

    private void OnClearListGO(List<GameObject> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            Destroy(list[i]);
        }
        list.Clear();
    }

    /// <summary>
    /// Rank 0 is S, blocks of five map 1–5 to A up to 21–25 to E, and any other value, such as a
    /// locked rank, falls back to E.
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
    /// Star capacity per rank: 2 for 21–25, 3 for 16–20, 4 for 11–15, 5 for 1–10, and 0 otherwise,
    /// so rank 0 and locked ranks spawn no stars.
    /// </summary>
    private int GetRankStar(int rank)
    {
        if (rank <= 25 && rank >= 21)
        {
            return 2;
        }
        else if (rank <= 20 && rank >= 16)
        {
            return 3;
        }
        else if (rank <= 15 && rank >= 11)
        {
            return 4;
        }
        else if(rank <= 10 && rank >= 1)
        {
            return 5;
        }
        return 0;
    }

    private void OnActiveGO(GameObject go, bool isActive)
    {
        if(go != null && go.activeSelf != isActive)
        {
            go.SetActive(isActive);
        }
    }

    private void OnSetText(TextMeshProUGUI text, string content)
    {
        if(text != null)
        {
            text.text = content;

            // The material follows the _rank field, not the text argument; outside 1 to 25 the
            // previous material stays.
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

    private void SwapOnTop(GameObject go)
    {
        if (go != null)
        {
            RectTransform current = go.GetComponent<RectTransform>();
            // Moving the star last among its siblings makes the UI draw it over the others while
            // it animates.
            current.SetAsLastSibling();
        }
    }

    private void CalculationSpacingStars(int numStar)
    {
        // Scale is reset first so only five stars shrink; zero stars keep the previous spacing.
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

    private void PlaySFX(AudioSource audioSource, bool isDucking = true, float duckValue = .5f)
    {
        if (audioSource != null)
        {
            // Playback goes through SoundManager with ducking on and a duck value of 0.5 by
            // default.
            SoundManager._Instance.PlayWithDucking(audioSource, isDucking, duckValue);
        }
    }
}
