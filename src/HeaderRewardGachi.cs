/*
 * Draws a reward header row from a RewardModelController bound through DataInstance. Assigning
 * Controller calls SetData, which splits the controller's SortKey on
 * GameDefine.CHARACTER_SPLIT_ARENA_HEADER. The first part becomes CurRank and picks a rank icon,
 * and the second sets the background height. An optional third part chooses the reward-state icon.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Foundation.Databinding;
using UI;
using UnityEngine.UI;

public class HeaderRewardGachi : ModuleContext, IBinding
{

    public Image imageIcon;
    public RectTransform UnderBg;
    public Image rewardIcon;

    [SerializeField] private RewardModelController controller;
    public RewardModelController Controller
    {
        get { return controller; }
        set
        {
            controller = value;
            SetData();
        }
    }

    [SerializeField] private bool _isShowIcon;
    public bool IsShowIcon
    {
        get { return _isShowIcon; }
        set
        {
            _isShowIcon = value;
            NotifyProperty("IsShowIcon", value);
        }
    }

    /// <summary>
    /// ListTextShowIcon and ListImageIcon are parallel: a CurRank equal to entry i shows sprite i.
    /// ListImageRewardState holds the sprite for state 1 at index 0 and the sprite for other
    /// non-zero states at index 1.
    /// </summary>
    public List<string> ListTextShowIcon = new List<string>();
    public List<Sprite> ListImageIcon = new List<Sprite>();
    public List<Sprite> ListImageRewardState = new List<Sprite>();

    [SerializeField] private string _curRank = "";

    private void Awake()
    {
        // The entries are 1 to 3 followed by GameDefine.RANK_FIELD, so only those three ranks can
        // get an icon.
        this.ListTextShowIcon.Add("1" + GameDefine.RANK_FIELD);
        this.ListTextShowIcon.Add("2" + GameDefine.RANK_FIELD);
        this.ListTextShowIcon.Add("3" + GameDefine.RANK_FIELD);
    }

    public void SetData()
    {
        if (Controller != null)
        {
            // Reset first so that a reused row whose rank no longer matches hides the icon;
            // SetupUi turns it back on when a rank matches.
            IsShowIcon = false;
            var strArr = Controller.SortKey.Split(GameDefine.CHARACTER_SPLIT_ARENA_HEADER);

            // Two parts mean rank and item count only, and the reward icon keeps its previous
            // look.
            if (strArr.Length == 2)
            {
                var sortKey = strArr[0];
                var maxItem = int.Parse(strArr[1]);
                SetupUi(sortKey, maxItem);
            }
            else
            {
                var sortKey = strArr[0];
                var maxItem = int.Parse(strArr[1]);
                int state = int.Parse(strArr[2]);
                SetupUi(sortKey, maxItem);
                // State 0 hides the reward icon with zero alpha rather than disabling it. State 1
                // shows ListImageRewardState[0], and any other value shows [1], each at native
                // size.
                if (state == 0)
                {
                    this.rewardIcon.color = new Color(1f, 1f, 1f, 0);
                }
                else if (state == 1)
                {
                    this.rewardIcon.sprite = this.ListImageRewardState[0];
                    this.rewardIcon.SetNativeSize();
                    this.rewardIcon.color = new Color(1f, 1f, 1f, 1);
                }
                else
                {
                    this.rewardIcon.sprite = this.ListImageRewardState[1];
                    this.rewardIcon.SetNativeSize();
                    this.rewardIcon.color = new Color(1f, 1f, 1f, 1);
                }
            }

        }
    }

    public void SetupUi(string sortKey, int maxItem)
    {
        if (UnderBg != null)
        {
            // Height is 15 plus 100 per item, so maxItem 3 gives 315; the width is unchanged.
            UnderBg.sizeDelta = new Vector2(UnderBg.sizeDelta.x, 15 + 100 * maxItem);
        }

        this.CurRank = sortKey;
        if (imageIcon != null)
        {
            // A rank that is not in the list leaves IsShowIcon false and the sprite unchanged.
            for (int i = 0; i < this.ListTextShowIcon.Count; i++)
            {
                if (this.CurRank == this.ListTextShowIcon[i])
                {
                    IsShowIcon = true;
                    imageIcon.sprite = ListImageIcon[i];
                    break;
                }
            }
        }
    }

    public string CurRank
    {
        get { return _curRank; }
        set
        {
            _curRank = value;
            NotifyProperty("CurRank", value);
        }
    }

    /// <summary>
    /// Binding entry point. Setting a value that is not a RewardModelController gives a null
    /// Controller, and SetData then does nothing.
    /// </summary>
    public object DataInstance
    {
        get
        {
            return Controller;
        }

        set
        {
            Controller = value as RewardModelController;
        }
    }
}
