/*
 * Collects resource id strings from master data, the player's data and app settings into one list,
 * which GetAllResource returns. GetAllResource starts from GetListFeatureResource,
 * GetResourceBattle and GetResourceAppConfig, then appends monster, font, tip, guild and fixed
 * ids. The From* helpers walk the data graph: area to stage to wave or enemy team, then to enemy
 * or monster, then to skill, then to skill effect. Each helper returns a fresh list that its
 * caller appends. Duplicates are removed only where a Contains check is made. A small StopWatch
 * class in the Battle namespace logs elapsed time.
 */
using System.Collections.Generic;
using UnityEngine;
using AppData;
using Object = UnityEngine.Object;
using System;
using Battle;

/// <summary>
/// Holds no fields, so every call reads the CRUD stores and services again and builds new lists;
/// results reflect the data at call time.
/// </summary>
public class ResourceMission1To5
{
		public ResourceMission1To5 ()
		{

		}

		/// <summary>
		/// Only the first three parts are assembled before the rest is appended, so their ids come
		/// first in the result. The list is not deduplicated as a whole, so the same id can appear
		/// many times across sections.
		/// </summary>
		public List<string> GetAllResource ()
		{
				// The feature list is the base list, and the later parts are appended to it in
				// place.
				List<string> lstAssetPath = GetListFeatureResource ();
				lstAssetPath.AddRange (GetResourceBattle ());
				lstAssetPath.AddRange (GetResourceAppConfig ());

				//Get Resource in monster
				List<MasterMonster> arrMonster = CRUDFactory.GetCRUDByModel<MasterMonster> ().GetListAll ();
				CRUD<MasterResource> resourceCRUD = CRUDFactory.GetCRUDByModel<MasterResource> ();
				// Adds the thumbnail of every master monster, not only the owned ones, skipping
				// empty ids.
				foreach (MasterMonster m in arrMonster) {
						if (!string.IsNullOrEmpty (m.ThumbnailImageId)) {
								lstAssetPath.Add (m.ThumbnailImageId);
						}
				}


				//Default font
				string resDefaultFont = SF.Get<MasterAppSettingService> ().GetDefaultFont ();
				if (!string.IsNullOrEmpty (resDefaultFont)) {
						lstAssetPath.Add (resDefaultFont);
				}
				string resIntrResource = null;
				// The intro id is added without an emptiness check, so a config with an empty
				// IntroResource3 still adds an entry.
				if (SF.Get<MasterAppSettingService> ().GetConfig<IntroGameConfig> () != null) {
						resIntrResource = SF.Get<MasterAppSettingService> ().GetConfig<IntroGameConfig> ().IntroResource3;

						lstAssetPath.Add (resIntrResource);
				}
				//Tip
				List<MasterTip> arrMasterTip = CRUDFactory.GetCRUDByModel<MasterTip> ().GetListAll ();
				foreach (MasterTip mt in arrMasterTip) {
						string resImage = mt.ImageResourceId;
						if (!string.IsNullOrEmpty (resImage)) {
								// Only tips of type SINGLE contribute their image; tips of other
								// types are ignored even if they have an image id.
								if (mt.TipType == TipTypeEnum.SINGLE) {
										lstAssetPath.Add (resImage);
								}
						}
				}
				CRUD<MasterMonster> monsterCRUD = CRUDFactory.GetCRUDByModel<MasterMonster> ();
				List<UserMonster> arrMybox = CRUDFactory.GetCRUDByModel<UserMonster> ().GetListAll ();
				List<UserFriend> arrFriend = CRUDFactory.GetCRUDByModel<UserFriend> ().GetListAll ();

				foreach (UserFriend friend in arrFriend) {
						MasterMonster mMosnter = monsterCRUD.FindById (friend.UserCommon.Leader.MonsterId.ToString ());
						if (mMosnter != null) {
								List<string> arrResourcePath = FromMonster (mMosnter);
						}
				}

				// Owned monsters get the full FromMonster expansion with skills and all image ids.
				// A box entry whose MonsterId has no master record is skipped.
				foreach (UserMonster uMonster in arrMybox) {
						MasterMonster mMonster = monsterCRUD.FindById (uMonster.MonsterId);

						if (mMonster != null) {

								List<string> arrResourcePath = FromMonster (mMonster);
								lstAssetPath.AddRange (arrResourcePath);
						}

				}
				// The notify id and every id in GuildChatNotifyResourceList are added unfiltered,
				// and only when a GuildConfig exists.
				GuildConfig guildConfig = SF.Get<MasterAppSettingService> ().GetConfig<GuildConfig> ();
				if (guildConfig != null) {
						string chatNotifyResourceId = guildConfig.GuildChatNotifyResourceId;
						lstAssetPath.Add (chatNotifyResourceId);
						foreach (var item in guildConfig.GuildChatNotifyResourceList) {
								lstAssetPath.Add (item.Id);
						}
				}
				// These fixed ids are appended on every call, whatever the data holds.
				lstAssetPath.Add ("8331");
				lstAssetPath.Add ("8332");
				lstAssetPath.Add ("8333");
				lstAssetPath.Add ("8334");
				lstAssetPath.Add ("8335");
				lstAssetPath.Add ("8336");
				lstAssetPath.Add ("8337");

				return lstAssetPath;
		}

		/// <summary>
		/// Reads the PushMissionResource and CommonResource configs and adds their image ids as
		/// they are, without null or empty checks. Only the GuildConfig is guarded against being
		/// missing.
		/// </summary>
		List<string> GetResourceAppConfig ()
		{
			List<string> lstAssetPath = new List<string>();
			MasterAppSettingService masterAppSettingService = SF.Get<MasterAppSettingService> ();
			PushMissionResource pushMission = masterAppSettingService.GetConfig<PushMissionResource> ();

			// pushMission is dereferenced directly, so this path relies on the PushMissionResource
			// config being present.
			lstAssetPath.Add (pushMission.BannerLockGachiId);
			lstAssetPath.Add (pushMission.BannerLockPvpId);
			lstAssetPath.Add (pushMission.GachaImageId);
			lstAssetPath.Add (pushMission.EditTeamImageId);
			lstAssetPath.Add (pushMission.ClearRewardImageId);
			lstAssetPath.Add (pushMission.AutoImageId);

			lstAssetPath.Add (masterAppSettingService.GetConfig<CommonResource>().StrengthenAnimLimitImage);
			lstAssetPath.Add (masterAppSettingService.GetConfig<CommonResource>().ImageTreasureBronze);
			lstAssetPath.Add (masterAppSettingService.GetConfig<CommonResource>().ImageTreasureGold);
			lstAssetPath.Add (masterAppSettingService.GetConfig<CommonResource>().ImageTreasureRainbow);
			lstAssetPath.Add (masterAppSettingService.GetConfig<CommonResource>().ImageTreasureSilver);
			lstAssetPath.Add (masterAppSettingService.GetConfig<CommonResource>().ImageBgMission);
			lstAssetPath.Add (masterAppSettingService.GetConfig<CommonResource>().LearnSkillImageId);
			lstAssetPath.Add (masterAppSettingService.GetConfig<CommonResource>().EffortRewardImageId);

			// The guild lock banner is added only when a GuildConfig is present.
			if (masterAppSettingService.GetConfig<GuildConfig>()  != null ) {
				lstAssetPath.Add (masterAppSettingService.GetConfig<GuildConfig>().LockGuildBannerId);
				}

			return lstAssetPath;	
		}

		/// <summary>
		/// Returns the popup and reward ids of one mission, then the ids of the push missions for
		/// three scenes. The entries may be null or empty, and callers filter them. If missionId
		/// has no record, only the push mission ids are returned, so the result is the same for
		/// every unknown id.
		/// </summary>
		List<string> GetListResourceMasterMission (string missionId)
		{
				List<string> lstReourcePath = new List<string> ();
				MasterMission mMission = SF.Get<MissionService> ().FindById (missionId);
				if (mMission != null) {
						lstReourcePath.Add (mMission.PopupDarkImageId);
						lstReourcePath.Add (mMission.PopupEndAnimationId);
						lstReourcePath.Add (mMission.PopupEndImageId);
						lstReourcePath.Add (mMission.PopupFireImageId);
						lstReourcePath.Add (mMission.PopupLightImageId);
						lstReourcePath.Add (mMission.PopupStartImageId);
						lstReourcePath.Add (mMission.PopupTreeImageId);
						lstReourcePath.Add (mMission.PopupWaterImageId);
						lstReourcePath.Add (mMission.RewardAnimationId);
						lstReourcePath.Add (mMission.RewardImageId);
				}
				// add missions push top screen
				MasterMission mMissionMonSell = SF.Get<MissionService> ().CheckPushMission (SceneTypeEnum.MONSTER_SELL);
				if (mMissionMonSell != null) {
						lstReourcePath.Add (mMissionMonSell.PopupStartImageId);
						lstReourcePath.Add (mMissionMonSell.PopupEndImageId);
				}
				mMissionMonSell = null;
					mMissionMonSell = SF.Get<MissionService> ().CheckPushMission (SceneTypeEnum.MONSTER_REBIRTH);
				if (mMissionMonSell != null) {
						lstReourcePath.Add (mMissionMonSell.PopupStartImageId);
				}
				mMissionMonSell = null;
						mMissionMonSell = SF.Get<MissionService> ().CheckPushMission (SceneTypeEnum.INVITE_FRIEND);
				if (mMissionMonSell != null) {
						lstReourcePath.Add (mMissionMonSell.PopupStartImageId);
						lstReourcePath.Add (mMissionMonSell.PopupEndImageId);
				}
				return lstReourcePath;
		}

		/// <summary>
		/// Builds the base list for GetAllResource. It takes material icons, the version 2.1 to 2.5
		/// missions, the reward monsters of mission 2.4, the resources of area 1's waves, the
		/// images of areas 1 to 6, login bonus stamp images, the friend banner and the
		/// new-monster-pass id. Most sections skip empty ids and ids already in the list. The
		/// material icons, the 2.4 reward animations and the banner images are added without that
		/// check.
		/// </summary>
		private List<string> GetListFeatureResource ()
		{
				List<string> lstReourcePath = new List<string> ();
				List<MasterMaterial> lstMasterMaterial = CRUDFactory.GetCRUDByModel<MasterMaterial> ().GetListAll ();
				foreach (MasterMaterial uMaterial in lstMasterMaterial) {
						lstReourcePath.Add (uMaterial.IconId);
				}

				// Each mission block filters empty ids and ids already collected. If two missions
				// share a popup image, it is listed once.
				foreach (string res in GetListResourceMasterMission(GameDefine.MISSION_VER2_1)) {
						if (!string.IsNullOrEmpty (res) && !lstReourcePath.Contains (res)) {
								lstReourcePath.Add (res);
						}
				}
				foreach (string res in GetListResourceMasterMission(GameDefine.MISSION_VER2_2)) {
						if (!string.IsNullOrEmpty (res) && !lstReourcePath.Contains (res)) {
								lstReourcePath.Add (res);
						}
				}

				foreach (string res in GetListResourceMasterMission(GameDefine.MISSION_VER2_3)) {
						if (!string.IsNullOrEmpty (res) && !lstReourcePath.Contains (res)) {
								lstReourcePath.Add (res);
						}
				}
				foreach (string res in GetListResourceMasterMission(GameDefine.MISSION_VER2_4)) {
						if (!string.IsNullOrEmpty (res) && !lstReourcePath.Contains (res)) {
								lstReourcePath.Add (res);
						}
				}
				CRUD<MasterMonster> monsterCRUD = CRUDFactory.GetCRUDByModel<MasterMonster> ();
				CRUD<MasterGameReward> masterGameRewardCRUD = CRUDFactory.GetCRUDByModel<MasterGameReward> ();
				// For mission 2.4 the reward is loaded with FindByIdFromDB, and each reward
				// monster's AnimationId is added. Monster ids without a master record are skipped.
				MasterMission mVer24Mission = SF.Get<MissionService> ().FindById (GameDefine.MISSION_VER2_4);
				if (mVer24Mission != null) {
						MasterGameReward mGameReward = masterGameRewardCRUD.FindByIdFromDB (mVer24Mission.RewardId);
						if (mGameReward.MonsterList != null) {
								foreach (var item in mGameReward.MonsterList) {
										MasterMonster monster = monsterCRUD.FindById (item.Id);
										if (monster != null) {
												lstReourcePath.Add (monster.AnimationId);
										}
								}
						}
				}
				foreach (string res in GetListResourceMasterMission(GameDefine.MISSION_VER2_5)) {
						if (!string.IsNullOrEmpty (res) && !lstReourcePath.Contains (res)) {
								lstReourcePath.Add (res);
						}
				}


				// Area 1 is read through AreaService as a user area, so nothing is added when that
				// lookup returns null. Its stages are taken from StageIds in order, and each wave
				// is expanded through FromWave.
				UserArea uArea1 = SF.Get<AreaService> ().FindById ("1");
				if (uArea1 != null) {// find all area 1 resource

						MasterArea mArea1 = uArea1.MasterArea;

						for (int i = 0; i < mArea1.StageIds.Count; i++) {
								MasterStage mStage = SF.Get<StageService> ().FindMasterStage (mArea1.StageIds [i]);

								if (mStage != null) {
										foreach (var wave in mStage.WaveList) {

												foreach (string res in FromWave(wave.Id)) {
														if (!string.IsNullOrEmpty (res) && !lstReourcePath.Contains (res)) {
																lstReourcePath.Add (res);
														}
												}


										}
								}
						}
				}


				// The ids "1" to "6" are built by string concatenation. Each area found
				// contributes up to four images, with empty and repeated ids skipped.
				for (int i = 1; i <= 6; i++) {
						UserArea uArea = SF.Get<AreaService> ().FindById ("" + i);
						if (uArea != null) {
								MasterArea mArea = uArea.MasterArea;
								// image id
								if (!string.IsNullOrEmpty (mArea.ImageId) && !lstReourcePath.Contains (mArea.ImageId)) {
										lstReourcePath.Add (mArea.ImageId);
								}
								// image popup introduce 
								if (!string.IsNullOrEmpty (mArea.ImagePopupIntroduceId) && !lstReourcePath.Contains (mArea.ImagePopupIntroduceId)) {
										lstReourcePath.Add (mArea.ImagePopupIntroduceId);
								}
								// image clear reward banner
								if (!string.IsNullOrEmpty (mArea.ImageClearRewardBannerId) && !lstReourcePath.Contains (mArea.ImageClearRewardBannerId)) {
										lstReourcePath.Add (mArea.ImageClearRewardBannerId);
								}
								// image clear reward AreaListId
								if (!string.IsNullOrEmpty (mArea.ImageClearRewardAreaListId) && !lstReourcePath.Contains (mArea.ImageClearRewardAreaListId)) {
										lstReourcePath.Add (mArea.ImageClearRewardAreaListId);
								}

						}
				}
				// Walks the player's login bonus stamp masters. Each adds its title image and
				// animation, then one image per bonus reward.
				for (int i = 0; i < SF.Get<LoginBonusStampService> ().UserGetLoginBonusStampMaster.Count; i++) {
						MasterLoginBonusStamp mLoginBonusMaster = SF.Get<LoginBonusStampService> ().UserGetLoginBonusStampMaster [i];
						if (!string.IsNullOrEmpty (mLoginBonusMaster.TitleImageId) && !lstReourcePath.Contains (mLoginBonusMaster.TitleImageId)) {
								lstReourcePath.Add (mLoginBonusMaster.TitleImageId);
						}
						if (!string.IsNullOrEmpty (mLoginBonusMaster.AnimationId) && !lstReourcePath.Contains (mLoginBonusMaster.AnimationId)) {
								lstReourcePath.Add (mLoginBonusMaster.AnimationId);
						}
						List<MasterGameReward> lstGetBonus = SF.Get<LoginBonusStampService> ().getListBonus (mLoginBonusMaster);
						// The image starts as the reward's ImageId and is replaced by each later
						// non-empty list's first entry. The order is monster thumbnail, then jewel
						// skill image, then material icon, then ticket image, so the last matching
						// kind wins. For example, a reward with both a monster and a material ends
						// with the material's IconId.
						foreach (MasterGameReward gameReward in lstGetBonus) {
								string imgId = gameReward.ImageId;
								if (gameReward.MonsterList != null && gameReward.MonsterList.Count > 0) {
										MasterMonster monster = CRUDFactory.GetCRUDByModel<MasterMonster> ().FindById (gameReward.MonsterList [0].Id);
										imgId = monster.ThumbnailImageId;
								}
								if (gameReward.JewelList != null && gameReward.JewelList.Count > 0) {
										
										MasterSkill jewel = CRUDFactory.GetCRUDByModel<MasterSkillJewel> ().FindById (gameReward.JewelList [0].Id).MasterSkill;
										imgId = jewel.ImageId;
								}
								if (gameReward.MaterialList != null && gameReward.MaterialList.Count > 0) {
										MasterMaterial material = CRUDFactory.GetCRUDByModel<MasterMaterial> ().FindById (gameReward.MaterialList [0].Id);
										imgId = material.IconId;
								}
								if (gameReward.QuestTicketList != null && gameReward.QuestTicketList.Count > 0) {
										MasterQuestTicket ticket = CRUDFactory.GetCRUDByModel<MasterQuestTicket> ().FindById (gameReward.QuestTicketList [0].Id);
										imgId = ticket.ImageId;
								}
								if (!string.IsNullOrEmpty (imgId) && !lstReourcePath.Contains (imgId)) {
										lstReourcePath.Add (imgId);
								}
						}
				}
				// Uses the first banner for the FRIEND place and adds each item image that is not
				// null. These entries are not checked against the list, so a repeated id stays.
				BannerService bannerService = SF.Get<BannerService> ();
				MasterBanner mBanner = bannerService.GetBannerAtFirst (BannerController.PlaceBanner.FRIEND.ToString());
				if (mBanner.MasterBannerItemList != null) {
						foreach (MasterBannerItem iBanner in mBanner.MasterBannerItemList) {
								if (iBanner != null && iBanner.ImageId != null) {
										lstReourcePath.Add (iBanner.ImageId);
								}
						}
				}
				// The new-monster-pass id is added when not null; an empty string would still be
				// added.
				string newMonsterPassResourceId = SF.Get<MasterAppSettingService> ().GetConfig<CommonResource> ().NewMonPassId;
				if (newMonsterPassResourceId != null) {
						lstReourcePath.Add (newMonsterPassResourceId);
				}
				return lstReourcePath;
		}

		/// <summary>
		/// Expands master areas 1 and 2 through FromArea, which covers their stages, enemies,
		/// rewards and music. It then adds every summon monster, the current helpers and three
		/// fixed ids.
		/// </summary>
		List<string> GetResourceBattle ()
		{
				List<string> lstAssetPath = new List<string> ();
				//Get all Area
				for (int i = 1; i <= 2; i++) {
						MasterArea mArea = CRUDFactory.GetCRUDByModel<MasterArea> ().FindById (i.ToString ());

						if (mArea != null) {
								lstAssetPath.AddRange (FromArea (mArea));
						}
				}
				//Get All Summon Monster				
				List<MasterSummonMonster> lstSMonster = CRUDFactory.GetCRUDByModel<MasterSummonMonster> ().GetListAll ();
				foreach (MasterSummonMonster sMonster in lstSMonster) {
						lstAssetPath.AddRange (FromSummonMonsterId (sMonster.Id));
				}
				lstAssetPath.AddRange (GetBattleHelper ());
				lstAssetPath.Add ("17002");
				lstAssetPath.Add ("16996");
				lstAssetPath.Add ("16997");
				return lstAssetPath;
		}

		/// <summary>
		/// Reads the static StageService.lstVenturer, so the result depends on what that list holds
		/// at call time; a null list gives an empty result. Only each helper's leader monster is
		/// expanded, with full skills.
		/// </summary>
		List<string> GetBattleHelper ()
		{
				List<string> lstResourcePath = new List<string>();
				if (StageService.lstVenturer != null) {
						Logger.Log ("Prepair " + StageService.lstVenturer.Count + " helper!");
						foreach (var item in StageService.lstVenturer) {
								if (item.Leader != null) {
									lstResourcePath.AddRange (FromMonster (item.Leader.MasterMonster));
								}
						}
				}
				Logger.Log ("Helper " + lstResourcePath.Count);
				return lstResourcePath;
		}

		/// <summary>
		/// Returns a monster's resource ids. When fromEnemy is false, it first adds the skill
		/// resources of the family's roulette points, the active skills and the special skill at
		/// index 0. Unknown skill ids are skipped. It then adds each non-empty image and animation
		/// id. Enemies pass true, so only the images are taken here, and FromEnemy adds their
		/// skills separately.
		/// </summary>
		public List<string> FromMonster (MasterMonster monster,bool fromEnemy = false, int recursiveLevel = 0)
		{
			List<string> lstResourcePath = new List<string>();
				// A level of 2 or more returns an empty list at once. This method never raises the
				// level itself; it comes from the caller.
				if (recursiveLevel >= 2) {
						return lstResourcePath;
				}
				if (!fromEnemy) {
						MasterMonsterFamily mFamily = monster.MasterMonsterFamily;
						CRUD<MasterSkill> mSkillCRUD = CRUDFactory.GetCRUDByModel<MasterSkill> ();
						foreach (MasterMonsterFamily.RoulettePoint rPoint in mFamily.RoulettePointList) {

								MasterSkill mSkill = mSkillCRUD.FindById (rPoint.SkillId);
								if (mSkill != null) {

									lstResourcePath.AddRange (FromSkill (mSkill));

								}
						}
						foreach (MasterMonster.ActiveSkill aSkill in monster.ActiveSkillList) {
							
								MasterSkill mSkill = mSkillCRUD.FindById (aSkill.SkillId);
								if (mSkill != null) {
										lstResourcePath.AddRange (FromSkill (mSkill));
								}
						}
						MasterSkill masterSkill=monster.GetSpecialSkill( 0);
						if(masterSkill!=null){
							lstResourcePath.AddRange (FromSkill (masterSkill));
						}
				}
				if (!string.IsNullOrEmpty (monster.AnimationId)) {
						//Add Animation

						lstResourcePath.Add (monster.AnimationId);
				}
				if (!string.IsNullOrEmpty (monster.StageBannerId)) {

						lstResourcePath.Add (monster.StageBannerId);
				}
				if (!string.IsNullOrEmpty (monster.LargeImageId)) {

						lstResourcePath.Add (monster.LargeImageId);
				}
				if (!string.IsNullOrEmpty (monster.ThumbnailImageId)) {
						lstResourcePath.Add (monster.ThumbnailImageId);
				}
				if (!string.IsNullOrEmpty (monster.MediumImageId)) {
						lstResourcePath.Add (monster.MediumImageId);
				}
				if (!string.IsNullOrEmpty (monster.CutinImageId)) {
						lstResourcePath.Add (monster.CutinImageId);
				}
				if (!string.IsNullOrEmpty (monster.ShadowImageId)) {
						lstResourcePath.Add (monster.ShadowImageId);
				}
				if (!string.IsNullOrEmpty (monster.TeamMenuIcon)) {

						lstResourcePath.Add (monster.TeamMenuIcon);
				}
				return lstResourcePath;
		}

		/// <summary>
		/// Looks up a monster pattern and expands each listed monster with the given fromEnemy flag
		/// and recursion level. An unknown pattern id gives an empty list.
		/// </summary>
		List<string> FromMonsterMaterialPattern (string patternId, bool fromEnemy = false, int recursiveLevel = 0)
		{
				List<string> lstResources = new List<string> ();
				MasterMonsterPattern mPattern = CRUDFactory.GetCRUDByModel<MasterMonsterPattern> ().FindById (patternId);
				if (mPattern != null) {
						// find by id

						foreach (MasterMonsterPattern.Monster monster in mPattern.MonsterList) {
								MasterMonster mMonster = CRUDFactory.GetCRUDByModel<MasterMonster> ().FindById (monster.Id);
								if (mMonster != null) {
										lstResources.AddRange (FromMonster (mMonster, fromEnemy, recursiveLevel));
								}
						}
				}
				return lstResources;
		}

		/// <summary>
		/// Gathers an area's stages, its drop monster, its hint and recommended monsters, its
		/// active skill and its first-clear reward monster and material, then its images. Every
		/// monster found here is expanded as a player monster, so its skills are included.
		/// </summary>
		List<string> FromArea (MasterArea area)
		{
				List<string> lstResources = new List<string> ();
				// Stages come from StageList items looked up in MasterStage; items with no record
				// are skipped.
				foreach (CommonObj.Item item in area.StageList) {
						MasterStage mStage = CRUDFactory.GetCRUDByModel<MasterStage> ().FindById (item.Id);
						if (mStage != null) {
								lstResources.AddRange (FromStage (mStage));
						}
				}

				string monsterId = area.DropMonsterId;
				MasterMonster mMonster = CRUDFactory.GetCRUDByModel<MasterMonster> ().FindById (monsterId);
				if (mMonster != null) {
						lstResources.AddRange (FromMonster (mMonster));
				}

				foreach (CommonObj.ItemHintMonster hintMonster in area.MonsterList) {
						MasterMonster hintmMonster = CRUDFactory.GetCRUDByModel<MasterMonster> ().FindById (hintMonster.Id);
						if (hintmMonster != null) {
								lstResources.AddRange (FromMonster (hintmMonster));
						}
				}
				foreach (CommonObj.ItemPriority item in area.MonsterRecommendList) {
						MasterMonster iMonster = CRUDFactory.GetCRUDByModel<MasterMonster> ().FindById (item.Id);
						if (iMonster != null) {
								lstResources.AddRange (FromMonster (iMonster));
						}
				}
				MasterSkill skill = area.MasterActiveSkill;
				if (skill != null) {
						lstResources.AddRange (FromSkill (skill));
				}
				// The first-clear reward can name both a monster and a material, and both are
				// taken when present.
				if (area.FirstClearRewadObj != null) {
						MasterMonster monster = CRUDFactory.GetCRUDByModel<MasterMonster> ().FindById (area.FirstClearRewadObj.MonsterId);
						if (monster != null) {
								lstResources.AddRange (FromMonster (monster));
						}
						string materialId = area.FirstClearRewadObj.MaterialId;
						if (!string.IsNullOrEmpty (materialId)) {
								lstResources.AddRange (FromMaterialId (materialId));
						}
				}
				if (!string.IsNullOrEmpty (area.ImageId)) {
						lstResources.Add (area.ImageId);
				}
				if (!string.IsNullOrEmpty (area.ImageClearRewardBannerId)) {
						lstResources.Add (area.ImageClearRewardBannerId);
				}
				if (!string.IsNullOrEmpty (area.ImageClearRewardAreaListId)) {
						lstResources.Add (area.ImageClearRewardAreaListId);
				}
				if (!string.IsNullOrEmpty (area.ImageClearRewardAreaListId)) {
						lstResources.Add (area.ImageClearRewardAreaListId);
				}
				if (!string.IsNullOrEmpty (area.ImagePopupIntroduceClearReward)) {
						lstResources.Add (area.ImagePopupIntroduceClearReward);
				}
				if (!string.IsNullOrEmpty (area.ImagePopupIntroduceId)) {
						lstResources.Add (area.ImagePopupIntroduceId);
				}
				return lstResources;
		}

		/// <summary>
		/// For each wave, the wave id is used as a MasterTeamEnemy id; up to three enemies are
		/// expanded, then the wave animation is added. After the waves come every reward list,
		/// special rewards resolved through MasterSpecialReward, and the monster rewards. Last come
		/// the background and the four music slots.
		/// </summary>
		List<string> FromStage (MasterStage stage)
		{
				List<string> lstResourcePath = new List<string> ();
				if (stage.WaveList != null) {
						foreach (MasterStage.Wave wave in stage.WaveList) {
								MasterTeamEnemy tEnemy = CRUDFactory.GetCRUDByModel<MasterTeamEnemy> ().FindById (wave.Id);
								if (tEnemy != null) {
										if (tEnemy.EnemyFirst != null) {
												lstResourcePath.AddRange (FromEnemy (tEnemy.EnemyFirst));
										}
										if (tEnemy.EnemySecond != null) {
												lstResourcePath.AddRange (FromEnemy (tEnemy.EnemySecond));
										}
										if (tEnemy.EnemyThird != null) {
												lstResourcePath.AddRange (FromEnemy (tEnemy.EnemyThird));
										}
								}
								if (!string.IsNullOrEmpty (wave.AnimationId)) {
										lstResourcePath.Add (wave.AnimationId);
								}
						}
				}
				if (stage.FirstClearRewardObj != null) {
						lstResourcePath.AddRange (FromReward (stage.FirstClearRewardObj));
				}
				if (stage.NoContinueRewardObj != null) {
						lstResourcePath.AddRange (FromReward (stage.NoContinueRewardObj));
				}
				if (stage.SingleRewardObj != null) {
						lstResourcePath.AddRange (FromReward (stage.SingleRewardObj));
				}
				List<CommonObj.Reward> rewards = stage.BonusRewardList;
				if (rewards != null) {
						foreach (var item in rewards) {
								lstResourcePath.AddRange (FromReward (item));
						}
				}
				if (stage.MultiRewardList != null) {
						foreach (CommonObj.Reward reward in stage.MultiRewardList) {
								lstResourcePath.AddRange (FromReward (reward));
						}
				}
				if (stage.PerfectRewardList != null) {
						foreach (CommonObj.Reward reward in stage.PerfectRewardList) {
								lstResourcePath.AddRange (FromReward (reward));
						}
				}
				if (stage.RentalRewardList != null) {
						foreach (CommonObj.Reward reward in stage.RentalRewardList) {
								lstResourcePath.AddRange (FromReward (reward));
						}
				}
				if (stage.SpecialRewardList != null) {
						// Special reward entries are ids of MasterSpecialReward records, and each
						// record's own RewardList is expanded through FromReward.
						foreach (CommonObj.ItemRate item in stage.SpecialRewardList) {
								MasterSpecialReward sReward = CRUDFactory.GetCRUDByModel<MasterSpecialReward> ().FindById (item.Id);
								if (sReward != null && sReward.RewardList != null) {
										foreach (CommonObj.Reward reward in sReward.RewardList) {
												lstResourcePath.AddRange (FromReward (reward));
										}
								}
						}
				}
				if (stage.MonsterRewardList != null) {
						foreach (CommonObj.Item iMonster in stage.MonsterRewardList) {
								MasterMonster mMonster = CRUDFactory.GetCRUDByModel<MasterMonster> ().FindById (iMonster.Id);
								if (mMonster != null) {
										lstResourcePath.AddRange (FromMonster (mMonster));
								}
						}
				}
				if (stage.KillerRewardList != null) {
						foreach (CommonObj.Reward item in stage.KillerRewardList) {
								lstResourcePath.AddRange (FromReward (item));
						}
				}

				// The background id is added as it is, while the sound fields go through AddBgmId.
				// Each sound field is a MasterBackgroundSound id, not a resource id.
				lstResourcePath.Add (stage.BackgroundId);

				AddBgmId (lstResourcePath, stage.BackgroundSoundId);
				AddBgmId (lstResourcePath, stage.MultiBackgroundSoundId);
				AddBgmId (lstResourcePath, stage.BossBgSoundId);
				AddBgmId (lstResourcePath, stage.BossDownBgSoundId);
				return lstResourcePath;
		}

		/// <summary>
		/// Expands an enemy team by its stored enemy ids through FromEnemyId and then its three
		/// reward lists. Unknown ids add nothing, and an unknown team gives an empty list. The
		/// reward lists are iterated directly.
		/// </summary>
		List<string> FromWave (string waveId)
		{
				List<string> lstResources = new List<string> ();
				MasterTeamEnemy enemyTeam = CRUDFactory.GetCRUDByModel<MasterTeamEnemy> ().FindById (waveId);
				if (enemyTeam != null) {
						lstResources.AddRange (FromEnemyId (enemyTeam.EnemyFirstId));
						lstResources.AddRange (FromEnemyId (enemyTeam.EnemySecondId));
						lstResources.AddRange (FromEnemyId (enemyTeam.EnemyThirdId));
						foreach (var item in enemyTeam.RewardFirstList) {
								lstResources.AddRange (FromReward (item));
						}
						foreach (var item in enemyTeam.RewardSecondList) {
								lstResources.AddRange (FromReward (item));
						}
						foreach (var item in enemyTeam.RewardThirdList) {
								lstResources.AddRange (FromReward (item));
						}
				}
				return lstResources;
		}

		/// <summary>
		/// Adds the summon image and animation, then each skill effect's resources. Unlike
		/// FromSkill, no fever animation id is looked up here.
		/// </summary>
		List<string> FromSummonMonsterId (string id)
		{
				List<string> lstResourcePath = new List<string> ();
				MasterSummonMonster sMonster = CRUDFactory.GetCRUDByModel<MasterSummonMonster> ().FindById (id);
				if (sMonster != null) {
						lstResourcePath.Add (sMonster.SummonImageId);
						lstResourcePath.Add (sMonster.SummonAnimationId);
						CommonUtil.ForEach<MasterSkillEffect> (sMonster.ListMasterSkillEffect, skillEffect => {
								lstResourcePath.AddRange (FromSkillEffect (skillEffect));
						});
				}
				return lstResourcePath;
		}

		/// <summary>
		/// Adds the skill's image and, for each effect, the FromSkillEffect ids plus the fever
		/// animation id from EffectGroup when that id is non-empty.
		/// </summary>
		List<string> FromSkill (MasterSkill skill)
		{
				List<string> lstResourcePath = new List<string> ();
				lstResourcePath.Add (skill.ImageId);
				CommonUtil.ForEach<MasterSkillEffect> (skill.ListMasterSkillEffect, skillEffect => {
						lstResourcePath.AddRange (FromSkillEffect (skillEffect));
							string feverAnimationId = EffectGroup.GetFeverAnimationId (skillEffect);
							if(!string.IsNullOrEmpty(feverAnimationId)){
									lstResourcePath.Add (feverAnimationId);
							}

				});
				return lstResourcePath;
		}

		/// <summary>
		/// Unknown material ids give an empty list; a known material gives its icon and stage
		/// banner.
		/// </summary>
		List<string> FromMaterialId (string id)
		{
				List<string> lstResourcePath = new List<string> ();
				MasterMaterial material = CRUDFactory.GetCRUDByModel<MasterMaterial> ().FindById (id);
				if (material != null) {
						lstResourcePath.Add (material.IconId);
						lstResourcePath.Add (material.StageBannerId);
				}
				return lstResourcePath;
		}

		/// <summary>
		/// Combines the enemy's monster images, expanded with fromEnemy true so that monster skills
		/// are skipped, with the skills on the enemy's own roulette points. A roulette skill id
		/// that has no MasterSkill record is skipped.
		/// </summary>
		List<string> FromEnemy (MasterEnemy enemy)
		{
				List<string> lstResourcePath = new List<string> ();
				MasterMonster masterMonster = enemy.MasterMonster;
				if (masterMonster != null) {
					lstResourcePath.AddRange (FromMonster (masterMonster, true));
				}
				CRUD<MasterSkill> mSkillCRUD = CRUDFactory.GetCRUDByModel<MasterSkill> ();
				foreach (MasterEnemy.RoulettePoint rPoint in enemy.RoulettePointList) {

						MasterSkill mSkill = mSkillCRUD.FindById (rPoint.SkillId);
						if (mSkill != null) {

							lstResourcePath.AddRange (FromSkill (mSkill));
						}
				}
				return lstResourcePath;
		}

		/// <summary>
		/// Reads only the id field that matches RewardType; for example, a MATERIAL reward looks at
		/// MaterialId only. Jewel, material, monster and ticket rewards resolve through their
		/// master tables; any other type, or an unknown id, gives an empty list.
		/// </summary>
		List<string> FromReward (CommonObj.Reward reward)
		{
				List<string> lstResourcePath = new List<string> ();
				switch (reward.RewardType) {
				case RewardTypeEnum.JEWEL:
						MasterSkillJewel jewel = CRUDFactory.GetCRUDByModel<MasterSkillJewel> ().FindById (reward.JewelId);
						if (jewel != null) {
								lstResourcePath.AddRange (FromSkill (jewel.MasterSkill));
						}
						break;
				case RewardTypeEnum.MATERIAL:
						MasterMaterial material = CRUDFactory.GetCRUDByModel<MasterMaterial> ().FindById (reward.MaterialId);
						if (material != null) {
								lstResourcePath.Add (material.IconId);
								lstResourcePath.Add (material.StageBannerId);
						}
						break;
				case RewardTypeEnum.MONSTER:
						MasterMonster monster = CRUDFactory.GetCRUDByModel<MasterMonster> ().FindById (reward.MonsterId);
						if (monster != null) {
								lstResourcePath.AddRange (FromMonster (monster));
						}
						break;
				case RewardTypeEnum.TICKET:
						MasterQuestTicket ticket = CRUDFactory.GetCRUDByModel<MasterQuestTicket> ().FindById (reward.TicketId);
						if (ticket != null) {
								lstResourcePath.Add (ticket.ImageId);
						}
						break;
				}
				return lstResourcePath;
		}

		/// <summary>
		/// Appends to the caller's list in place. The sound id is resolved to its ResourceId, and
		/// nothing is added when no MasterBackgroundSound record matches.
		/// </summary>
		void AddBgmId (List<string> lst, string bgmId)
		{
				CRUD<MasterBackgroundSound> cBgSound = CRUDFactory.GetCRUDByModel<MasterBackgroundSound> ();
				MasterBackgroundSound mBgSound = cBgSound.FindById (bgmId);
				if (mBgSound != null) {
						lst.Add (mBgSound.ResourceId);
				}

		}

		/// <summary>
		/// Returns FromEnemy's list for a known enemy id, and an empty list otherwise.
		/// </summary>
		List<string> FromEnemyId (string id)
		{
				List<string> lstResourcePath = new List<string> ();
				MasterEnemy enemy = CRUDFactory.GetCRUDByModel<MasterEnemy> ().FindById (id);
				if (enemy != null) {
						lstResourcePath = FromEnemy (enemy);
				}
				return lstResourcePath;
		}


		/// <summary>
		/// Public and static, so it can be used without an instance. It adds the effect's
		/// animation, opponent animation and sound ids as they are, plus the added state effect's
		/// icon and animation when one exists. No entry is checked for null or empty.
		/// </summary>
		public static List<string> FromSkillEffect (MasterSkillEffect skillEffect)
		{
				List<string> lstResourcePath = new List<string> ();
						lstResourcePath.Add (skillEffect.AnimationId);
						lstResourcePath.Add (skillEffect.OpponentAnimationId);


						MasterStateEffect mEffect = skillEffect.MasterAddStateEffect;
						if (mEffect != null) {
								lstResourcePath.Add (mEffect.IconId);
								lstResourcePath.Add (mEffect.StateAnimationId);
						}
						lstResourcePath.Add (skillEffect.SoundEffectId);

				return lstResourcePath;
		}

}

namespace Battle
{
    using Stopwatch = System.Diagnostics.Stopwatch;

    /// <summary>
    /// Wraps System.Diagnostics.Stopwatch, which is aliased as Stopwatch inside this namespace.
    /// Timing starts when the object is constructed.
    /// </summary>
    public class StopWatch
    {
        Stopwatch stopwatch;
        public StopWatch()
        {
            stopwatch = new Stopwatch();
            stopwatch.Start();
        }

        /// <summary>
        /// Stops the timer and logs elapsed milliseconds. Later calls log the same total, because
        /// the timer stays stopped.
        /// </summary>
        public void LogMs()
        {
            if (stopwatch != null)
            {
                stopwatch.Stop();
                Debug.Log(stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Same as LogMs, but logs raw Stopwatch ticks, whose length depends on
        /// Stopwatch.Frequency.
        /// </summary>
        public void LogTick()
        {
            if (stopwatch != null)
            {
                stopwatch.Stop();
                Debug.Log(stopwatch.ElapsedTicks);
            }
        }
    }
}
