/*
 * Starts a skill: it takes the role's aggro target and either hits it at once or, when BulletSpeed
 * is positive, hands itself and the target to the scene's bullet manager. If this behavior is the
 * role's SuperSkill entry, Start zeroes Xp and sets the scene's SuperSkillActive flag, and End
 * clears it.
 */
using System;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;

namespace BattleSystem
{
    /// <summary>
    /// 技能：开始时命中仇恨目标，或向它发射子弹
    /// </summary>
    public class SkillConfigBehavior : ConfigurableBehavior
    {
        public SkillConfigBehavior(uint id, int level, int index, int extraEffectLevel, SkillConfig config)
            : base(id, level, index, extraEffectLevel, config)
        {
        }

        /// <summary>
        /// 是角色的大招
        /// </summary>
        private bool isSuperSkill
        {
            get { return this == Role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill]; }
        }

        public override void Start(BattleRole role)
        {
            base.Start(role);
            if (isSuperSkill)
            {
                role.Data.Set(eRoleProp.Xp, 0, true);
                role.Scene.SuperSkillActive = true;
            }
            BattleRole target = role.Aggro.GetTarget();
            // With no target nothing is hit or fired, but a super skill has already spent its Xp.
            if (target == null) return;
            if (Config.BulletSpeed > 0)
            {
                role.Scene.BulletManager.Add(this, target);
            }
            else
            {
                Hit(target);
            }
        }

        /// <summary>
        /// 命中：扣Hp，附加状态，施放者获得Xp
        /// </summary>
        public void Hit(BattleRole target)
        {
            // Dead targets are skipped, so they get no damage or status, keep their killer, and
            // the caster gains no Xp.
            if (target.Data[eRoleProp.Hp] <= 0) return;
            long damage = (long)Config.Damage.Get(Level);
            target.KilledBy = Role;
            target.Data.receiveHarm += damage;
            if (Config.Status != 0)
            {
                target.AddEffect((uint)Config.Status, Config.StatusTime);
            }
            // Hp is not clamped: 5 Hp taking 12 damage leaves -7.
            target.Data.Set(eRoleProp.Hp, target.Data[eRoleProp.Hp] - damage, true);
            // Xp is capped at MaxXp: 90 plus 20 with MaxXp 100 gives 100.
            Role.Data.Set(eRoleProp.Xp, Math.Min(Role.Data[eRoleProp.Xp] + Config.Xp, Role.Data[eRoleProp.MaxXp]), true);
        }

        public override void End()
        {
            if (isSuperSkill)
            {
                Role.Scene.SuperSkillActive = false;
            }
        }
    }
}
