/// <summary>
/// The turn order bar as a module inside the monster info panel: the same bar as the battle
/// screen's, filled by CheckTurn from the battle's InfoBattle.
/// </summary>
public class ModuleTurnViewModel : DialogTurnBattleViewModel
{
}
