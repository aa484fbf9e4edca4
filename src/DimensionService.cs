/*
 * Keeps one stored dimension record per user in sync with play progress: the latest, highest and
 * highest-unlocked stage and area IDs, each with a "WIN" or "LOSE" result. The constructor loads
 * that record once through the CRUD accessor, and the update methods change that cached instance
 * and write it back whole. Stage and area IDs are strings ranked numerically through IntParse, so
 * text that is not a number ranks as 0. UpdateStage marks the entered stage "LOSE", and a later
 * UpdateStageResult with the same ID switches the matching fields to "WIN".
 */
using AppData;

/// <summary>
/// 次元情報サービス
///
/// ユーザの次元情報の取得・更新を行います.
/// </summary>
public class DimensionService : DomainService<UserDimension>, BriteLix.IService
{
    /// <summary>
    /// The cached record that the update methods change and save; Init and FindOne replace it, so
    /// an object handed out earlier may not be the one saved next.
    /// </summary>
    private UserDimension userDimension;

    /// <summary>
    /// 次元情報サービスを使用する際、初期化して使ってください.
    /// </summary>
    public DimensionService()
    {
        Init();
    }

    public void Init()
    {
        this.fda = CRUDFactory.GetCRUDByModel<UserDimension>();
        userDimension = this.fda.FindOne();
        // If storage has no record yet, a default one is inserted so that later Update calls have
        // a stored record to write to.
        if (userDimension == null)
        {
            userDimension = new UserDimension();
            this.fda.Insert(userDimension);
        }
    }

    /// <summary>
    /// 次元情報を更新する
    /// </summary>
    /// <param name="data">val</param>
    public void Update(UserDimension data)
    {
        // Writes the caller's object as given; the cached userDimension field is not replaced by
        // it.
        this.fda.Update(data);
    }

    /// <summary>
    /// 最高解放ステージ情報を更新する
    /// </summary>
    /// <param name="stageId">最高解放ステージID</param>
    /// <param name="areaType">エリアタイプ区別</param>
    public void UpdateHighestUnlockStage(string stageId, AreaTypeEnum areaType)
    {
        // Exceptions are logged by message only and not rethrown, so callers get no sign that the
        // update failed.
        try
        {
            // The tutorial stage is never recorded as an unlocked stage.
            if (GameDefine.STAGE_TUTORIAL.Equals(stageId))
            {
                return;
            }

            // Only NORMAL areas are tracked here; any other area type returns without writing
            // anything.
            if (areaType == AreaTypeEnum.NORMAL)
            {
                // Replaces the stored ID while it is still the tutorial stage or when the new ID
                // is numerically larger: stored "12" with incoming "15" gives 12 < 15, so "15" is
                // saved, while "9" is ignored. A stored null parses as 0, so any positive ID
                // replaces it.
                if (GameDefine.STAGE_TUTORIAL.Equals(userDimension.HighestUnlockNormalStage) ||
                    this.IntParse(userDimension.HighestUnlockNormalStage) < this.IntParse(stageId))
                {
                    userDimension.HighestUnlockNormalStage = stageId;
                    // A newly unlocked stage starts as not cleared until UpdateStageResult matches
                    // it.
                    userDimension.HighestUnlockNormalStageResult = "LOSE";
                    this.fda.Update(userDimension);
                }
                return;
            }
        }
        catch (System.Exception ex)
        {
            Logger.LogMe(ex.Message);
        }
    }

    /// <summary>
    /// 次元最新情報を更新する(ステージ)
    /// </summary>
    /// <param name="stageId">ステージID</param>
    /// <param name="areaId">エリアID</param>
    /// <param name="areaType">エリアタイプ区別</param>
    public void UpdateStage(string stageId, string areaId, AreaTypeEnum areaType)
    {
        try
        {
            if (GameDefine.STAGE_TUTORIAL.Equals(stageId))
            {
                return;
            }

            // The latest area and stage are overwritten every time, even when the new IDs are
            // lower than the old ones.
            userDimension.LatestArea = areaId;
            userDimension.LatestStage = stageId;
            userDimension.LatestStageResult = "LOSE";
            // The mission check runs only the first time a stage ID joins the played list, so
            // replaying a stage never triggers it again.
            if (!userDimension.PlayedStagesList.Contains(stageId))
            {
                userDimension.PlayedStagesList.Add(stageId);

                // mission3を判定する
                UserMission mission = CRUDFactory.GetCRUDByModel<UserMission>().FindById(GameDefine.MISSION_3);
                // The mission step counts only when mission 3 exists, is still incomplete and
                // targets this stage; then a tutorial action record is written and the same point
                // is sent as a "TUTORIAL" log event.
                if (mission != null && mission.IsNotCompleteStatus && mission.MasterMission.StageId == stageId)
                {
                    ActionWriter.InitWithAction(new TutorialAction(TutorialAction.TutorialLogPoint.TUTORIAL_MISSION_3_PLAY_STAGE)).Write();

                    var builder = new GarveTec.LANBETOLogBuilder();
                    builder.SetName("TUTORIAL");
                    builder.Append("tutorial_point", TutorialAction.TutorialLogPoint.TUTORIAL_MISSION_3_PLAY_STAGE.ToString());
                    GarveTec.LANBETOLog.LogEvent(builder);
                }
            }
            // Numeric comparison, so "10" outranks "9" even though "10" sorts first as text.
            if (this.IntParse(userDimension.HighestStage) < this.IntParse(stageId))
            {
                userDimension.HighestStage = stageId;
                userDimension.HighestStageResult = "LOSE";
            }

            // Areas are ranked the same way; no result field is kept for the area.
            if (this.IntParse(userDimension.HighestArea) < this.IntParse(areaId))
            {
                userDimension.HighestArea = areaId;
            }

            // NORMAL areas also track their own latest and highest stage, so these can differ from
            // the fields that cover all areas.
            if (areaType == AreaTypeEnum.NORMAL)
            {
                userDimension.LatestNormalStage = stageId;
                userDimension.LatestNormalStageResult = "LOSE";
                if (this.IntParse(userDimension.HighestNormalStage) < this.IntParse(stageId))
                {
                    userDimension.HighestNormalStage = stageId;
                    userDimension.HighestNormalStageResult = "LOSE";
                }
            }

            // One write saves every change above; if an earlier step throws, nothing is saved.
            this.fda.Update(userDimension);
        }
        catch (System.Exception ex)
        {
            Logger.LogMe(ex.Message);
        }
    }

    /// <summary>
    /// ステージ結果を更新する
    /// </summary>
    /// <param name="stageId">ステージID</param>
    /// <param name="areaType">エリアタイプ区別</param>
    public void UpdateStageResult(string stageId, AreaTypeEnum areaType)
    {
        try
        {
            // LatestStageClear is set even when stageId matches none of the fields below.
            userDimension.LatestStageClear = stageId;
            // A field becomes "WIN" only when its stored ID equals stageId exactly as a string, so
            // "05" does not match "5".
            if (userDimension.LatestStage.Equals(stageId))
            {
                userDimension.LatestStageResult = "WIN";
            }

            if (userDimension.HighestStage.Equals(stageId))
            {
                userDimension.HighestStageResult = "WIN";
            }

            if (areaType == AreaTypeEnum.NORMAL)
            {
                if (userDimension.HighestNormalStage.Equals(stageId))
                {
                    userDimension.HighestNormalStageResult = "WIN";
                }

                if (userDimension.HighestUnlockNormalStage.Equals(stageId))
                {
                    userDimension.HighestUnlockNormalStageResult = "WIN";
                }

                // The latest normal result becomes "WIN" without comparing stage IDs.
                userDimension.LatestNormalStageResult = "WIN";
            }

            this.fda.Update(userDimension);

            // Sync is requested only after the local write; an exception above skips it.
            UserDataSyncService.InvokeIfNeeded(null);
        }
        catch (System.Exception ex)
        {
            Logger.LogMe(ex.Message);
        }
    }

    /// <summary>
    /// 次元情報を取得する
    /// </summary>
    /// <returns>次元情報</returns>
    public UserDimension FindOne()
    {
        // Rebuilds the accessor and reloads the record. Unlike Init, a missing record gets a
        // default object in memory only, which is not inserted.
        this.fda = CRUDFactory.GetCRUDByModel<UserDimension>();
        userDimension = this.fda.FindOne();
        if (userDimension == null)
        {
            userDimension = new UserDimension();
        }

        return userDimension;
    }

    /// <summary>
    /// 無課金期間に、ダイヤを使っているか否がを調べる
    /// </summary>
    /// <returns>使っているなら、true やないと false</returns>
    public bool IsUsedDiamond()
    {
        // Goes through FindOne, so each call reloads from storage and replaces the cached record.
        UserDimension userDimension = this.FindOne();

        if (userDimension.IsUsedDiamond)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 無課金期間に、ダイヤを使ったという情報を更新
    /// </summary>
    public void SetUsedDiamond()
    {
        UserDimension userDim = this.FindOne();

        userDim.IsUsedDiamond = true;

        // The reloaded object is also the cached one now, so later stage updates keep this flag.
        this.fda.Update(userDim);
    }

    #region private method

    /// <summary>
    /// Turns an ID into an int for ordering; null, empty, non-numeric or out-of-range text gives 0,
    /// e.g. "007" gives 7 and "abc" gives 0.
    /// </summary>
    private int IntParse(string item)
    {
        int result;
        return int.TryParse(item, out result) ? result : 0;
    }

    #endregion
}
