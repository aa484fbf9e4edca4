using Battle;
using Xunit;

// The battle rules the tutorial battle rests on, through the game's own BattleLogic.DoSkill: a hit takes the result's
// value off the target's HP but never below 0, and counts the attacker's damage and kill; recovery never goes over
// the maximum HP; a result is applied once per call.
public class BattleRulesTests
{
    [Fact]
    public void HitsAndRecoveryStayBetweenZeroAndMaxHp()
    {
        var model = new Battle.Battle();
        var attacker = new Character { code = "M1", team = TeamEnum.TeamA, hp = 500, maxHp = 500 };
        var enemy = new Character { code = "E1", team = TeamEnum.TeamB, hp = 120, maxHp = 300 };
        model.characters.Add(attacker);
        model.characters.Add(enemy);

        var hit = new Turn { character = attacker };
        hit.effects.Add(new EffectResult { curCharacter = attacker, target = enemy, parameter = ParameterEnum.HP, value = -200 });
        BattleLogic.DoSkill(model, hit);
        Assert.Equal(0L, (long)enemy.hp);
        Assert.Equal(1, attacker.TotalKill);

        attacker.hp = 450;
        var heal = new Turn { character = attacker };
        heal.effects.Add(new EffectResult { curCharacter = attacker, target = attacker, parameter = ParameterEnum.HP, value = 80 });
        BattleLogic.DoSkill(model, heal);
        Assert.Equal(500L, (long)attacker.hp);

        var second = new Turn { character = attacker };
        second.effects.Add(new EffectResult { curCharacter = attacker, target = attacker, parameter = ParameterEnum.HP, value = -30 });
        BattleLogic.DoSkill(model, second);
        Assert.Equal(470L, (long)attacker.hp);
    }

    // The co-op gauge the tutorial's forced stop rests on: a player's normal skill stop lights the stopped skill's
    // parts of the team's gauge, and the stop that lights the last parts makes the turn a full co-op one; a stop on
    // parts already lit clears them. An enemy's stop lights nothing.
    [Fact]
    public void SkillStopsFillTheTeamsCoopGauge()
    {
        var model = new Battle.Battle();
        var mine = new Character { code = "M1", team = TeamEnum.TeamA, hp = 500, maxHp = 500 };
        Team team = TeamExt.TeamOf(model, TeamEnum.TeamA);
        TeamExt.CoopFill(team, 0, 18, true);

        Turn Stop(Character who, int start, int num)
        {
            var skill = new Skill { startPoint = start, numPoint = num };
            var turn = new Turn { character = who, useSkill = skill, rouletteResult = new Roulette.Result { skill = skill } };
            turn.info.type = TurnEnum.Skill;
            turn.info.skillType = Battle.SkillTypeEnum.Normal;
            turn.info.team = who.team;
            BattleLogic.DoSkill(model, turn);
            return turn;
        }

        Stop(new Character { code = "E1", team = TeamEnum.TeamB, hp = 300, maxHp = 300 }, 18, 6);
        Assert.False(TeamExt.IsCoopFull(team));
        Assert.True(Stop(mine, 18, 6).iFullCoop);
        Assert.True(TeamExt.IsCoopFull(team));
        Assert.False(Stop(mine, 0, 12).iFullCoop);
        Assert.False(TeamExt.CoopCheckFill(team, 0, 12));
    }

    // The tutorial's battle events (TutorialEvent) the way the tutorial listens to them: a once-listener whose callback
    // listens again for the same event; every listener of the event is called once and the new one waits for the next.
    [Fact]
    public void TutorialEventListenerMayListenAgainWhileNotified()
    {
        var events = new TutorialEvent();
        int first = 0, second = 0, again = 0;
        events.ListenOnce("ON_START_TURN", () => { first++; events.ListenOnce("ON_START_TURN", () => again++); });
        events.ListenOnce("ON_START_TURN", () => second++);
        Assert.True(events.Notify("ON_START_TURN"));
        Assert.Equal((1, 1, 0), (first, second, again));
        Assert.True(events.Notify("ON_START_TURN"));
        Assert.Equal((1, 1, 1), (first, second, again));
        Assert.False(events.HasEvent("ON_START_TURN"));
    }
}
