/*
 * Drives one footer menu button: its highlight overlay, text material, lock state, badges, unlock
 * effects and the scene switch it triggers. IndexButton selects the behaviour throughout: the
 * target scene in SwitchScene, the notification flag touched by LockButton, and the dialog title
 * in CheckMissionMessage. PlayAnim is the click path. When LockButton has flagged the button as
 * blocked by an unfinished mission, a click only shows the mission dialog. Otherwise it switches
 * scene, applies the active material and fades the overlay in. Locking also hides the visible
 * badges and remembers them, and unlocking restores them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;

public class FooterButton : MonoBehaviour
{
    /// <summary>
    /// index of current button
    /// 1. My page
    /// 2. Monster
    /// 3. Gacha
    /// 4. Shop
    /// 5. Friend
    /// other: Home menu
    /// </summary>
	public int IndexButton;
    /// <summary>
    /// Txt rect of button
    /// </summary>
    public RectTransform MenuText;

    public TextMeshProUGUI MenuTextLabel;

    public GameObject overlay;

    public GameObject LockBtn;

    public GameObject Arrow;

    public Material _activeMaterial;

    public Material _normalMaterial;

    public List<GameObject> BadgeList = new List<GameObject>();

    /// <summary>
    /// Badges that were active when the last lock hid them. ObtainActiveBadge reactivates and
    /// clears them on the next lock or unlock.
    /// </summary>
    private List<GameObject> BadgeActiveList = new List<GameObject>();

    /// <summary>
    /// LockButton sets this while a mission-v2 mission is still open for this button. While it is
    /// true, PlayAnim shows the mission dialog instead of acting, and the button stays enabled so
    /// the click still arrives.
    /// </summary>
    private bool _isShowBlockMessage = false;
    private string mission_name = string.Empty;
    private AppData.MasterMission curMission;

    private const float OVERLAY_ALPHA = 0.6f;
	private const float ACTIVE_OVERLAY_ALPHA = 0.13f;
	/// <summary>
	/// A zero-length fade whose only use is to call ActiveOverlay on completion.
	/// </summary>
	private const float FACE_TIME = 0f;
	private const float OUT_TIME = 0.1f;
    private const float DELAY_ANIM_TIME = 0.3f;

	private Button CurBtn;
	public bool isPlay = true;

	public AttachPrefab UnlockEffect;
	public AttachPrefab UnlockLoop;
	public GameObject ShowForLoop;
    public AudioSource UnlockSound;


    private void Awake()
    {
        // LockButton toggles CurBtn.enabled, so this GameObject needs a Button component.
        CurBtn = gameObject.GetComponent<Button>();        
    }

    public void PlayAnim(bool isClickbtn = false)
    {
		// A non-click call on a blocked button does nothing, not even the highlight.
		if (_isShowBlockMessage)
		{
            if (isClickbtn)
            {
                CheckMissionMessage();
            }
			return;
		}

		if (isClickbtn)
		{
			// The scene switch happens before the highlight. Non-click calls only refresh the
			// visuals.
			SwitchScene();
		}

		isPlay = true;
		MenuTextLabel.updateNewMaterial(_activeMaterial);
		ClickBtn();
    }    

    /// <summary>
    /// Restarts the overlay fade every 0.3 s in an endless loop. StopAllCoroutines in StopAnim is
    /// what ends it.
    /// </summary>
    IEnumerator ActiveButtonAnim()
    {
        while (true)
        {
            overlay.GetComponent<Image>().color = new Color(1, 1, 1, 0);
			LeanTween.alpha(overlay.GetComponent<RectTransform>(), 0, FACE_TIME).setFrom(0).setOnComplete(ActiveOverlay);

			yield return new WaitForSeconds(DELAY_ANIM_TIME);
        }
    }

	public void ClickBtn()
	{
        // The overlay is first set to transparent white. The zero-length tween then calls
        // ActiveOverlay, which shows the overlay and fades its alpha from 0.13 to 0.6 over 0.1 s.
        overlay.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        LeanTween.alpha(overlay.GetComponent<RectTransform>(), 0, FACE_TIME).setFrom(0).setOnComplete(ActiveOverlay);
        // The shop badge is refreshed only while the footer button at list position 3 has its lock
        // icon hidden.
        if (!SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockBtn.activeInHierarchy)
        {
            SceneManager.Instance.MainMenuViewModel.OnCheckShowBadgeButtonShop();
        }
        MainMenuViewModel.PublicInstance.UpdateNewGacha();
    }
	public void ActiveOverlay()
	{
		overlay.gameObject.SetActive(true);
		LeanTween.alpha(overlay.GetComponent<RectTransform>(), OVERLAY_ALPHA, OUT_TIME).setFrom(ACTIVE_OVERLAY_ALPHA);
	}

	public void FaceOutOverlay()
	{
		// The fade-out starts from 0.6, but the overlay is deactivated straight afterwards in the
		// same call.
		LeanTween.alpha(overlay.GetComponent<RectTransform>(), 0, OUT_TIME).setFrom(OVERLAY_ALPHA);
		overlay.gameObject.SetActive(false);
		MenuTextLabel.updateNewMaterial(_normalMaterial);
    }
    

	public void StopAnim()
	{
		// Points the normal material at the label font's atlas before assigning it, so the label
		// renders with that font's glyph texture.
		if (_normalMaterial.mainTexture != MenuTextLabel.font.atlas)
		{
			_normalMaterial.mainTexture = MenuTextLabel.font.atlas;
		}

        MenuTextLabel.fontSharedMaterial = _normalMaterial;

		StopAllCoroutines();
	}

    /// <summary>
    /// On lock, it first restores badges hidden by a previous lock, then hides and records each
    /// badge that is currently active. On unlock, it reactivates the recorded badges and forgets
    /// them. Example: with badge A active and badge B inactive, a lock leaves both hidden and the
    /// list holding only A. A later unlock reactivates A only.
    /// </summary>
    private void ObtainActiveBadge(bool isLock)
    {
        if (isLock)
        {
            for (int i = 0; i < BadgeActiveList.Count; i++)
            {
                var badgeGo = BadgeActiveList[i];
                if (badgeGo != null)
                {
                    badgeGo.SetActive(true);
                }
            }
            BadgeActiveList.Clear();

            for(int i = 0; i < BadgeList.Count; i++)
            {
                var badgeGo = BadgeList[i];
                if (badgeGo != null && badgeGo.activeSelf)
                {
                    BadgeActiveList.Add(badgeGo);
                    badgeGo.SetActive(false);
                }
            }
        } else
        {
            foreach (var badgeGo in BadgeActiveList)
            {
                if (badgeGo != null)
                {
                    badgeGo.SetActive(true);
                }
            }
            BadgeActiveList.Clear();
        }
    }

    /// <summary>
    /// The gacha friend badge flag, saved by UnlockLoopBtn when a gacha loop starts and written
    /// back when the loop stops.
    /// </summary>
    private bool preGacha;

    /// <summary>
    /// noEffect skips only the lock icon and grey text. The flag clearing, button enabling and
    /// badge hiding still happen. showAnim matters only when unlocking.
    /// </summary>
    public void LockButton(bool isLock, bool showAnim = false, bool noEffect = false )
	{
		if (isLock)
		{
            if (!noEffect)
            {
                //Set UI button lock
                LockBtn.SetActive(true);
                MenuTextLabel.color = new Color(0.4f, 0.4f, 0.4f, 1);
            }
            
			// Locking clears the notification flag that belongs to the button: 4 is the shop
			// badge, 5 the friend badge and 6 the stamp notice.
			if (IndexButton == 4)
			{
				SceneManager.Instance.MainMenuViewModel.IsShowBadgeMainNew = false;
			}
            else if(IndexButton == 5)
            {
                SceneManager.Instance.MainMenuViewModel.IsShowFriendBadge = false;
            }
            else if (IndexButton == 6)
            {
                SceneManager.Instance.MainMenuViewModel.IsNotifyStamp = false;
            }


            // Mission v2
            if (VersionControl.IsApplyPushMissionV2)
            {
                // With mission v2, buttons 1 and 5 are simply disabled. Button 2 checks one
                // mission and every other index checks another. While that mission is not DONE,
                // the button stays clickable with the block message set, so a click opens the
                // dialog.
                if (IndexButton == 1 || IndexButton == 5)
                {
                    CurBtn.enabled = false;
                }
                else if (IndexButton == 2)
                {
                    var mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_1);
                    if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
                    {
                        CurBtn.enabled = true;

                        mission_name = mission.MasterMission.PopupStartTitle;
                        _isShowBlockMessage = true;
                        curMission = mission.MasterMission;

                    }
                    else
                    {
                        CurBtn.enabled = false;
                        _isShowBlockMessage = false;
                    }
                }
                else
                {
                    var mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
                    if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
                    {
                        CurBtn.enabled = true;
                        mission_name = mission.MasterMission.PopupStartTitle;
                        _isShowBlockMessage = true;
                        curMission = mission.MasterMission;
                    }
                    else
                    {
                        CurBtn.enabled = false;
                        _isShowBlockMessage = false;
                    }
                }
            }
            else
            {
                // Without mission v2, a locked button is simply disabled.
                CurBtn.enabled = false;
            }

        }
        else
		{
            // Unlocking clears the block, hides the lock icon, restores white text and re-enables
            // the button.
            _isShowBlockMessage = false;
            LockBtn.SetActive(false);
			MenuTextLabel.color = new Color(1, 1, 1, 1);
			CurBtn.enabled = true;
            if (showAnim)
            {
				UnlockEffect.Enabled();
                if (UnlockSound != null)
                {
                    UnlockSound.Play();
                }
            }
            //show menu badge
            if (IndexButton == 4)
            {
                // Unlocking the shop button re-evaluates its badge. Indexes 5 and 6 below do the
                // same for the friend and stamp state.
                SceneManager.Instance.MainMenuViewModel.OnCheckShowBadgeButtonShop();
            }
            else if (IndexButton == 5)
            {
                SceneManager.Instance.MainMenuViewModel.OnCheckFriendBadge();
            }
            else if (IndexButton == 6)
            {
                SceneManager.Instance.MainMenuViewModel.OnUserPreferenceChange(null);             
            }
        }
        // Runs for both lock and unlock, after the flags above have been updated.
        ObtainActiveBadge(isLock);
    }

	public void ShowArrow(bool showArrow)
	{
		Arrow.SetActive(showArrow);
	}
    /// <summary>
    /// Starts or stops the looping unlock effect, and stopping also fully unlocks the button
    /// through LockButton(false). For gacha, the gacha friend badge is suppressed while the loop
    /// runs and its saved value is restored when the loop stops. Both of those steps happen only
    /// when ShowForLoop is set.
    /// </summary>
    public void UnlockLoopBtn(bool isUnlock = true, bool isGacha = false)
    {
        if (isUnlock)
        {
            UnlockLoop.Enabled();
            if (ShowForLoop != null)
            {
                ShowForLoop.SetActive(true);
                if (UnlockSound != null)
                {
                    UnlockSound.Play();
                }
                if (isGacha)
                {
                    preGacha = SceneManager.Instance.MainMenuViewModel.IsShowGachaFriendBadge;
                    SceneManager.Instance.MainMenuViewModel.IsShowGachaFriendBadge = false;
                }
            }
        }
        else
        {
            UnlockLoop.DestroyIns();
            if (ShowForLoop != null)
            {
                ShowForLoop.SetActive(false);
                if (isGacha)
                {
                    SceneManager.Instance.MainMenuViewModel.IsShowGachaFriendBadge = preGacha;
                }
            }
            LockButton(false);
        }
    }

    /// <summary>
    /// Shows the mission-push dialog with a title constant picked by IndexButton: 2 monster, 3
    /// gacha, 4 shop, anything else menu. The stored mission title is inserted into the message
    /// format.
    /// </summary>
    public void CheckMissionMessage()
    {
        if (IndexButton == 2)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_FOOTER_MONSTER, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, mission_name), curMission);
        }
        else if (IndexButton == 3)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_FOOTER_GACHA, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, mission_name), curMission);
        }
        else if (IndexButton == 4)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_FOOTER_SHOP, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, mission_name), curMission);            
        }
        else
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_FOOTER_MENU, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, mission_name), curMission);
        }
    }

    public void SwitchScene()
    {
        try
        {
            
            // While on My page, leaving for another scene is refused when the season data reports
            // a pending score reward, that is LastScoreReward above 0. Any exception from this
            // check is swallowed, and the switch then goes ahead.
            if(IndexButton != 1 && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_MYPAGE)
            {
                var seasonUserModel = SF.Get<HeroesChallengeService>().GetSeasonReward();
                if (seasonUserModel != null && (seasonUserModel.LastScoreReward > 0))
                {                  
                    return;
                }
            }
        }
        catch { }

		if (IndexButton == 1)
		{
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
		} else if (IndexButton == 2)
		{
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_MENU);
		}
        else if (IndexButton == 3)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA);
        }
        else if (IndexButton == 4)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_SHOP);
        }
        else if (IndexButton == 5)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_FRIEND);
        }
        else
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_HOME_MENU);
        }
    }

    public void resetActiveText(bool isNotActive = true)
    {
        if(isNotActive)
        {
            MenuTextLabel.updateNewMaterial(_normalMaterial);
        }else
        {
            MenuTextLabel.updateNewMaterial(_activeMaterial);
        }
            
    }
}
