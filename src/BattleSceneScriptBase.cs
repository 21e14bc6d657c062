/*
 * Default scene rules. Init places each camp's first team on the field and hooks each role's
 * death. A death queues the next bench role of that faction at the dead role's position. Update
 * declares defeat for a camp with no living role and no queued bench role. checkAliveTime,
 * timeLoser and SLGimeLoser end the game on time by calling Scene.GameOver with the losing camp.
 * Init must set Scene before any other member runs.
 */
using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;

namespace BattleSystem
{
    /// <summary>
    /// 场景脚本：布阵、替补上场、判定胜负
    /// </summary>
    public class BattleSceneScriptBase
    {
        protected BattleScene Scene;

        /// <summary>
        /// 双方第0队按行、列布阵：两方在x轴两侧，行向后排，列沿y轴
        /// </summary>
        public virtual void Init(BattleScene scene, string args)
        {
            this.Scene = scene;
            for (int camp = 0; camp < 2; ++camp)
            {
                // Only team 0 is placed, so roles[0] must exist. My side stands at x = -(2 + row)
                // and the enemy at x = 2 + row, with y = slot. Enemy row 0, slot 1 stands at (2,
                // 1); my row 1, slot 0 stands at (-3, 0).
                BattleRoleData[][][] roles = camp == BattleScene.MY_FACTION ? scene.MyRoles : scene.EnemyRoles;
                int side = camp == BattleScene.MY_FACTION ? -1 : 1;
                for (int row = 0; row < roles[0].Length; ++row)
                {
                    for (int slot = 0; slot < roles[0][row].Length; ++slot)
                    {
                        BattleRole role = scene.AddRole(roles[0][row][slot], camp, new Vector2f(side * (2 + row), slot));
                        // Bench roles carry the same handler in BenchRole.deathCallback.
                        role.AddEvent(BattleDef.eEvent.RoleDeath, onRoleDeath);
                        SetPassiveSkill(role);
                    }
                }
            }
        }

        /// <summary>
        /// 角色死亡：战斗中且未超时，该方下一个替补排队在死者位置上场
        /// </summary>
        protected virtual void onRoleDeath(object[] args)
        {
            BattleRole role = args[0] as BattleRole;
            // No substitute enters after game over, or once a timed scene (DB.time > 0) has run
            // out of time.
            if (Scene.GameOverDefeatCamp != -1 || (Scene.DB.time > 0 && Scene.RemainingTime <= 0)) return;
            BattleRoleData[][][] bench = role.Faction == BattleScene.MY_FACTION ? Scene.MyBenchRoles : Scene.EnemyBenchRoles;
            // bench.Length > 0 guards an empty outer array. Within team 0, the first non-null slot
            // in row order is taken.
            for (int row = 0; bench.Length > 0 && row < bench[0].Length; ++row)
            {
                for (int slot = 0; slot < bench[0][row].Length; ++slot)
                {
                    if (bench[0][row][slot] == null) continue;
                    Scene.BenchRoleQueue.Enqueue(new BenchRole()
                    {
                        data = bench[0][row][slot],
                        faction = role.Faction,
                        pos = role.Pos,
                        deathRoleId = role.Data.Uid,
                        deathCallback = onRoleDeath,
                    });
                    // The slot is set to null so each bench role enters at most once, and the
                    // return allows only one substitute per death.
                    bench[0][row][slot] = null;
                    return;
                }
            }
        }

        /// <summary>
        /// 没有存活角色也没有排队替补的一方失败，先判己方
        /// </summary>
        public virtual void Update()
        {
            for (int camp = 0; camp < 2; ++camp)
            {
                bool alive = false;
                // A camp counts as alive if any role has Hp above 0 or any queued bench role
                // belongs to it, so a side waiting on a substitute does not lose.
                foreach (BattleRole role in Scene.RolesDic[camp].Values)
                {
                    alive |= role.Data[eRoleProp.Hp] > 0;
                }
                foreach (BenchRole benchRole in Scene.BenchRoleQueue)
                {
                    alive |= benchRole.faction == camp;
                }
                // Camp 0 is checked first, so if both camps are empty in the same frame, camp 0 is
                // declared defeated.
                if (!alive)
                {
                    Scene.GameOver(camp);
                    return;
                }
            }
        }

        /// <summary>
        /// 开始角色的每个被动技能
        /// </summary>
        public void SetPassiveSkill(BattleRole role)
        {
            BattleRoleData data = role.Data;
            // Each non-null passive skill is instantiated with its slot level, index and extra
            // effect level, then started on the role directly, outside the behavior table.
            for (int i = 0; i < data.Skills.Length; ++i)
            {
                if (data.Skills[i] != null && data.Skills[i].Passive)
                {
                    data.Skills[i].CreateInstance(data.SkillLevels[i], i, data.ExtraEffectLevels[i]).Start(role);
                }
            }
        }

        /// <summary>
        /// 时间到时己方仍有存活角色，己方守住：敌方失败
        /// </summary>
        public void checkAliveTime()
        {
            // This only acts once no time remains. If my side has at least one living role the
            // enemy loses; otherwise no result is set here.
            if (Scene.RemainingTime > 0) return;
            foreach (BattleRole role in Scene.RolesDic[BattleScene.MY_FACTION].Values)
            {
                if (role.Data[eRoleProp.Hp] > 0)
                {
                    Scene.GameOver(BattleScene.ENEMY_FACTION);
                    return;
                }
            }
        }

        /// <summary>
        /// 超时：存活角色 Hp/MaxHp 之和较小的一方失败，相同时己方失败
        /// </summary>
        public void timeLoser()
        {
            double[] hpRates = new double[2];
            for (int camp = 0; camp < 2; ++camp)
            {
                foreach (BattleRole role in Scene.RolesDic[camp].Values)
                {
                    if (role.Data[eRoleProp.Hp] > 0)
                    {
                        // Each living role adds its Hp fraction. My roles at 500/1000 and 800/800
                        // give 1.5, an enemy at 700/700 gives 1.0, so the enemy loses.
                        hpRates[camp] += 1.0 * role.Data[eRoleProp.Hp] / role.Data[eRoleProp.MaxHp];
                    }
                }
            }
            // A tie, including both sides at 0, makes my side lose.
            Scene.GameOver(hpRates[BattleScene.MY_FACTION] <= hpRates[BattleScene.ENEMY_FACTION] ?
                           BattleScene.MY_FACTION : BattleScene.ENEMY_FACTION);
        }

        /// <summary>
        /// SLG超时：进攻方（己方）失败，角色不死
        /// </summary>
        public void SLGimeLoser()
        {
            Scene.GameOver(BattleScene.MY_FACTION);
        }
    }
}
