/*
 * Serializable record of a change to one parameter: its value, a cycle count, disable and roulette
 * flags, and a time stamp. Only the full constructor fills the time stamp, storing _turn as
 * countCycle.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Battle
{
    [System.Serializable]
    public class ChangeParameter
    {
        public ChangeParameter(ParameterEnum _parameter, int _turn, int _value, bool _isDisable = false, bool _isRoulette = false)
        {
            parameter = _parameter;
            countCycle = _turn;
            value = _value;
            isDisable = _isDisable;
            IsRouletteItem = _isRoulette;
            TimeStamp = TimeHelper.CurrentTimeStamp();
        }
        public ChangeParameter()
        {

        }

        public ParameterEnum parameter;
        public int countCycle;
        public bool isDisable;
        public bool IsRouletteItem;
        public int value;
        public long TimeStamp;

    }

}
