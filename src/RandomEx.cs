/*
 * Keeps the seed the battle was created with, and ToString reports it as text.
 */
namespace BattleSystem
{
    /// <summary>
    /// 战斗随机数，记录初始种子
    /// </summary>
    public class RandomEx
    {
        public int InitSeed;

        public RandomEx(int seed)
        {
            this.InitSeed = seed;
        }

        public override string ToString()
        {
            return "Seed: " + InitSeed;
        }
    }
}
