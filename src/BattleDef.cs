/*
 * Defines the enumerations and structs shared across the battle: event keys for GameEvent, command
 * head and body codes, and a record pairing a command with the frame it ran on.
 */
namespace BattleSystem
{
    /// <summary>
    /// 战斗定义
    /// </summary>
    public static class BattleDef
    {
        /// <summary>
        /// 战斗事件
        /// </summary>
        public enum eEvent
        {
            Log,
            LogError,
            SceneStart,
            SceneGameOver,
            RoleAdd,
            RoleDispose,
            RoleDeath,
            /// <summary>
            /// BattleRole.AddEffect raises RoleDisable for each effect with the DISABLE bit, and
            /// ClearEffects raises RoleEnable for each such effect it removes, so the two pair up
            /// per effect.
            /// </summary>
            RoleEnable,
            RoleDisable,
            RoleFascinate,
            /// <summary>
            /// RoleChangeProp is raised on the scene with the role, the property and the new value.
            /// HpChange, XpChange and RoleDeath are raised on the role itself.
            /// </summary>
            RoleChangeProp,
            HpChange,
            XpChange,
            RoleSkillUse,
            RoleKillTarget,
            BenchRoleAdd,
            BOSSAdd,
            BOSSDispose,
            BOSSDeath,
        }

        /// <summary>
        /// 战斗单位事件
        /// </summary>
        public enum eBattleAvatarEvent
        {
            /// <summary>
            /// DoBehavior raises this after the new behavior has started, passing the role and the
            /// behavior.
            /// </summary>
            BehaviorStart,
        }

        /// <summary>
        /// 指令头，0为无指令
        /// </summary>
        public enum eBattleCmdHead
        {
            /// <summary>
            /// Values start at 1 so that 0 can mean no command; eBattleCmdBody also starts at 1.
            /// </summary>
            RoleSkill = 1,
            Role,
            GM,
        }

        /// <summary>
        /// 指令体
        /// </summary>
        public enum eBattleCmdBody
        {
            RoleSkillUse = 1,
            KillEmemy,
            Hp99999999,
            damage1E,
        }

        /// <summary>
        /// 指令
        /// </summary>
        public struct BattleCmdData
        {
            public eBattleCmdHead CmdHead;
            public eBattleCmdBody CmdBody;
            public string RoleUid;
            public string Args;
        }

        /// <summary>
        /// 指令记录
        /// </summary>
        public struct BattleCmdRecordData
        {
            public BattleCmdData CmdData;
            public int ExecuteFrame;
        }
    }
}
