/// <summary>
/// Defines string constants, each named for a point in tutorial or battle flow, with most values
/// repeating the constant's own name; because they are const, each value is compiled into the code
/// that references it, so changing one takes effect there only once that code is rebuilt.
/// </summary>
public static class TutorialEventDefine
{
    /// 次のターンをを開始する時
    public const string ON_START_TURN                                 = "ON_START_TURN";
    public const string TAP_NEW_MONSTER_ANIM                          = "TAP_NEW_MONSTER_ANIM";
    public const string ACCEPT_GACHA_RESULT                           = "ACCEPT_GACHA_RESULT";
    public const string CHANGE_WAVE_LIST                              = "CHANGE_WAVE_LIST";
    public const string ON_SETUP_WAVE                                 = "ON_SETUP_WAVE";
    // 攻撃を一時停止
    public const string PAUSE_ENEMY_ATTACK                            = "PAUSE_ENEMY_ATTACK";
    public const string ON_WIN_BATTLE                                 = "ON_WIN_BATTLE";
    public const string CHANGE_USE_SKILL                              = "CHANGE_USE_SKILL";
    public const string SHOW_BAD_STATUS                               = "SHOW_BAD_STATUS";
    public const string PAUSE_END_DO_SKILL                            = "PAUSE_END_DO_SKILL";
    public const string ON_ACTIVE_ITEM                                = "ON_ACTIVE_ITEM";
    public const string ON_SHOW_ROULETTE_MINE                         = "ON_SHOW_ROULETTE_MINE";
    public const string ON_MISS                                       = "ON_MISS";
    public const string ENEMY_DIE_EFFECT                              = "ENEMY_DIE_EFFECT";
    // スキル発動時に発行される
    public const string BEFORE_DO_SKILL_EFFECT                        = "BEFORE_DO_SKILL_EFFECT";
    public const string ON_SHOW_WIN_TIP                               = "ON_SHOW_WIN_TIP";
    /// <summary>
    /// The value differs from the name: code matching on the raw string must look for
    /// AFTER_CREATE_BATTLE_CONTROL, since the text BATTLE_INSTANCE_REF never appears as a value.
    /// </summary>
    public const string BATTLE_INSTANCE_REF                           = "AFTER_CREATE_BATTLE_CONTROL";
    public const string ACTIVE_SKILL_MONSTER                          = "ACTIVE_SKILL_MONSTER";
    /// <summary>
    /// Here too the value differs, dropping WIN, so this constant and a literal
    /// BEFORE_EXPORT_BATTLE are the same key.
    /// </summary>
    public const string BEFORE_EXPORT_WIN_BATTLE                      = "BEFORE_EXPORT_BATTLE";
    public const string BEFORE_WIN_ANIM                               = "BEFORE_WIN_ANIM";
    public const string AFTER_WIN_ANIM                                = "AFTER_WIN_ANIM";
    // 見た目の攻撃受けは現在無しだけど攻撃動作する時にイベントを発行してここから再生を再開する
    public const string ENEMY_ATTACK                                  = "ENEMY_ATTACK";
    public const string CHEAT_STOP_INDEX                              = "CHEAT_STOP_INDEX";
}
