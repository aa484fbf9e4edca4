using System;
using System.Linq;
using AppData;
using Host;
using UnityEngine;
using Xunit;

// The monster jobs, played from My Page as the player taps: the footer's monster button, the monster menu's
// entries, the box's icons, the screens' own buttons; each test ends back on My Page.
// The footer and the shared monster box are beside the shown screen: their taps name them (ModuleMainMenu's footer
// buttons, the box's icon as "@monsterListMain[i]").
[Collection("Game")]
public class MonsterTests
{
    readonly GameHost game;

    public MonsterTests(GameFixture fixture) { game = fixture.Game; }

    void Footer(int index)
    {
        TapAndWait("ModuleMainMenu/FooterButton" + index + ":SwitchScene");
    }

    void TapAndWait(string method, params object[] args)
    {
        game.Tap(method, args);
        game.RunUntilIdle();
    }

    static MonsterBoxViewModel Box { get { return UnityEngine.Object.FindObjectOfType<MonsterBoxViewModel>(); } }

    void ClickIcon(UserMonster m)
    {
        TapAndWait("SceneMonsterBox(Clone):OnClickMonster", "@monsterListMain[" + Box.monsterListMain.ToList().FindIndex(i => i.UserMonster.Id == m.Id) + "]");
    }

    void Home()
    {
        Footer(1);
        Tutorial.DeclineCampaignOffer(game);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        Assert.Null(game.TopDialog);
    }

    [Fact]
    public void BoxDetailLockAndSort()
    {
        Footer(2);
        Assert.Equal(ContextEnum.SCENE_MONSTER_MENU, game.CurrentScreenEnum);
        TapAndWait("BtnMonsterBox:SwitchWithRef");
        Assert.Equal(ContextEnum.SCENE_MONSTER_BOX_MAIN, game.CurrentScreenEnum);
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        Assert.Equal(monsters.GetListAll().Count, Box.CurNumMonster);

        // Detail of a monster, its lock toggled: saved on leaving the detail.
        UserMonster m = monsters.GetListAll().First(x => !x.IsLocked);
        bool before = m.IsFavourite;
        ClickIcon(m);
        Assert.Equal(ContextEnum.SCENE_MONSTER_DETAIL, game.CurrentScreenEnum);
        Assert.Equal(m.Id, ((MonsterDetailView)game.CurrentScreen).UserMonster.Id);
        // Where it is got: the material detail dialog names the monster, and closes back to the detail.
        TapAndWait("OnShowMonsterArea");
        Assert.Equal(m.MasterMonster.Title, Assert.IsType<DialogMaterialDetails>(game.TopDialog).Name);
        TapAndWait("OnCloseDialog");
        Assert.Null(game.TopDialog);
        TapAndWait("OnClickLockMonster");
        TapAndWait("OnClickBack");
        Assert.Equal(ContextEnum.SCENE_MONSTER_BOX_MAIN, game.CurrentScreenEnum);
        Assert.Equal(!before, monsters.FindByIdFromDB(m.Id).IsFavourite);

        // Sort by level: the box's sort changes and the list is ordered by it.
        TapAndWait("SceneMonsterBox(Clone):OnSortClick");
        Assert.IsType<DialogSortMonsterViewModel>(game.TopDialog);
        TapAndWait("SortTypes/Level:Press");
        TapAndWait("OnConfirmSort");
        Assert.Null(game.TopDialog);
        Assert.Equal(MonsterService.UserMonsterSortEnum.LV, Box.preSortType);
        Assert.Equal(SF.Get<MonsterService>().GetList(MonsterService.UserMonsterSortEnum.LV).Select(x => x.Id), Box.monsterListMain.Select(i => i.UserMonster.Id));
        Home();
    }

    // Monsters, gold, materials and jewels reach the player as presents: the server stand-in holds them for the player
    // (UserGift records, as an operator's gifts), My Page's sync_server_data brings them, and the player receives each one
    // in the present box ("monster:ID", "gold:N", "material:ID:N", "jewel:ID:N"). Ends on My Page.
    void Present(params string[] gifts)
    {
        string me = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne().Id;
        System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();
        foreach (string spec in gifts)
        {
            string[] p = spec.Split(':');
            string id = "monster-test-gift-" + Guid.NewGuid().ToString("N");
            System.Collections.Generic.Dictionary<string, object> g = new System.Collections.Generic.Dictionary<string, object>
            {
                ["id"] = id, ["source_type"] = "ADMIN_SEND_GIFT", ["receive_date"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["title"] = "Gift", ["description"] = "", ["present_type"] = p[0].ToUpperInvariant(),
            };
            if (p[0] == "gold") g["gold"] = int.Parse(p[1]);
            else g[p[0] + "_obj"] = new System.Collections.Generic.Dictionary<string, object> { ["object_id"] = p[1], ["num"] = p.Length > 2 ? int.Parse(p[2]) : 1 };
            game.Server.State.AddServerRecord(me, "UserGift", id, System.Text.Json.JsonSerializer.Serialize(g));
            ids.Add(id);
        }
        Footer(2);
        Footer(1);
        Assert.True(game.RunUntil(x => ids.All(id => CRUDFactory.GetCRUDByModel<UserGift>().FindById(id) != null), 3000));
        TapAndWait("ButtonGiftBox:SwitchNow");
        foreach (string id in ids)
        {
            string rowName = game.CurrentScreen.GetComponentsInChildren<Foundation.Databinding.View.BindingContext>()
                .First(c => c.DataInstance is GiftItemModel gm && gm.UserGift.Id == id).name;
            TapAndWait("giftList/" + rowName + "/btnReceive:Call");
            while (game.TopDialog != null) TapAndWait("OnClickOK");
            Assert.Null(CRUDFactory.GetCRUDByModel<UserGift>().FindById(id));
        }
        Home();
    }

    UserMonster Give(string masterId)
    {
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        System.Collections.Generic.HashSet<string> had = new System.Collections.Generic.HashSet<string>(monsters.GetListAll().Select(x => x.Id));
        Present("monster:" + masterId);
        return monsters.GetListAll().Single(x => !had.Contains(x.Id));
    }

    void GiveGold(int gold) { Present("gold:" + gold); }

    [Fact]
    public void StrengthenWithMaterials()
    {
        UserMonster baseMonster = Give("1001"), same = Give("1002"), other = Give("1003");
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        GiveGold(5000);
        long gold = (long)users.FindOne().Gold;
        GameServer.User server = game.Server.State.Users.Values.OrderBy(u => u.UserId).First(); // the player: registered first
        int logs = server.ActionLogs.Count;
        Footer(2);
        TapAndWait("BtnStrengthen:SwitchWithRef");
        Assert.Equal(ContextEnum.SCENE_STRENGTHEN, game.CurrentScreenEnum);
        ClickIcon(baseMonster);
        Assert.Equal(ContextEnum.DIALOG_STRENGTHEN_CONFIRM, ((DialogStrengthenViewModel)game.TopDialog).CurrentContextEnum);
        TapAndWait("OnClickYesBtn");
        Assert.Equal(ContextEnum.SCENE_STRENGTHEN_INFO, game.CurrentScreenEnum);

        // The harmless mistake: no material chosen shows the game's message and nothing changes.
        TapAndWait("OnConfirmStrengthen");
        Assert.Equal(GameDefine.NO_SELECTED_MONSTER_MESSAGE, ((DialogMessageViewModel)game.TopDialog).Title);
        TapAndWait("OnClickOK");
        Assert.Equal(1, CRUDFactory.GetCRUDByModel<UserMonster>().FindByIdFromDB(baseMonster.Id).Level);

        TapAndWait("SelectSacrificedMonster");
        ClickIcon(same);
        ClickIcon(other);
        TapAndWait("ConfirmSelectMonster");
        TapAndWait("OnConfirmStrengthen");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_STRENGTHEN_RESULT, 3000));
        game.RunUntilIdle();

        // Exp: master exp x material level, x1.5 for the same attribute (150 + 100); gold: 200 x base level per material
        // plus each material kind's rarity constant (2 x 200 + 2 x 500).
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        UserMonster after = monsters.FindByIdFromDB(baseMonster.Id);
        UserMonster expected = monsters.FindByIdFromDB(baseMonster.Id).MonsterClone;
        expected.Level = 1;
        expected.Exp = 0;
        new StrengthenBL().MonsterLevelUp(expected, 250, false);
        Assert.Equal(expected.Level, after.Level);
        Assert.Equal(expected.Exp, after.Exp);
        Assert.True(after.Level > 1);
        Assert.Null(monsters.FindByIdFromDB(same.Id));
        Assert.Null(monsters.FindByIdFromDB(other.Id));
        Assert.Equal(gold - 1400, (long)users.FindOne().Gold);
        Assert.True(game.RunUntil(g => server.ActionLogs.Count > logs, 600));
        Home();
    }

    [Fact]
    public void EditTeam()
    {
        TeamService teams = SF.Get<TeamService>();
        UserMonster fresh = Give("1002");
        System.Collections.Generic.List<string> before = teams.FindById("1").UserMonsterIdList.ToList();
        Footer(2);
        TapAndWait("BtnEditTeam:SwitchWithRef");
        Assert.Equal(ContextEnum.SCENE_EDIT_TEAM_MONSTER, game.CurrentScreenEnum);
        TapAndWait("OnClickEdit");
        Assert.Equal(ContextEnum.SCENE_EDIT_TEAM_SELECT_MONSTER, game.CurrentScreenEnum);

        // A slot, then a box monster: the monster takes the slot.
        TapAndWait("Slot0:Press");
        ClickIcon(fresh);
        Assert.Equal(new[] { fresh.Id, before[1], before[2] }, teams.FindById("1").UserMonsterIdList);

        // Two slots: their monsters trade places.
        TapAndWait("Slot1:Press");
        TapAndWait("Slot2:Press");
        Assert.Equal(new[] { fresh.Id, before[2], before[1] }, teams.FindById("1").UserMonsterIdList);

        // Back as it was: a box monster, then a slot; and the two slots again.
        ClickIcon(CRUDFactory.GetCRUDByModel<UserMonster>().FindById(before[0]));
        TapAndWait("Slot0:Press");
        TapAndWait("Slot1:Press");
        TapAndWait("Slot2:Press");
        Assert.Equal(before, teams.FindById("1").UserMonsterIdList);
        Home();
        Assert.Equal("1", CRUDFactory.GetCRUDByModel<UserInfo>().FindOne().CurrentTeamId);
    }

    [Fact]
    public void SellMonsters()
    {
        UserMonster a = Give("1002"), b = Give("1003");
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        long gold = (long)users.FindOne().Gold;
        Footer(2);
        TapAndWait("BtnSellMonster:SwitchWithRef");
        Assert.Equal(ContextEnum.SCENE_SELL_MONSTER, game.CurrentScreenEnum);

        // The harmless mistake: a team monster is disabled in the sell box; tapping it selects nothing.
        string leader = SF.Get<TeamService>().FindById("1").UserMonsterIdList[0];
        ClickIcon(monsters.FindById(leader));
        Assert.Empty(Box.selectedMonster);

        ClickIcon(a);
        ClickIcon(b);
        TapAndWait("SellConfirm");
        Assert.Equal(ContextEnum.DIALOG_SELLING_RARE_CONFIRM, ((DialogContext)game.TopDialog).CurrentContextEnum);
        TapAndWait("OnClickYesBtn");
        // Gold: each sold monster's master price (100 each).
        Assert.Equal(gold + 200, (long)users.FindOne().Gold);
        Assert.Null(monsters.FindByIdFromDB(a.Id));
        Assert.Null(monsters.FindByIdFromDB(b.Id));
        Assert.NotNull(monsters.FindByIdFromDB(leader));
        Home();
    }

    [Fact]
    public void MaterialExchange()
    {
        // Master material 1 trades 5 for one of material 2.
        MaterialService materials = SF.Get<MaterialService>();
        Present("material:1:3");
        int have = materials.GetUserMaterialCount("1"), got = materials.GetUserMaterialCount("2");
        Footer(2);
        TapAndWait("BtnMaterial:SwitchWithRef");
        Assert.Equal(ContextEnum.SCENE_MATERIAL, game.CurrentScreenEnum);
        if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
        MaterialBoxController box = (MaterialBoxController)game.CurrentScreen;
        // The list item's button (it passes its binding context).
        void ClickMaterial()
        {
            TapAndWait("MaterialList/" + box.GetComponentsInChildren<Foundation.Databinding.View.BindingContext>()
                .First(c => c.DataInstance is UserMaterialDetails d && d.Id == "1").name + ":Call");
        }

        if (have < 5)
        {
            // The harmless mistake: too few to trade shows the game's NG dialog and nothing changes.
            ClickMaterial();
            Assert.IsType<DialogNGMaterialViewModel>(game.TopDialog);
            TapAndWait("OnClickBtnOk");
            Assert.Equal(have, materials.GetUserMaterialCount("1"));
            Present("material:1:" + (5 - have));
            have = 5;
            Footer(2);
            TapAndWait("BtnMaterial:SwitchWithRef");
            if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
            box = (MaterialBoxController)game.CurrentScreen;
        }
        ClickMaterial();
        Assert.IsType<DialogMaterialConfirmViewModel>(game.TopDialog);
        TapAndWait("OnClickYesBtn");
        Assert.IsType<DialogExchangeMaterialDone>(game.TopDialog);
        TapAndWait("OnClickBtnOk");
        Assert.Equal(have - 5, materials.GetUserMaterialCount("1"));
        Assert.Equal(got + 1, materials.GetUserMaterialCount("2"));
        Home();
    }

    [Fact]
    public void Evolve()
    {
        // Master 1004 (max level 1) evolves into 1005 with material pattern 3001: one of material 2 and 500 gold.
        UserMonster m = Give("1004");
        MaterialService materials = SF.Get<MaterialService>();
        Present("material:2:1");
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        int mats = materials.GetUserMaterialCount("2");
        Footer(2);
        TapAndWait("BtnEvolution:SwitchWithRef");
        Assert.Equal(ContextEnum.SCENE_EVOLUTION, game.CurrentScreenEnum);
        if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");

        if ((long)users.FindOne().Gold < 500)
        {
            // The harmless mistake: too little gold shows the game's dialog and nothing changes.
            ClickIcon(m);
            Assert.Equal(ContextEnum.SCENE_EVOLUTION_ACTION, game.CurrentScreenEnum);
            TapAndWait("OnEvolutionClick");
            Assert.IsType<DialogNotEnoughGoldViewModel>(game.TopDialog);
            TapAndWait("OnCancelClick");
            Assert.Equal("1004", monsters.FindByIdFromDB(m.Id).MonsterId);
            GiveGold(1000);
            Footer(2);
            TapAndWait("BtnEvolution:SwitchWithRef");
            if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
        }
        long gold = (long)users.FindOne().Gold;
        ClickIcon(m);
        Assert.Equal(ContextEnum.SCENE_EVOLUTION_ACTION, game.CurrentScreenEnum);
        TapAndWait("MaterialEvolutions/Material 0:OpenMaterialDetail"); // holding the required material shows its detail
        Assert.Equal("2", Assert.IsType<DialogMaterialDetails>(game.TopDialog).Material.Id);
        TapAndWait("OnCloseDialog");
        TapAndWait("OnEvolutionClick");
        Assert.IsType<DialogEvolutionConfirmViewModel>(game.TopDialog);
        TapAndWait("OnClickYesBtn");
        Assert.Equal(ContextEnum.SCENE_ANIMATION_EVOLUTION, game.CurrentScreenEnum);
        UserMonster after = monsters.FindByIdFromDB(m.Id);
        Assert.Equal("1005", after.MonsterId);
        Assert.Equal(1, after.Level);
        Assert.Equal(mats - 1, materials.GetUserMaterialCount("2"));
        Assert.Equal(gold - 500, (long)users.FindOne().Gold);
        Home();
    }

    [Fact]
    public void Awake()
    {
        // Master 1008's family awakes by RARE_GACHA (max level 1, up to 3 awakes): one over-limit level and 500 gold.
        UserMonster m = Give("1008");
        GiveGold(1000);
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        Footer(2);
        TapAndWait("BtnAwake:SwitchWithRef");
        Assert.Equal(ContextEnum.SCENE_AWAKE, game.CurrentScreenEnum);
        if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");

        // The harmless mistake: no over-limit level yet shows the game's message and nothing changes.
        ClickIcon(m);
        Assert.Equal(ContextEnum.SCENE_AWAKE_ACTION, game.CurrentScreenEnum);
        TapAndWait("OnClickOk");
        Assert.Equal(ContextEnum.DIALOG_MESSAGE, ((DialogContext)game.TopDialog).CurrentContextEnum);
        TapAndWait("OnClickOK");
        Assert.Equal(0, monsters.FindByIdFromDB(m.Id).Awake);

        // Over-limit 1 (as strengthening with a copy gives) and enough gold: the monster awakes.
        m = monsters.FindByIdFromDB(m.Id);
        m.OverLimitLevel = 1;
        SF.Get<MonsterService>().Update(m, false);
        long gold = (long)users.FindOne().Gold;
        TapAndWait("OnClickOk");
        Assert.IsType<DialogAwakeRareConfirmViewModel>(game.TopDialog);
        TapAndWait("OnClickOK");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_DETAIL && g.TopDialog == null, 3000));
        UserMonster after = monsters.FindByIdFromDB(m.Id);
        Assert.Equal(1, after.Awake);
        Assert.Equal(0, after.OverLimitLevel);
        Assert.Equal(gold - 500, (long)users.FindOne().Gold);
        TapAndWait("OnClickBack");
        Assert.Equal(ContextEnum.SCENE_AWAKE, game.CurrentScreenEnum);
        if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
        Home();
    }
    [Fact]
    public void Fuse()
    {
        // Master 1006 (max level 1) fuses into 1007 with monster pattern 4001: one monster 1003 and 300 gold.
        UserMonster m = Give("1006");
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        Footer(2);
        TapAndWait("BtnEvolution:SwitchWithRef");
        if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
        TapAndWait("OnFusionClick");
        if (!monsters.GetListAll().Any(x => x.MonsterId == "1003"))
        {
            // The harmless mistake: no material monster shows the game's message and nothing changes.
            ClickIcon(m);
            TapAndWait("OnFusionClick");
            Assert.IsType<DialogMessageViewModel>(game.TopDialog);
            TapAndWait("OnClickOK");
            Assert.Equal("1006", monsters.FindByIdFromDB(m.Id).MonsterId);
            Present("monster:1003", "gold:1000");
            Footer(2);
            TapAndWait("BtnEvolution:SwitchWithRef");
            if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
            TapAndWait("OnFusionClick");
        }
        else if ((long)users.FindOne().Gold < 300)
        {
            GiveGold(1000);
            Footer(2);
            TapAndWait("BtnEvolution:SwitchWithRef");
            if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
            TapAndWait("OnFusionClick");
        }
        long gold = (long)users.FindOne().Gold;
        int materials = monsters.GetListAll().Count(x => x.MonsterId == "1003");
        ClickIcon(m);
        TapAndWait("OnFusionClick");
        Assert.IsType<DialogEvolutionConfirmViewModel>(game.TopDialog);
        TapAndWait("OnClickYesBtn");
        Assert.Equal(ContextEnum.SCENE_ANIMATION_FUSION, game.CurrentScreenEnum);
        Assert.Equal("1007", monsters.FindByIdFromDB(m.Id).MonsterId);
        Assert.Equal(materials - 1, monsters.GetListAll().Count(x => x.MonsterId == "1003"));
        Assert.Equal(gold - 300, (long)users.FindOne().Gold);
        // The animation (blank skeleton art) runs to its end and shows its tap prompt; the tap opens the new monster.
        Assert.True(game.RunUntil(g => ((FusionAniViewModel)g.CurrentScreen).clickTag.activeSelf, 3000));
        TapAndWait("OnSwitchScene");
        Assert.Equal("1007", ((MonsterDetailView)game.CurrentScreen).UserMonster.MonsterId);
        TapAndWait("OnClickBack");
        Home();
    }

    [Fact]
    public void Transform()
    {
        // Master 1009 has no evolution or fusion but a transform evolution into 1010 (pattern 3001: one of material 2,
        // 500 gold); a transformed monster keeps the new master's max level.
        UserMonster m = Give("1009");
        MaterialService materials = SF.Get<MaterialService>();
        Present("material:2:1");
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        Footer(2);
        TapAndWait("BtnEvolution:SwitchWithRef");
        if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
        if ((long)users.FindOne().Gold < 500)
        {
            // The harmless mistake: too little gold shows the game's dialog and nothing changes.
            ClickIcon(m);
            TapAndWait("OnEvolutionClick");
            Assert.IsType<DialogNotEnoughGoldViewModel>(game.TopDialog);
            TapAndWait("OnCancelClick");
            Assert.Equal("1009", monsters.FindByIdFromDB(m.Id).MonsterId);
            GiveGold(1000);
            Footer(2);
            TapAndWait("BtnEvolution:SwitchWithRef");
            if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
        }
        long gold = (long)users.FindOne().Gold;
        int mats = materials.GetUserMaterialCount("2");
        ClickIcon(m);
        Assert.False(((SceneEvolutionActionViewModel)game.CurrentScreen).isNormalStatus);
        TapAndWait("OnEvolutionClick");
        TapAndWait("OnClickYesBtn");
        Assert.Equal(ContextEnum.SCENE_ANIMATION_EVOLUTION, game.CurrentScreenEnum);
        UserMonster after = monsters.FindByIdFromDB(m.Id);
        Assert.Equal("1010", after.MonsterId);
        Assert.Equal(30, after.Level);
        Assert.Equal(mats - 1, materials.GetUserMaterialCount("2"));
        Assert.Equal(gold - 500, (long)users.FindOne().Gold);
        Home();
    }

    [Fact]
    public void Rebirth()
    {
        // Master 1011 (max level 1, one active skill) is reborn by rebirth 5001: pattern 3001 (one of material 2, 500 gold).
        UserMonster m = Give("1011");
        MaterialService materials = SF.Get<MaterialService>();
        Present("material:2:1");
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        Footer(2);
        TapAndWait("BtnRebirth:SwitchWithRef");
        Assert.Equal(ContextEnum.SCENE_REBIRTH, game.CurrentScreenEnum);
        if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
        if ((long)users.FindOne().Gold < 500)
        {
            // The harmless mistake: too little gold shows the game's dialog and nothing changes.
            ClickIcon(m);
            TapAndWait("OnForgetRebirthSkill");
            Assert.IsType<DialogNotEnoughGoldViewModel>(game.TopDialog);
            TapAndWait("OnCancelClick");
            Assert.Equal(0, monsters.FindByIdFromDB(m.Id).RebirthTime);
            GiveGold(1000);
            Footer(2);
            TapAndWait("BtnRebirth:SwitchWithRef");
            if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
        }
        long gold = (long)users.FindOne().Gold;
        int hp = monsters.FindByIdFromDB(m.Id).RebirthHp;
        ClickIcon(m);
        Assert.Equal(ContextEnum.SCENE_REBIRTH_INFO, game.CurrentScreenEnum);
        // Rebirth without learning its skill: the skill rebirth dialog lists the skills the monster keeps.
        TapAndWait("OnForgetRebirthSkill");
        Assert.NotEmpty(((DialogSkillRebirthViewModel)game.TopDialog).CurrentQuests);
        TapAndWait("OnOkClick");
        Assert.Equal(ContextEnum.SCENE_REBIRTH_CONFIRM, game.CurrentScreenEnum);
        TapAndWait("OnRebirthConfirm");
        Assert.Equal(ContextEnum.SCENE_ANIMATION_REBIRTH, game.CurrentScreenEnum);
        UserMonster after = monsters.FindByIdFromDB(m.Id);
        Assert.Equal(1, after.RebirthTime);
        Assert.Equal(Math.Min(hp + 1, RebirthService.LIMIT_REBIRTH_VALUE), after.RebirthHp);
        Assert.Equal(gold - 500, (long)users.FindOne().Gold);
        Assert.True(game.RunUntil(g => ((RebirthAniViewModel)g.CurrentScreen).clickTag.activeSelf, 3000));
        TapAndWait("OnSwitchScene");
        TapAndWait("OnRebirthConfirm");
        Assert.Equal(ContextEnum.SCENE_REBIRTH, game.CurrentScreenEnum);
        if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
        Home();
    }
    [Fact]
    public void RuneShopEngrave()
    {
        // Master item exchange 7001 sells rune 6001 for 400 gold; the rune goes on a monster picked in the box.
        UserMonster m = Give("1002");
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        Footer(4);
        Assert.Equal(ContextEnum.SCENE_SHOP, game.CurrentScreenEnum);
        TapAndWait("OnClickRuneShop");
        Assert.Equal(ContextEnum.SCENE_RUNE_SHOP, game.CurrentScreenEnum);
        SceneRuneShopViewModel shop = (SceneRuneShopViewModel)game.CurrentScreen;
        // The list item's button (it passes its binding context).
        void ClickRune()
        {
            TapAndWait("listMonsterItem/" + shop.GetComponentsInChildren<Foundation.Databinding.View.BindingContext>()
                .First(c => c.DataInstance is RuneItemExchangeController r && r.CurItemExchange.Id == "7001").name + ":Call");
        }

        if ((long)users.FindOne().Gold < 400)
        {
            // The harmless mistake: too little gold shows the game's dialog and nothing changes.
            ClickRune();
            Assert.IsType<DialogNotEnoughGoldViewModel>(game.TopDialog);
            TapAndWait("OnCancelClick");
            Assert.True(string.IsNullOrEmpty(monsters.FindByIdFromDB(m.Id).ItemId));
            GiveGold(1000);
            Footer(4);
            TapAndWait("OnClickRuneShop");
            shop = (SceneRuneShopViewModel)game.CurrentScreen;
        }
        long gold = (long)users.FindOne().Gold;
        ClickRune();
        Assert.IsType<DialogMonsterItemBattleEngravedViewModel>(game.TopDialog);
        TapAndWait("OnClickOK");
        Assert.Equal(ContextEnum.SCENE_MONSTER_ITEM_SELECT_MONSTER, game.CurrentScreenEnum);
        ClickIcon(m);
        Assert.IsType<DialogMonsterItemResultsViewModel>(game.TopDialog);
        TapAndWait("OnClickYes");
        Assert.Equal(ContextEnum.SCENE_MONSTER_DETAIL, game.CurrentScreenEnum);
        Assert.Equal("6001", monsters.FindByIdFromDB(m.Id).ItemId);
        Assert.Equal(gold - 400, (long)users.FindOne().Gold);
        Home();
    }
    [Fact]
    public void RuneExchangeForAMonsterNoLongerOwnedKeepsTheGold()
    {
        // Master item exchange 7001 sells rune 6001 for 400 gold; a monster gone from the box gets no rune, and no gold is taken.
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        GiveGold(1000);
        long gold = (long)users.FindOne().Gold;
        BusinessResult result = SF.Get<ItemExchangeService>().ProcessExchange("7001", "monster-no-longer-owned", true);
        Assert.Equal(BusinessResult.FAIL, result.result);
        Assert.Equal(gold, (long)users.FindOne().Gold);
        Assert.Equal(gold, (long)users.FindOneFromDB().Gold);
        Assert.False(StorageHelper.IsInTransaction(true));
    }
    [Fact]
    public void SkillJewelLearnAndSell()
    {
        // Master jewel 8001 teaches skill 1002 and sells for 150 gold; master 1012 has skills 1001, 1003, 1004, 1005.
        UserMonster m = Give("1012");
        CRUD<UserSkillJewel> userJewels = CRUDFactory.GetCRUDByModel<UserSkillJewel>();
        System.Collections.Generic.HashSet<string> had = new System.Collections.Generic.HashSet<string>(userJewels.GetListAll().Select(j => j.Id));
        Present("jewel:8001:3");
        System.Collections.Generic.List<UserSkillJewel> jewels = userJewels.GetListAll().Where(j => !had.Contains(j.Id)).ToList();
        Assert.Equal(3, jewels.Count);
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        // The shared jewel box's icon of a jewel, as the box's icon passes it.
        void ClickJewel(UserSkillJewel j)
        {
            SkillBoxViewModel box = UnityEngine.Object.FindObjectOfType<SkillBoxViewModel>();
            TapAndWait("SceneSkillJewelBox(Clone):OnClickSkillBox", "@skillJewelListMain[" + box.skillJewelListMain.ToList().FindIndex(i => i.UserSkillJewel.Id == j.Id) + "]");
        }

        Footer(2);
        TapAndWait("BtnSkillJewelBox:SwitchWithRef");
        Assert.Equal(ContextEnum.SCENE_SKILL_JEWEL_BOX_HOLDER, game.CurrentScreenEnum);
        ClickJewel(jewels[0]);
        Assert.Equal(ContextEnum.SCENE_SKILL_JEWEL_DETAIL, game.CurrentScreenEnum);

        // The harmless mistake: a locked jewel cannot be learned; the game's message, nothing changes.
        TapAndWait("OnClickLockSkill");
        TapAndWait("OnClickLearnSkill");
        Assert.Equal(GameDefine.MESSAGE_SKILL_IS_LOCK, ((DialogMessageViewModel)game.TopDialog).Title);
        TapAndWait("OnClickOK");
        Assert.NotNull(userJewels.FindByIdFromDB(jewels[0].Id));
        TapAndWait("OnClickLockSkill");

        // Learn: the monster, then its second slot; the jewel's skill takes it and the jewel is used.
        TapAndWait("OnClickLearnSkill");
        Assert.Equal(ContextEnum.SCENE_MONSTER_HOLDER_LEARN_SKILL, game.CurrentScreenEnum);
        ClickIcon(m);
        Assert.IsType<SceneLearnSkillViewModel>(game.CurrentScreen);
        TapAndWait("OnSKillClick", "@FourSkillList[1]");
        TapAndWait("OnConfirmRemoveSkill");
        TapAndWait("OnClickYesBtn");
        Assert.Equal(ContextEnum.SCENE_REBIRTH_CONFIRM, game.CurrentScreenEnum);
        Assert.Equal(new[] { "1001", "1002", "1004", "1005" }, monsters.FindByIdFromDB(m.Id).ActiveSkillList.Select(k => k.Id));
        Assert.Null(userJewels.FindByIdFromDB(jewels[0].Id));
        TapAndWait("OnRebirthConfirm");

        // Sell the other two: 150 gold each.
        long gold = (long)users.FindOne().Gold;
        Footer(2);
        TapAndWait("BtnSellSkillJewel:SwitchWithRef");
        ClickJewel(jewels[1]);
        ClickJewel(jewels[2]);
        TapAndWait("SellConfirm");
        TapAndWait("OnClickYesBtn");
        Assert.Equal(gold + 300, (long)users.FindOne().Gold);
        Assert.Null(userJewels.FindByIdFromDB(jewels[1].Id));
        Assert.Null(userJewels.FindByIdFromDB(jewels[2].Id));
        Home();
    }
    [Fact]
    public void CollectionBookReward()
    {
        // Master series 9001 holds families 1002 and 1003; once both are collected its reward 900901 (300 gold) is received
        // on the series' screen, once.
        Give("1002");
        Give("1003");
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        CollectionRewardService collections = SF.Get<CollectionRewardService>();
        Assert.Equal(0, collections.GetUserCollectionReward("9001").ReceivedNormalCompleteTime);
        long gold = (long)users.FindOne().Gold;
        TapAndWait("OnClickCollectionReward");
        Assert.Equal(ContextEnum.SCENE_SERIES_LIST, game.CurrentScreenEnum);
        if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
        // The list's item showing the series (the list names its items by row number).
        SceneSeriesList list = (SceneSeriesList)game.CurrentScreen;
        int row = list.ListCollectionItem.ToList().FindIndex(c => c != null && c.Id == "9001");
        TapAndWait("List/" + row.ToString("000000") + "[0]:OnThisItemClick");
        Assert.Equal(ContextEnum.SCENE_COLLECTION_SCREEN_DETAIL, game.CurrentScreenEnum);
        // The reward popup, the completion animations and the reward dialog, each closed by its OK once it has played.
        for (int i = 0; i < 20 && game.TopDialog != null; i++)
        {
            TapAndWait("OnClickOK");
        }
        Assert.Null(game.TopDialog);
        Assert.True(collections.GetUserCollectionReward("9001").ReceivedNormalCompleteTime > 0);
        Assert.Equal(gold + 300, (long)users.FindOne().Gold);
        Home();
    }

    [Fact]
    public void CollectionBookOfAFriend()
    {
        // Dora, a friend the server stand-in knows, as her own client uploaded her: a UserInfo that lets others view her
        // collection book (can_view_collection), and her book: series 9001 with family 1002 collected, 1003 not.
        GameServer.State state = game.Server.State;
        GameServer.User me = state.FindUser(CRUDFactory.GetCRUDByModel<UserInfo>().FindOne().Id);
        GameServer.User dora = new GameServer.User { UserId = Guid.NewGuid().ToString("N").Substring(0, 24), CustomerId = "900000012", Nickname = "Dora", RegisterDate = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
        lock (state.SyncRoot)
        {
            state.Users[dora.UserId] = dora;
            foreach (GameServer.ServerRecord r in GameServer.State.DefaultInitialUserData(dora))
            {
                System.Text.Json.Nodes.JsonObject data = System.Text.Json.Nodes.JsonNode.Parse(r.Data).AsObject();
                if (r.Type == "UserInfo") data["can_view_collection"] = true;
                dora.SetRecord(r.Type, r.Id, data.ToJsonString());
            }
            // The records as her client's upload writes them (every key of UserCollectionReward/UserCollectionFamily.Serialize).
            dora.SetRecord("UserCollectionReward", "9001", "{\"version\":1,\"id\":\"9001\",\"series_collected_result\":\"NONE\",\"anim_collected_result\":\"NONE\",\"series_complete_time\":0,\"received_normal_complete_time\":0,\"progress\":1,\"list_new_monster\":[],\"list_limit_monster\":[],\"list_badge_new_already_show\":[],\"list_badge_limit_already_show\":[],\"last_default_monster\":[],\"list_monster_limit_anim\":[],\"list_family_limit_anim_already_show\":[],\"is_show_reward_already\":false,\"list_family_complete_time\":[]}");
            foreach (string family in new[] { "1002", "1003" })
            {
                bool had = family == "1002";
                dora.SetRecord("UserCollectionFamily", family, "{\"version\":1,\"id\":\"" + family + "\",\"list_monster_collected\":[" + (had ? "\"1002\"" : "") + "],\"list_monster_limit_collected\":[],\"normal_collected_result\":\"" + (had ? "NORMAL_COMPLETE" : "NONE") + "\",\"limit_collected_result\":\"NONE\",\"list_over_limit_monster_ui\":[]}");
            }
            me.Friends.Add(dora.UserId);
            dora.Friends.Add(me.UserId);
        }
        // The friend sync of the next login and its friends' user info (SyncViewModel.UpdateUserInfoCommon).
        Loom.Current.StartCoroutine(SyncUserFriend.SyncFriend());
        Assert.True(game.RunUntil(g => CRUDFactory.GetCRUDByModel<UserFriend>().FindById(dora.UserId) != null, 600));
        Loom.Current.StartCoroutine(UserInfoService.GetUserInfoCommon(() => { }, (a, e) => { }, SF.Get<UserInfoCommonService>().GetAllUserId(SF.Get<UserFriendService>().GetListFriendId())));
        Assert.True(game.RunUntil(g => CRUDFactory.GetCRUDByModel<UserFriend>().FindById(dora.UserId).UserCommon != null, 600));

        // Friends, the friend list, Dora's row, her info's collection button: her series list, then series 9001.
        Footer(5);
        TapAndWait("BtnFriendList:SwitchNow");
        FriendListController friends = (FriendListController)game.CurrentScreen;
        TapAndWait("OnFriendItemClick", "@FriendListControl[" + friends.FriendListControl.FindIndex(c => c.CurFriendInfo != null && c.CurFriendInfo.Id == dora.UserId) + "]");
        Assert.Equal(ContextEnum.SCENE_FRIEND_INFO, game.CurrentScreenEnum);
        TapAndWait("OnClickCollectionReward");
        if (game.TopDialog is DialogWebViewViewModel) TapAndWait("ClickBack");
        SceneSeriesList list = (SceneSeriesList)game.CurrentScreen;
        Assert.Equal(dora.UserId, list.ViewUserId);
        Assert.True(game.RunUntil(g => list.ListCollectionItem.Any(c => c != null && c.Id == "9001"), 600));
        Assert.Equal(1, list.ListCollectionItem.Single(c => c != null && c.Id == "9001").Progress);
        TapAndWait("List/" + list.ListCollectionItem.ToList().FindIndex(c => c != null && c.Id == "9001").ToString("000000") + "[0]:OnThisItemClick");
        SceneCollectionScreenDetail detail = (SceneCollectionScreenDetail)game.CurrentScreen;
        Assert.False(detail.IsMyself);
        Assert.True(game.RunUntil(g => detail.ProgressCollection == string.Format(GameDefine.PROGRESS_FORMAT, 1, 2), 600));
        // Her slots: family 1002 shown collected (no shadow), 1003 as a shadow, the rest empty.
        Assert.Equal(new[] { "True False", "True True", "False False" }, detail.listItemCollection.Take(3).Select(i => i.IsHaveData + " " + (i.IsHaveData && i.IsShowShadow)));
        Home();
    }

    [Fact]
    public void MonsterBookSortedByRarity()
    {
        // The monster menu's book: every master monster shown in the collection, sorted by the sort dialog's Rarity entry
        // and filtered by its Fire button: the discovered fire ones, by rarity (unfiltered, the undiscovered ones follow).
        Footer(2);
        TapAndWait("BtnMonsterCollection:SwitchNow");
        SceneMonsterCollectionViewModel book = (SceneMonsterCollectionViewModel)game.CurrentScreen;
        Assert.Equal(CRUDFactory.GetCRUDByModel<MasterMonster>().GetListAll().Count(m => !m.NotShowInCollection), book.ListCollection.Count);
        TapAndWait("OnSortClick");
        TapAndWait("SortTypes/Rarity:Press");
        TapAndWait("Elements/Fire:Press");
        TapAndWait("OnConfirmSort");
        Assert.Equal("Rarity", book.SortText);
        System.Collections.Generic.List<MonsterCollectionIconController> shown = book.ListCollection.ToList();
        Assert.All(shown, i => Assert.Equal(AttributeTypeEnum.FIRE, i.userMonster.AttributeType)); // one tap on Fire picks it
        int known = shown.Count(i => i.SortPriority == 1);
        Assert.True(known > 0 && shown.Skip(known).All(i => i.SortPriority == 0));
        Assert.Equal(shown.Take(known).Select(i => i.userMonster.Rarity).OrderByDescending(r => r), shown.Take(known).Select(i => i.userMonster.Rarity));
        Home();
    }

    void Favourite(bool on, params UserMonster[] chosen)
    {
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        foreach (UserMonster m in chosen) { UserMonster held = monsters.FindById(m.Id); held.IsFavourite = on; monsters.Update(held); }
    }

    // From the strengthen screen: a base monster and two new materials chosen in the material box.
    (UserMonster, UserMonster) ChooseTwoMaterials()
    {
        UserMonster baseMonster = Give("1001"), one = Give("1002"), two = Give("1003");
        Footer(2);
        TapAndWait("BtnStrengthen:SwitchWithRef");
        ClickIcon(baseMonster);
        TapAndWait("OnClickYesBtn");
        TapAndWait("SelectSacrificedMonster");
        ClickIcon(one);
        ClickIcon(two);
        return (one, two);
    }

    // Two chosen materials marked favourite before the info screen shows: both leave the choice, so neither is consumed.
    [Fact]
    public void StrengthenInfoDropsEveryFavouriteMaterial()
    {
        (UserMonster one, UserMonster two) = ChooseTwoMaterials();
        Favourite(true, one, two);
        TapAndWait("ConfirmSelectMonster");
        Assert.Equal(ContextEnum.SCENE_STRENGTHEN_INFO, game.CurrentScreenEnum);
        Assert.Empty(((StrengthenInfoViewModel)game.CurrentScreen).listSacrificedMonster);
        Assert.Empty(UnityEngine.Object.FindObjectOfType<StrengthenBoxController>().listSacrificedMonster);
        Favourite(false, one, two);
        Home();
    }

    // Two chosen materials marked favourite before the material box opens again: both leave the box's choice.
    [Fact]
    public void StrengthenBoxDropsEveryFavouriteMaterial()
    {
        (UserMonster one, UserMonster two) = ChooseTwoMaterials();
        TapAndWait("ConfirmSelectMonster");
        Assert.Equal(2, ((StrengthenInfoViewModel)game.CurrentScreen).listSacrificedMonster.Count);
        Favourite(true, one, two);
        TapAndWait("SelectSacrificedMonster");
        Assert.Equal(ContextEnum.SCENE_STRENGTHEN, game.CurrentScreenEnum);
        Assert.Empty(UnityEngine.Object.FindObjectOfType<StrengthenBoxController>().listSacrificedMonster);
        Favourite(false, one, two);
        Home();
    }

    // The evolution business logic with two of the recipe's material (pattern 3001 asks one): one is left.
    [Fact]
    public void EvolutionLogicTakesOnlyTheRecipeQuantity()
    {
        UserMonster m = Give("1004");
        Present("material:2:2", "gold:1000");
        CRUD<UserInfo> users = CRUDFactory.GetCRUDByModel<UserInfo>();
        CRUD<UserMonster> monsters = CRUDFactory.GetCRUDByModel<UserMonster>();
        CRUD<UserMaterial> userMaterials = CRUDFactory.GetCRUDByModel<UserMaterial>();
        UserInfo me = users.FindOne();
        long gold = me.Gold;
        UserMaterial held = userMaterials.FindById("2");
        int mats = held.Quantity;
        EvoMonsterBL.EvoMonsterBLResult result = (EvoMonsterBL.EvoMonsterBLResult)new EvoMonsterBL(me, monsters.FindById(m.Id),
            new System.Collections.Generic.List<UserMaterial> { held }, CRUDFactory.GetCRUDByModel<MasterMaterialPattern>().FindById("3001")).Submit();
        Assert.Equal(BusinessResult.SUCCESS, result.result);
        Assert.Equal(mats - 1, SF.Get<MaterialService>().GetUserMaterialCount("2"));
        // Only the local records were changed: put back as the server holds them.
        monsters.Delete(result.UserMonsterNew);
        monsters.Insert(m);
        held.Quantity = mats;
        userMaterials.Update(held);
        me.Gold = gold;
        users.Update(me);
    }
}
