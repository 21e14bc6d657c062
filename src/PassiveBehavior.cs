/*
 * A passive skill that, on each Start, adds every entry of Config.Props to the role's property
 * with events dispatched. For example, a MaxHp bonus of 200 on a role with MaxHp 1000 makes it
 * 1200 and raises RoleChangeProp. Timing comes from ConfigurableBehavior, and role.Data.Role must
 * be set for the dispatch.
 */
using System.Collections.Generic;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;

namespace BattleSystem
{
    /// <summary>
    /// 被动技能：开始时把 Props 加到角色属性上一次
    /// </summary>
    public class PassiveBehavior : ConfigurableBehavior
    {
        public PassiveBehavior(uint id, int level, int index, int extraEffectLevel, SkillConfig config)
            : base(id, level, index, extraEffectLevel, config)
        {
        }

        public override void Start(BattleRole role)
        {
            base.Start(role);
            foreach (KeyValuePair<eRoleProp, long> prop in Config.Props)
            {
                role.Data.Set(prop.Key, role.Data[prop.Key] + prop.Value, true);
            }
        }
    }
}
