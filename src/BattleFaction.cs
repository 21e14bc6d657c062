namespace BattleSystem
{
    /// <summary>
    /// 战斗阵营
    /// </summary>
    public class BattleFaction
    {
    }
}
