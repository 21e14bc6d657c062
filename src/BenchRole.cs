/*
 * Record placed in the scene's BenchRoleQueue when a role dies. It says which data enters, for
 * which faction and at what position, which role it replaces, and which handler covers its own
 * death.
 */
namespace BattleSystem
{
    /// <summary>
    /// 等待上场的替补
    /// </summary>
    public class BenchRole
    {
        public BattleRoleData data;
        public int faction;
        public Vector2f pos;
        /// <summary>
        /// 被替换角色的uid
        /// </summary>
        public string deathRoleId;
        public CallBack<object[]> deathCallback;
    }
}
