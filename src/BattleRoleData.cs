/*
 * Holds a role's config, ids, skills with per-slot levels, and a sparse property table. A property
 * that was never set reads as 0. Set with dispatch raises change events, so Role and Role.Scene
 * must be assigned first.
 */
using System.Collections.Generic;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;

namespace BattleSystem
{
    /// <summary>
    /// 角色数据
    /// </summary>
    public class BattleRoleData
    {
        public BattleRoleConfig DB;
        public string Uid;
        public string Sid;
        public BattleRole Role;
        /// <summary>
        /// 已损失的Hp
        /// </summary>
        public long receiveHarm;
        /// <summary>
        /// 0普攻，1普攻2，2技能，3大招，之后为额外技能
        /// </summary>
        public SkillConfig[] Skills;
        /// <summary>
        /// These arrays are indexed in parallel with Skills by slot.
        /// </summary>
        public int[] SkillLevels;
        public int[] ExtraEffectLevels;
        public int[] SkillUseLimit;

        private Dictionary<eRoleProp, long> props = new Dictionary<eRoleProp, long>();

        public long this[eRoleProp prop]
        {
            get
            {
                long value;
                // TryGetValue leaves value at 0 when the key is missing.
                props.TryGetValue(prop, out value);
                return value;
            }
        }

        /// <summary>
        /// dispatch 时派发属性变化，Hp降到0时派发死亡
        /// </summary>
        public void Set(eRoleProp prop, long value, bool dispatch = false)
        {
            // The old value is read before it is overwritten so the death check sees the change:
            // Hp going from 50 to 0 raises RoleDeath, but 0 to -10 does not.
            long old = this[prop];
            props[prop] = value;
            if (!dispatch) return;
            Role.Scene.DispatchEvent(BattleDef.eEvent.RoleChangeProp, Role, prop, value);
            if (prop == eRoleProp.Hp)
            {
                Role.DispatchEvent(BattleDef.eEvent.HpChange, Role);
                if (old > 0 && value <= 0)
                {
                    Role.DispatchEvent(BattleDef.eEvent.RoleDeath, Role);
                }
            }
            else if (prop == eRoleProp.Xp)
            {
                Role.DispatchEvent(BattleDef.eEvent.XpChange, Role);
            }
        }
    }
}
