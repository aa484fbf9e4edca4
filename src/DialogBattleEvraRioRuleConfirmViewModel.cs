/*
 * Shows three choices and reports the player's pick through DialogCallBack: 0 for evrario, 1 for
 * arena and 2 for help. The help choice also opens a web page built from the server URL. When that
 * page closes, OnCloseBattlePopup shows the rule-confirm dialog again.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Runtime.CompilerServices;
using Foundation.Databinding.Model;
using Foundation.Databinding;

public class DialogBattleEvraRioRuleConfirmViewModel : DialogContext
{

    public DialogBattleEvraRioRuleConfirmViewModel()
    {

    }

    public void OnSelectEvrarioMode()
    {
        DialogCallBack(0);
    }

    public void OnSelectArenaMode()
    {
        DialogCallBack(1);
    }

    public void OnCloseBattlePopup(params object[] args)
    {
        // CustomCallbacks must hold at least three entries; they are passed on in order, so the
        // reopened dialog reports to the same handlers.
        SceneManager.Instance.ShowDialogPushWithoutHandle(
            ContextEnum.DIALOG_BATTLE_EVRARIO_RULE_CONFIRM,
            DialogContext.CreateCallBacks(
                CustomCallbacks[0],
                CustomCallbacks[1],
                CustomCallbacks[2]
            ));
    }

    public void OnSelectHelpMode()
    {
        DialogCallBack(2);
        var url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_CHOSE_EVRARIO_RULE, SettingHelper.WebParam()) ;
        SceneManager.Instance.ShowDialogPushWithoutHandle(
			ContextEnum.DIALOG_WEB_VIEW, 
			DialogContext.CreateCallBacks(new BaseContext.Callback(OnCloseBattlePopup)),
			HelpViewModel.WebStaticType.HelpChoseRuleEvrario, url);
    }
}
