/*
 * Static per-role configuration: position and unit type, the class names for the role and its AI,
 * and free-form AI arguments. PosTypeMask gives each NPC variant the same bit as its player
 * counterpart.
 */
using System.Collections.Generic;

using eRolePosType = BattleSystem.BattleRoleDef.eRolePosType;

namespace BattleSystem
{
    /// <summary>
    /// 角色配置
    /// </summary>
    public class BattleRoleConfig
    {
        public eRolePosType RolePosType;
        public BattleRoleDef.eRoleUnitType RoleUnitType;
        /// <summary>
        /// 角色类名
        /// </summary>
        public string LogicScript;
        /// <summary>
        /// AI类名
        /// </summary>
        public string AI;
        /// <summary>
        /// Starts empty, so a fresh config has no AI arguments.
        /// </summary>
        public Dictionary<string, string> AIArgs = new Dictionary<string, string>();

        /// <summary>
        /// 近1，中2，远4，其他0
        /// </summary>
        public int PosTypeMask()
        {
            switch (RolePosType)
            {
                case eRolePosType.Near:
                case eRolePosType.NearNpc:
                    return 1;
                case eRolePosType.Middle:
                case eRolePosType.MiddleNpc:
                    return 2;
                case eRolePosType.Far:
                case eRolePosType.FarNpc:
                    return 4;
            }
            // Gurad and Dragon fall through to 0.
            return 0;
        }
    }
}
