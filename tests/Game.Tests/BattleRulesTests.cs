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
}
