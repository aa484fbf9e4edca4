/// <summary>
/// Callback indexes the ranking selector answers to the arena ranking scene, as in
/// CreateCallBacks(null, ReloadData): the second callback reloads the ranking with the chosen
/// season and ranking type; the third would switch to the MVP list.
/// </summary>
public enum EnumDialogArenaRanking
{
    SWITCH_RANKING = 1,
    SWITCH_MVP = 2,
}
