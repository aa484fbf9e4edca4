/*
 * Lists the monsters a select ticket offers and grants the one the user confirms. PassParams fills
 * the bound list from the ticket and stores the gift id. OnMonsterClick looks up the clicked
 * monster and opens a confirm dialog. On confirm, the dialog's callback receives the monster,
 * deletes the gift, syncs and switches to the new-monster animation scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using AppData;

public class SceneSelectTicketMonster : SceneContext
{
    private MonsterService monsterService = SF.Get<MonsterService>();

    /// <summary>
    /// Bound to the view; each entry carries the thumbnail and monster id of one offered monster.
    /// </summary>
    public ObservableCollection<MonsterEventTicketDrop> MonsterDropsList = new ObservableCollection<MonsterEventTicketDrop>();

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    /// <summary>
    /// "-1" means no gift id was passed; PassParams resets it on every call.
    /// </summary>
    private string giftInfoId = "-1";

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // Clearing first keeps monsters from an earlier ticket out of the new list.
        MonsterDropsList.Clear();
        giftInfoId = "-1";
        if (args != null && args.Length > 0)
        {
            // The cast is direct, so a non-ticket first argument throws instead of being ignored.
            MasterSelectTicket ticketInfo = (MasterSelectTicket)args[0];
            if (ticketInfo != null)
            {
                foreach (var monster in ticketInfo.MasterMonsterList)
                {
                    if (monster != null)
                    {
                        MonsterDropsList.Add(new MonsterEventTicketDrop(monster.ThumbnailImageId, true, "-1", monster.Id));
                    }
                }
            }

            if (args.Length > 1)
            {
                giftInfoId = (string)args[1];
            }
        }
    }

    public void OnMonsterClick(BindingContext curBindingData)
    {
        MonsterEventTicketDrop dropData = curBindingData.DataInstance as MonsterEventTicketDrop;
        if (dropData != null)
        {
            var monsterId = dropData.MonsterId;
            AppData.MasterMonster master = monsterService.FindMasterMonsterById(monsterId);
            // The callback captures master and reads giftInfoId when confirmed, not when clicked.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_USE_SELECT_TICKET_MONSTER, DialogContext.CreateCallBacks(new BaseContext.Callback(delegate (object[] param) {
                Debug.LogError(master.Title);
                Gamerewardservice gamerewardservice = SF.Get<Gamerewardservice>();
                List<CommonObj.Reward> rewards = new List<CommonObj.Reward>() { new CommonObj.Reward() {RewardType = RewardTypeEnum.MONSTER, MonsterId = master.Id, Num = 1 } };
                BusinessResult ret = gamerewardservice.ReceiveMonster(rewards, true);
                // On failure nothing follows: the gift stays and no scene switch happens.
                if (ret.result == BusinessResult.SUCCESS)
                {
                    GiftboxService service = SF.Get<GiftboxService>();
                    service.Delete(giftInfoId);
                    UserDataSyncService.SyncForLogic(DataLogicType.RECEIVED_GIFT);
                    AppData.UserMonster newMonster = monsterService.NewMonsterToShowDetail(master.Id);
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_NEW_MONSTER, GameDefine.INDEX_FOR_SELECT_TICKET_RESULT, newMonster);
                }
            })), string.Empty, string.Format(GameDefine.SELECT_TICKET_USE_CONTENT, master.Title), GameDefine.SELECT_TICKET_CONFIRM_CONFIRM, GameDefine.SELECT_TICKET_CONFIRM_CANCEL, master);
        }
    }
}
