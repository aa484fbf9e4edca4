using System.Collections.Generic;
using AppData;

/// <summary>
/// Collects the resource ids (MasterResource ids: images, animations, sounds) that a monster,
/// a stage's waves, an area, a summon or a gacha needs, for the download lists; and tells whether
/// every download step is done.
/// </summary>
public static class ResourceHelper
{
    /// <summary>
    /// A usable resource id: not empty and not "0".
    /// </summary>
    public static bool IsValideId(string id)
    {
        return !string.IsNullOrEmpty(id) && id.Trim().Length > 0 && id.Trim() != "0";
    }

    private static void Add(List<string> result, string id)
    {
        if (IsValideId(id))
        {
            result.Add(id);
        }
    }

    /// <summary>
    /// The ids once each, first appearance kept, unusable ids dropped.
    /// </summary>
    public static List<string> GetDistinctList(List<string> ids)
    {
        var result = new List<string>();
        if (ids == null)
        {
            return result;
        }
        var seen = new HashSet<string>();
        foreach (string id in ids)
        {
            if (IsValideId(id) && seen.Add(id))
            {
                result.Add(id);
            }
        }
        return result;
    }

    /// <summary>
    /// Every download step finished (the stored step reached NORMAL).
    /// </summary>
    public static bool IsDownloadedAllResource()
    {
        return SF.Get<UserPreferenceService>().DownloadStep >= ResourceService.DownloadStepType.NORMAL;
    }

    /// <summary>
    /// Adds the resource of the sound with this id.
    /// </summary>
    public static void AddBgmId(List<string> result, string soundId)
    {
        if (result == null || !IsValideId(soundId))
        {
            return;
        }
        MasterSound sound = CRUDFactory.GetCRUDByModel<MasterSound>().FindById(soundId);
        if (sound != null)
        {
            Add(result, sound.ResourceId);
        }
    }

    /// <summary>
    /// The images and the animation of a monster.
    /// </summary>
    public static List<string> FromMonsterId(string monsterId)
    {
        var result = new List<string>();
        if (!IsValideId(monsterId))
        {
            return result;
        }
        MasterMonster monster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(monsterId);
        if (monster == null)
        {
            return result;
        }
        Add(result, monster.AnimationId);
        Add(result, monster.LargeImageId);
        Add(result, monster.MediumImageId);
        Add(result, monster.ThumbnailImageId);
        Add(result, monster.CutinImageId);
        Add(result, monster.ShadowImageId);
        Add(result, monster.StageBannerId);
        return result;
    }

    /// <summary>
    /// What the waves of a stage need: each wave's monster and animation, the stage background and
    /// its music.
    /// </summary>
    public static List<string> FromWave(string stageId)
    {
        var result = new List<string>();
        if (!IsValideId(stageId))
        {
            return result;
        }
        MasterStage stage = CRUDFactory.GetCRUDByModel<MasterStage>().FindById(stageId);
        if (stage == null)
        {
            return result;
        }
        if (stage.WaveList != null)
        {
            foreach (MasterStage.Wave wave in stage.WaveList)
            {
                if (wave == null)
                {
                    continue;
                }
                result.AddRange(FromMonsterId(wave.Id));
                Add(result, wave.AnimationId);
            }
        }
        Add(result, stage.BackgroundId);
        AddBgmId(result, stage.BackgroundSoundId);
        AddBgmId(result, stage.MultiBackgroundSoundId);
        return result;
    }

    /// <summary>
    /// The images of an area and what each of its stages needs.
    /// </summary>
    public static List<string> FromArea(MasterArea area)
    {
        var result = new List<string>();
        if (area == null)
        {
            return result;
        }
        Add(result, area.ImageId);
        Add(result, area.ImageCurrentAreaMypageId);
        Add(result, area.ImageClearRewardBannerId);
        Add(result, area.ImageClearRewardAreaListId);
        Add(result, area.ImagePopupIntroduceId);
        if (area.StageList != null)
        {
            foreach (var stage in area.StageList)
            {
                if (stage != null)
                {
                    result.AddRange(FromWave(stage.Id));
                }
            }
        }
        return result;
    }

    public static List<string> FromSummonMonsterId(string summonMonsterId)
    {
        var result = new List<string>();
        if (!IsValideId(summonMonsterId))
        {
            return result;
        }
        MasterSummonMonster summon = CRUDFactory.GetCRUDByModel<MasterSummonMonster>().FindById(summonMonsterId);
        if (summon != null)
        {
            Add(result, summon.SummonImageId);
            Add(result, summon.SummonAnimationId);
        }
        return result;
    }

    /// <summary>
    /// The images of a gacha.
    /// </summary>
    public static List<string> FromGacha(MasterGacha gacha)
    {
        var result = new List<string>();
        if (gacha == null)
        {
            return result;
        }
        Add(result, gacha.ImageId);
        Add(result, gacha.ImageOffId);
        Add(result, gacha.GachaBackgroundId);
        Add(result, gacha.BackgroundImageId);
        Add(result, gacha.ImagePopupCampaignId);
        Add(result, gacha.IconCampaignId);
        return result;
    }
}
