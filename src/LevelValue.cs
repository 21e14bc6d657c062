/*
 * Maps a skill level to a configured value.
 */
using System;

namespace BattleSystem
{
    /// <summary>
    /// 按技能等级取值
    /// </summary>
    public class LevelValue
    {
        private double[] values;

        public LevelValue(params double[] values)
        {
            this.values = values;
        }

        /// <summary>
        /// 等级从1开始，超出取最后一个
        /// </summary>
        public double Get(int level)
        {
            // With values (10, 20, 30), level 2 gives 20 and level 5 gives 30. Level 0 or below
            // indexes before the array and throws.
            return values[Math.Min(level, values.Length) - 1];
        }
    }
}
