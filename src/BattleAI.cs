/*
 * Makes the per-frame choice for one role. When the role is idle, has no blocking status and its
 * aggro yields a target, it tries in turn the super skill, the skill, the second attack and the
 * normal attack by distance; otherwise it steps toward the target. Init must bind the role before
 * Update runs, and the ranges stay 0 until their setters are called. Behaviors are started without
 * force, so they only replace idle.
 */
using eRoleStatus = BattleSystem.BattleRoleDef.eRoleStatus;
using eBehaviorType = BattleSystem.BattleRole.eBehaviorType;

namespace BattleSystem
{
    /// <summary>
    /// 角色AI：待机时走向目标，在范围内普攻、放技能和大招
    /// </summary>
    public class BattleAI
    {
        /// <summary>
        /// 每帧移动距离
        /// </summary>
        private const float MOVE_SPEED = 0.1f;

        public bool AutoBattle;
        public bool AutoSuperSkill;

        private BattleRole role;
        private double attackRange;
        private double skillRange;
        private double superSkillRange;

        public void Init(BattleRole role)
        {
            this.role = role;
        }

        public void SetAlertRange(double range)
        {
            role.Aggro.SetAlertRange(range);
        }

        public void SetAttackRange(double range)
        {
            this.attackRange = range;
        }

        public void SetSkillRange(double range)
        {
            this.skillRange = range;
        }

        public void SetSuperSkillRange(double range)
        {
            this.superSkillRange = range;
        }

        public void Update()
        {
            BattleScene scene = role.Scene;
            // No choice is made once the game is over or while any behavior other than idle is
            // running.
            if (scene.GameOverDefeatCamp != -1 || role.CurrentBehavior != role.BattleBehaviors[eBehaviorType.Idle]) return;
            if (role.StatusCheck((uint)(eRoleStatus.FASCINATE | eRoleStatus.INTERRUPT | eRoleStatus.FREEZE | eRoleStatus.DISABLE))) return;
            BattleRole target = role.Aggro.GetTarget();
            if (target == null) return;

            // Scene-wide auto fight, or EnemyNeedAuto for the enemy faction, acts as if both
            // AutoBattle and AutoSuperSkill were set.
            bool sceneAuto = scene.AutoFight || (role.Faction == BattleScene.ENEMY_FACTION && scene.EnemyNeedAuto);
            Vector2f offset = target.Pos - role.Pos;
            float distance = offset.Magnitude;
            // Only the role returned by GetOrderFirst tries the super skill. A failed DoBehavior,
            // for example during cooldown, falls through to the next option.
            if ((AutoSuperSkill || sceneAuto) && scene.GetOrderFirst() == role && distance <= superSkillRange &&
                role.DoBehavior(role.BattleBehaviors[eBehaviorType.SuperSkill], false)) return;
            if ((AutoBattle || sceneAuto) && distance <= skillRange &&
                role.DoBehavior(role.BattleBehaviors[eBehaviorType.Skill], false)) return;
            // Inside attack range the role never moves, even when both attacks fail.
            if (distance <= attackRange)
            {
                if (!role.DoBehavior(role.BattleBehaviors[eBehaviorType.AttackEx], false))
                {
                    role.DoBehavior(role.BattleBehaviors[eBehaviorType.Attack], false);
                }
                return;
            }
            // Dir becomes the unit vector toward the target, and the role advances MOVE_SPEED per
            // frame, so closing 1.5 units takes 15 frames.
            role.Dir = offset * (1 / distance);
            role.Pos = role.Pos + role.Dir * MOVE_SPEED;
        }
    }
}
