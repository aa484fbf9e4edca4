/*
 * Lets the player enter a new nickname and sends it to the server. ValidateInput trims the field,
 * strips emoji and sets IsHaveKey. OnClickOK checks the network and the NicknameHelper rules
 * before ChangeNickName sends an APIChangeNickName request. The completion and error callbacks map
 * status codes to message dialogs, and on status 200 in the completion path the name is stored
 * through UserInfoService and any connected MultiManager is disconnected.
 */
using System;

using UnityEngine;

using UnityEngine.UI;

public class SceneChangeNickNameViewModel : SceneContext {
    /// <summary>
    /// InputField
    /// </summary>
    public InputField inputFieldNickName;

    /// <summary>
    /// 文字が入っているかどうか
    /// </summary>
    private bool isHaveKey = false;

    #region property
    /// <summary>
    /// 文字があるかどうか
    /// </summary>
    public bool IsHaveKey {
        get {
            return isHaveKey;
        }
        set {
            isHaveKey = value;
            NotifyProperty("IsHaveKey", isHaveKey);
        }
    }
    #endregion

    /// <summary>
    /// ビジュアルを表示する直前の処理
    /// </summary>
    public override void BeforeShow() {
        base.BeforeShow();
        // The field and the key flag are reset on every show, so earlier input is not kept.
        inputFieldNickName.text = string.Empty;
        IsHaveKey = false;
    }

    #region private method
    /// <summary>
    /// ValidateInput
    /// </summary>
    public void ValidateInput() {
        // Any exception is only logged, and the field keeps its previous text.
        try {
            var str = inputFieldNickName.text.Trim();
            str = NativeHelper.FilterEmoji(str);
            IsHaveKey = !string.IsNullOrEmpty(str);
            // The cleaned text is written back, so the field shows the trimmed, emoji-filtered
            // value that was checked.
            inputFieldNickName.text = str;
        } catch (Exception ex) {
            Logger.Log(ex.ToString());
        }
    }
    #endregion

    #region event
    /// <summary>
    /// フッタータブの識別用
    /// </summary>
    protected override FooterButtonType ActiveFooterButton {
        get {
            return FooterButtonType.MENU;
        }
    }

    public void OnClickOK() {
        if (SceneManager.Instance.CheckNetworkOk()) {
            string titleText = string.Empty;
            string message = string.Empty;

            // On failure, the validator fills titleText and message through ref parameters, and
            // these become the dialog's title and body.
            if (NicknameHelper.VaidationNickName(inputFieldNickName.text, ref titleText, ref message)) {
                // IsHaveKey is cleared in both branches, so it is true again only after
                // ValidateInput runs.
                IsHaveKey = false;
                ChangeNickName(inputFieldNickName.text);
            } else {
                IsHaveKey = false;
                SceneManager.Instance.ShowMessageDialog(titleText, message, OnClickOK);
            }
        }
    }

    private void ChangeNickName(string nickName) {
        var apiChangeNickName = new APIChangeNickName(nickName);
        // The completion callback passes the status code from the API object, not anything from
        // the result argument.
        apiChangeNickName.OnComplete = (result) => OnComplete(apiChangeNickName.StatusCode, nickName);
        apiChangeNickName.OnErrorGUI = (api, s) =>
        {
            var status = api.StatusCode;
            // 1004 and 1007 each have their own dialog, 200 shows nothing, and every other code
            // gets the unknown-error dialog.
            switch (status) {
                case 1004:
                    SceneManager.Instance.ShowMessageDialog(GameDefine.NICKNAME_NOT_GOOD_WORD, string.Empty, OnClickOK);
                    break;
                case 1007:
                    //ガラポンによるネーム変更不可なら
                    SceneManager.Instance.ShowMessageDialog(GameDefine.NICKNAME_CANNOT_CHANGE, string.Empty, OnClickOK);
                    break;
                case 200:
                    break;
                default:
                    SceneManager.Instance.ShowMessageDialog(GameDefine.NICKNAME_UNKOWN_MESSAGE, string.Empty, OnClickOK);
                    break;
            }
        };
        apiChangeNickName.Request();
    }

    public void OnComplete(int status, string newName) {
        // 200 is the only code that applies the new name, and 1004 uses the same dialog as in the
        // error path.
        switch (status) {
            case 1004:
                SceneManager.Instance.ShowMessageDialog(GameDefine.NICKNAME_NOT_GOOD_WORD, string.Empty, OnClickOK);
                break;
            case 200:
                ChangeNickNameSuccess(newName);
                break;
            default:
                SceneManager.Instance.ShowMessageDialog(GameDefine.NICKNAME_UNKOWN_MESSAGE, string.Empty, OnClickOK);
                break;
        }
    }

    public void ChangeNickNameSuccess(string newName) {
        //メインプレイヤーの名前変える
        SF.Get<UserInfoService>().SetNickname(newName);

        //名前変える成功
        SceneManager.Instance.ShowMessageDialog(GameDefine.NICKNAME_SUCCESS, string.Empty, OnClickOK);

        //フレンド一覧に変えた名前を反映させる
        if (MultiManager._Instance != null && MultiManager._Instance.IsConnected) {
            // Disconnect is called only when a MultiManager instance exists and reports being
            // connected.
            MultiManager._Instance.Disconnect(true);
        }
    }

    /// <summary>
    /// This is the dialog callback. It clears the input whatever arguments are passed.
    /// </summary>
    public void OnClickOK(params object[] args) {
        inputFieldNickName.text = string.Empty;
    }
    #endregion
}
