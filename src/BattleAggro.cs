/*
 * Picks a target for one role from the opposite faction's roles, found through RolesDic[1 -
 * Faction], so factions are expected to be 0 and 1. A candidate needs Hp above 0, must be active
 * and must lie within the alert range. That range is 0 until SetAlertRange is called.
 */
using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;
using eRolePosType = BattleSystem.BattleRoleDef.eRolePosType;

namespace BattleSystem
{
    /// <summary>
    /// 仇恨：选择角色的目标
    /// </summary>
    public class BattleAggro
    {
        /// <summary>
        /// 仇恨值（Hate）
        /// </summary>
        public long AggroValue;
        /// <summary>
        /// 优先攻击建筑（Gurad）
        /// </summary>
        public bool BuildingFirst;

        private BattleRole role;
        private double alertRange;

        public BattleAggro(BattleRole role)
        {
            this.role = role;
        }

        public void SetAlertRange(double range)
        {
            this.alertRange = range;
        }

        /// <summary>
        /// 警戒范围内存活且激活的敌人：BuildingFirst 时 Gurad 优先，其次仇恨值最高，再次最近
        /// </summary>
        public BattleRole GetTarget()
        {
            BattleRole best = null;
            bool bestGuard = false;
            float bestDistance = 0;
            // A single pass keeps the best candidate so far. A full tie never replaces it, so the
            // earlier role wins.
            foreach (BattleRole enemy in role.Scene.RolesDic[1 - role.Faction].Values)
            {
                float distance = (enemy.Pos - role.Pos).Magnitude;
                if (enemy.Data[eRoleProp.Hp] <= 0 || !enemy.Active || distance > alertRange) continue;
                bool guard = BuildingFirst && enemy.Data.DB.RolePosType == eRolePosType.Gurad;
                if (best != null)
                {
                    // When only one of the two is a Gurad, which needs BuildingFirst, the Gurad
                    // wins whatever the aggro or distance.
                    if (guard != bestGuard)
                    {
                        if (!guard) continue;
                    }
                    else if (enemy.Aggro.AggroValue != best.Aggro.AggroValue)
                    {
                        // Higher aggro beats distance: aggro 50 at distance 4 wins over aggro 30
                        // at distance 1.
                        if (enemy.Aggro.AggroValue < best.Aggro.AggroValue) continue;
                    }
                    else if (distance >= bestDistance) continue;
                }
                best = enemy;
                bestGuard = guard;
                bestDistance = distance;
            }
            return best;
        }
    }
}
