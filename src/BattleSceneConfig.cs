namespace BattleSystem
{
    /// <summary>
    /// 战斗场景配置
    /// </summary>
    public class BattleSceneConfig
    {
        public int id;
        /// <summary>
        /// 场景脚本类名
        /// </summary>
        public string script;
        public string scriptArgs;
        /// <summary>
        /// 时限（秒），0为不限
        /// </summary>
        public double time;
        public eSceneType type;
        /// <summary>
        /// 1为自动战斗
        /// </summary>
        public int autoBattle;
    }
}
