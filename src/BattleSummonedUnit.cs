namespace BattleSystem
{
    /// <summary>
    /// 召唤单位：召唤者填好 Data、Faction、Scene、Pos 后调用 scene.AddSummon
    /// </summary>
    public class BattleSummonedUnit : BattleRole
    {
    }
}
