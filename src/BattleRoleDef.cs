/*
 * Defines the enumerations for role properties, position types, unit types and status flags.
 */
using System;

namespace BattleSystem
{
    /// <summary>
    /// 角色定义
    /// </summary>
    public static class BattleRoleDef
    {
        /// <summary>
        /// 角色属性
        /// </summary>
        public enum eRoleProp
        {
            Hp,
            MaxHp,
            Xp,
            MaxXp,
            Hate,
        }

        /// <summary>
        /// 站位类型
        /// </summary>
        public enum eRolePosType
        {
            Near,
            Middle,
            Far,
            NearNpc,
            MiddleNpc,
            FarNpc,
            /// <summary>
            /// BattleAggro prefers Gurad targets when BuildingFirst is set. PosTypeMask maps Gurad
            /// and Dragon to 0.
            /// </summary>
            Gurad,
            Dragon,
        }

        /// <summary>
        /// 单位类型
        /// </summary>
        public enum eRoleUnitType
        {
            Normal,
            BOSS,
        }

        /// <summary>
        /// 角色状态
        /// </summary>
        [Flags]
        public enum eRoleStatus
        {
            /// <summary>
            /// Each value is a power of two so statuses combine into one mask; BattleAI's blocking
            /// check FASCINATE | INTERRUPT | FREEZE | DISABLE equals 15.
            /// </summary>
            FASCINATE = 1,
            INTERRUPT = 2,
            FREEZE = 4,
            DISABLE = 8,
            CANT_SUPERSKILL = 16,
        }
    }
}
