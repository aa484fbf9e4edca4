/*
 * Every 3 seconds, copies the my-page view model's PassBonusRemain text into a child TextMeshPro
 * label and respawns a fresh copy of the Effect prefab under this object. The label and the view
 * model are looked up lazily and cached.
 */
using UnityEngine;

public class PassBonusAnimation : MonoBehaviour
{

    public GameObject Effect;
    private GameObject currentEffect;
    private TMPro.TextMeshProUGUI _passBonusTime;

    public TMPro.TextMeshProUGUI PassBonusTime
    {
        get
        {
            if (this._passBonusTime == null)
            {
                this._passBonusTime = this.GetComponentInChildren<TMPro.TextMeshProUGUI>();
            }
            return this._passBonusTime;
        }
    }

    private MypageViewModel _mypageViewModel;

    public MypageViewModel MypageViewModel
    {
        get
        {
            if (this._mypageViewModel == null)
            {
                this._mypageViewModel = (MypageViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE);
            }
            return this._mypageViewModel;
        }
    }

    /// <summary>
    /// Restarts the timers of every instance found, this one included, so the effects in the scene
    /// all fire at the same moment.
    /// </summary>
    void Start()
    {
        var objResults = FindObjectsOfType<PassBonusAnimation>();
        if (objResults != null && objResults.Length > 0)
        {
            for (int i = 0; i < objResults.Length; i++)
            {
                objResults[i].ResetInVoke();
            }
        }
        else
        {
            ResetInVoke();
        }
    }

    public void ResetInVoke()
    {
        // Cancel comes first so that repeated calls never stack a second repeating timer.
        CancelInvoke("PlayEffect");
        InvokeRepeating("PlayEffect", 0f, 3.0f);
    }

    void PlayEffect()
    {
        if (PassBonusTime != null && this.MypageViewModel != null)
        {
            this.PassBonusTime.text = this.MypageViewModel.PassBonusRemain;
        }
        // The previous copy is destroyed before a new one is spawned, so each component holds at
        // most one effect.
        if (this.currentEffect != null)
        {
            DestroyImmediate(this.currentEffect);
        }
        if (this.Effect != null)
        {
            this.currentEffect = Instantiate(Effect) as GameObject;
            this.currentEffect.transform.SetParent(this.transform, false);
            this.currentEffect.SetActive(true);
        }
    }
}
