namespace BattleSystem
{
    /// <summary>
    /// 星域战与荣誉战的场景脚本，沿用基础规则
    /// </summary>
    public class GalaxySceneScript : BattleSceneScriptBase
    {
    }
}
