namespace BattleSystem
{
    /// <summary>
    /// 战斗事件参数
    /// </summary>
    public class BattleEventArgs
    {
    }
}
