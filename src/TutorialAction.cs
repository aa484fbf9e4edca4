/*
 * Records one point reached in the tutorial, training or mission flow as a TutorialLogPoint,
 * chosen by one of three constructors: by training win count, directly, or by mission id and clear
 * state. Only the mission constructor also sends the point's name to Google Analytics, queued
 * through ThreadUtil.ForceRunMainThread. Serialize turns the point into a payload with the vendor
 * id, and Write hands the action to ActionWriter in batches unless the point is NONE. Every
 * outward use goes through the enum member's name, so renaming a member changes the logged and
 * serialized strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// <para>
/// チュートリアルのモデル。
/// チュートリアルのどの時点に到達したかや、どのミッションまでクリアしたかを集計するのに使われる。
/// </para>
/// </summary>
public class TutorialAction : ActionBase {
    /// <summary>
    /// Member names, not numeric values, reach logs, analytics and payloads, so inserting members
    /// is harmless to them but renaming is not.
    /// </summary>
    public enum TutorialLogPoint
    {
        /// <summary>
        /// NONE is the sentinel for "no matching point"; GoogleAnalyticLog and Write both skip it.
        /// </summary>
        NONE = 0,
        TUTORIAL_TITLE,
        TUTORIAL_DOWNLOAD_CONTENT_1,
        TUTORIAL_BATTLE_WAVE_1,
        TUTORIAL_BATTLE_WAVE_2,
        TUTORIAL_BATTLE_WAVE_3,
        TUTORIAL_GACHA,
        TUTORIAL_DOWNLOAD_CONTENT_2,
        TUTORIAL_INPUT_NICKNAME,
        TUTORIAL_MY_PAGE,
        TUTORIAL_MISSION_1_START,
        TUTORIAL_MISSION_1_CLEAR,
        TUTORIAL_MISSION_2_START,
        TUTORIAL_MISSION_2_STEP_STRENGTHEN,
        TUTORIAL_MISSION_2_CLEAR,
        TUTORIAL_MISSION_3_START,
        TUTORIAL_MISSION_3_PLAY_STAGE,
        TUTORIAL_MISSION_3_CLEAR,
        TUTORIAL_MISSION_4_START,
        TUTORIAL_MISSION_4_CLEAR,
        TUTORIAL_MISSION_5_START,
        TUTORIAL_MISSION_5_CLEAR,
        TUTORIAL_MISSION_6_START,
        TUTORIAL_MISSION_6_CLEAR,
        TUTORIAL_MISSION_7_START,
        TUTORIAL_MISSION_7_CLEAR,
        TUTORIAL_MISSION_8_START,
        TUTORIAL_MISSION_8_CLEAR,
        TUTORIAL_MISSION_9_START,
        TUTORIAL_MISSION_9_CLEAR,
        TUTORIAL_MISSION_10_START,
        TUTORIAL_MISSION_10_CLEAR,
        TUTORIAL_MISSION_11_START,
        TUTORIAL_MISSION_11_CLEAR,
        TUTORIAL_MISSION_12_START,
        TUTORIAL_MISSION_12_CLEAR,
        TUTORIAL_MISSION_13_START,
        TUTORIAL_MISSION_13_CLEAR,
        TUTORIAL_MISSION_14_START,
        TUTORIAL_MISSION_14_CLEAR,
        TUTORIAL_MISSION_15_START,
        TUTORIAL_MISSION_15_CLEAR,
        TUTORIAL_V2_MISSION_1_START,
        TUTORIAL_V2_MISSION_1_CLEAR,
        TUTORIAL_V2_MISSION_2_START,
        TUTORIAL_V2_MISSION_2_STEP_STRENGTHEN,
        TUTORIAL_V2_MISSION_2_CLEAR,
        TUTORIAL_V2_MISSION_3_START,
        TUTORIAL_V2_MISSION_3_PLAY_STAGE,
        TUTORIAL_V2_MISSION_3_CLEAR,
        TUTORIAL_V2_MISSION_4_START,
        TUTORIAL_V2_MISSION_4_CLEAR,
        TUTORIAL_V2_MISSION_5_START,
        TUTORIAL_V2_MISSION_5_CLEAR,
        TUTORIAL_V2_MISSION_6_START,
        TUTORIAL_V2_MISSION_6_CLEAR,
        TUTORIAL_V2_MISSION_7_START,
        TUTORIAL_V2_MISSION_7_CLEAR,
        TUTORIAL_V2_MISSION_8_START,
        TUTORIAL_V2_MISSION_8_CLEAR,
        TUTORIAL_V2_MISSION_9_START,
        TUTORIAL_V2_MISSION_9_CLEAR,
        TUTORIAL_V2_MISSION_10_START,
        TUTORIAL_V2_MISSION_10_CLEAR,
        TUTORIAL_V2_MISSION_11_START,
        TUTORIAL_V2_MISSION_11_CLEAR,
        TUTORIAL_V2_MISSION_12_START,
        TUTORIAL_V2_MISSION_12_CLEAR,
        TUTORIAL_V2_MISSION_13_START,
        TUTORIAL_V2_MISSION_13_CLEAR,
        TUTORIAL_V2_MISSION_14_START,
        TUTORIAL_V2_MISSION_14_CLEAR,
        TUTORIAL_V2_MISSION_15_START,
        TUTORIAL_V2_MISSION_15_CLEAR,
        TRAINING_START,
        TRAINING_BATTLE_1_CLEAR,
        TRAINING_BATTLE_2_CLEAR,
        TRAINING_BATTLE_3_CLEAR,
        TRAINING_BATTLE_4_CLEAR,
        TRAINING_BATTLE_5_CLEAR,
        TRAINING_BATTLE_6_CLEAR,
        TRAINING_BATTLE_7_CLEAR,
        TRAINING_BATTLE_8_CLEAR,
        TRAINING_BATTLE_9_CLEAR,
        TRAINING_BATTLE_10_CLEAR,
        TRAINING_BATTLE_11_CLEAR,
        TRAINING_BATTLE_12_CLEAR,
        TRAINING_BATTLE_13_CLEAR,
        TRAINING_BATTLE_14_CLEAR,
        TRAINING_BATTLE_15_CLEAR,
    }

    /// <summary>
    /// Maps each mission id to its (START, CLEAR) pair: Key is logged when a mission starts, Value
    /// when it is cleared. Field initializers run before the constructor body, so the mission
    /// constructor can read this table. Because the collection initializer calls Add, two
    /// GameDefine constants with equal values would throw ArgumentException when any TutorialAction
    /// is created. The TUTORIAL_MISSION_13 to 15 points have no entry, so only the TutorialLogPoint
    /// constructor can produce them.
    /// </summary>
    public Dictionary<string, KeyValuePair<TutorialLogPoint, TutorialLogPoint>> MISSION_V1_MAPPING = new Dictionary<string, KeyValuePair<TutorialLogPoint, TutorialLogPoint>>()
    {
        {GameDefine.MISSION_1, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_1_START, TutorialLogPoint.TUTORIAL_MISSION_1_CLEAR)},
        {GameDefine.MISSION_2, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_2_START, TutorialLogPoint.TUTORIAL_MISSION_2_CLEAR)},
        {GameDefine.MISSION_3, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_3_START, TutorialLogPoint.TUTORIAL_MISSION_3_CLEAR)},
        {GameDefine.MISSION_4, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_4_START, TutorialLogPoint.TUTORIAL_MISSION_4_CLEAR)},
        {GameDefine.MISSION_5, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_5_START, TutorialLogPoint.TUTORIAL_MISSION_5_CLEAR)},
        {GameDefine.MISSION_ID_65, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_6_START, TutorialLogPoint.TUTORIAL_MISSION_6_CLEAR)},
        {GameDefine.MISSION_7, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_7_START, TutorialLogPoint.TUTORIAL_MISSION_7_CLEAR)},
        {GameDefine.MISSION_ID_61, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_8_START, TutorialLogPoint.TUTORIAL_MISSION_8_CLEAR)},
        {GameDefine.MISSION_EVOLUTION_MONSTER, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_9_START, TutorialLogPoint.TUTORIAL_MISSION_9_CLEAR)},
        {GameDefine.MISSION_MAX_LEVEL, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_10_START, TutorialLogPoint.TUTORIAL_MISSION_10_CLEAR)},
        {GameDefine.MISSION_GUERRILLA, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_11_START, TutorialLogPoint.TUTORIAL_MISSION_11_CLEAR)},
        {GameDefine.MISSION_PUSH_FUSION, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_MISSION_12_START, TutorialLogPoint.TUTORIAL_MISSION_12_CLEAR)},
    };

    /// <summary>
    /// Same (START, CLEAR) layout for the second mission set, covering missions 1 to 15. It is
    /// consulted first when VersionControl.IsApplyPushMissionV2 is true.
    /// </summary>
    public Dictionary<string, KeyValuePair<TutorialLogPoint, TutorialLogPoint>> MISSION_V2_MAPPING = new Dictionary<string, KeyValuePair<TutorialLogPoint, TutorialLogPoint>>()
    {
        {GameDefine.MISSION_VER2_1, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_1_START, TutorialLogPoint.TUTORIAL_V2_MISSION_1_CLEAR)},
        {GameDefine.MISSION_VER2_2, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_2_START, TutorialLogPoint.TUTORIAL_V2_MISSION_2_CLEAR)},
        {GameDefine.MISSION_VER2_3, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_3_START, TutorialLogPoint.TUTORIAL_V2_MISSION_3_CLEAR)},
        {GameDefine.MISSION_VER2_4, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_4_START, TutorialLogPoint.TUTORIAL_V2_MISSION_4_CLEAR)},
        {GameDefine.MISSION_VER2_5, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_5_START, TutorialLogPoint.TUTORIAL_V2_MISSION_5_CLEAR)},
        {GameDefine.MISSION_VER2_6, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_6_START, TutorialLogPoint.TUTORIAL_V2_MISSION_6_CLEAR)},
        {GameDefine.MISSION_VER2_7, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_7_START, TutorialLogPoint.TUTORIAL_V2_MISSION_7_CLEAR)},
        {GameDefine.MISSION_VER2_8, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_8_START, TutorialLogPoint.TUTORIAL_V2_MISSION_8_CLEAR)},
        {GameDefine.MISSION_VER2_9, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_9_START, TutorialLogPoint.TUTORIAL_V2_MISSION_9_CLEAR)},
        {GameDefine.MISSION_VER2_10, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_10_START, TutorialLogPoint.TUTORIAL_V2_MISSION_10_CLEAR)},
        {GameDefine.MISSION_VER2_11, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_11_START, TutorialLogPoint.TUTORIAL_V2_MISSION_11_CLEAR)},
        {GameDefine.MISSION_VER2_12, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_12_START, TutorialLogPoint.TUTORIAL_V2_MISSION_12_CLEAR)},
        {GameDefine.MISSION_VER2_13, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_13_START, TutorialLogPoint.TUTORIAL_V2_MISSION_13_CLEAR)},
        {GameDefine.MISSION_VER2_14, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_14_START, TutorialLogPoint.TUTORIAL_V2_MISSION_14_CLEAR)},
        {GameDefine.MISSION_VER2_15, new KeyValuePair<TutorialLogPoint, TutorialLogPoint>(TutorialLogPoint.TUTORIAL_V2_MISSION_15_START, TutorialLogPoint.TUTORIAL_V2_MISSION_15_CLEAR)},
    };

    /// <summary>
    /// Indexed by training win count: index 0 is TRAINING_START and index n is
    /// TRAINING_BATTLE_n_CLEAR, giving 16 entries for counts 0 to 15.
    /// </summary>
    private TutorialLogPoint[] trainTutorialLogPoints = new[]{
        TutorialLogPoint.TRAINING_START,
        TutorialLogPoint.TRAINING_BATTLE_1_CLEAR, 
        TutorialLogPoint.TRAINING_BATTLE_2_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_3_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_4_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_5_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_6_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_7_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_8_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_9_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_10_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_11_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_12_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_13_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_14_CLEAR,
        TutorialLogPoint.TRAINING_BATTLE_15_CLEAR,
    };

    /// <summary>
    /// Set once by a constructor and never changed afterwards; NONE when no mapping matched.
    /// </summary>
    private TutorialLogPoint _tutorialPoint;

    /// <summary>
    /// Example: winTime 0 gives TRAINING_START, winTime 3 gives TRAINING_BATTLE_3_CLEAR, and
    /// winTime 16 or more leaves NONE, so Write sends nothing. A negative winTime passes the length
    /// check and throws IndexOutOfRangeException.
    /// </summary>
    public TutorialAction(int winTime)
    {
        // Training points are tagged TRAINING_ARENA, unlike the TUTORIAL tag used by the other two
        // constructors.
        actionType = ActionLogType.TRAINING_ARENA;
        _tutorialPoint = TutorialLogPoint.NONE;
        if (winTime < trainTutorialLogPoints.Length)
        {
            _tutorialPoint = trainTutorialLogPoints[winTime];
        }
    }

    /// <summary>
    /// Stores the given point as is, NONE included, and sends nothing to analytics.
    /// </summary>
    public TutorialAction(TutorialLogPoint tutorialLogPoint)
    {
        actionType = ActionLogType.TUTORIAL;
        _tutorialPoint = tutorialLogPoint;
    }

    /// <summary>
    /// isClear picks Value (the CLEAR point) over Key (the START point). With the second set
    /// enabled and missionId equal to GameDefine.MISSION_VER2_2, isClear false gives
    /// TUTORIAL_V2_MISSION_2_START. An id found in neither table leaves NONE.
    /// </summary>
    public TutorialAction(string missionId, bool isClear)
    {
        actionType = ActionLogType.TUTORIAL;
        _tutorialPoint = TutorialLogPoint.NONE;
        // When the second set is enabled but lacks this id, control falls to the first table, so
        // ids from the first set still map.
        if (VersionControl.IsApplyPushMissionV2 && MISSION_V2_MAPPING.ContainsKey(missionId))
        {
            _tutorialPoint = isClear ? MISSION_V2_MAPPING[missionId].Value : MISSION_V2_MAPPING[missionId].Key;
        }
        else if (MISSION_V1_MAPPING.ContainsKey(missionId))
        {
            _tutorialPoint = isClear ? MISSION_V1_MAPPING[missionId].Value : MISSION_V1_MAPPING[missionId].Key;
        }

        // The name is logged even when it is NONE.
        Logger.Log(_tutorialPoint.ToString());

        // The lambda reads _tutorialPoint when it runs; nothing reassigns the field after
        // construction, so it sees the value chosen above.
        ThreadUtil.ForceRunMainThread(() => {
            GoogleAnalyticLog(_tutorialPoint);
        });
    }

    public TutorialLogPoint TutorialPoint
    {
        get { return _tutorialPoint; }
    }

    // Google Analytics　へのタスク
    private void GoogleAnalyticLog(TutorialLogPoint tutorialPoint) {
        if (tutorialPoint != TutorialLogPoint.NONE) {
            try {
                string stateName = tutorialPoint.ToString();
                GoogleAnalyticHelper.getInstance().LogScreen(stateName);
            } catch (Exception e) {
                Debug.LogError(e.Message);
            }
        }
    }

    // Serrialize
    public override Dictionary<string, object> Serialize() {
        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload.Add("vendor_id", VendorIdHelper.GetVendorId());
        payload.Add("tutorial_point", _tutorialPoint.ToString());
        // is_finished is true only for TUTORIAL_MY_PAGE; for example, TUTORIAL_MISSION_3_CLEAR or
        // TRAINING_START serialize with false.
        bool isCompleted = _tutorialPoint.Equals(TutorialLogPoint.TUTORIAL_MY_PAGE);
        payload.Add("is_finished", isCompleted);
        return payload;
	}

    // Write
    public override void Write() {
        // NONE points are dropped here, so unmatched mission ids and out-of-range win counts never
        // reach ActionWriter.
        if (_tutorialPoint != TutorialLogPoint.NONE) {
            ActionWriter actionWriter = ActionWriter.InitWithAction(this, _tutorialPoint.ToString());
            // バッチによるログ送信を行う
            actionWriter.Write();
        }
    }
}
