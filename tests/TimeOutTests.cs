using Xunit;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;

namespace BattleSystem.Tests
{
    public class TimeOutTests
    {
        /// <summary>
        /// 己方一个满血角色加一个替补，敌方两个 enemyHp/1000 的角色，谁也打不死谁
        /// </summary>
        [Theory]
        [InlineData(eSceneType.PVE, "BattleSceneScriptBase", 1000, 0, false)]
        [InlineData(eSceneType.MultiArena, "BattleSceneScriptBase", 400, 1, true)]
        [InlineData(eSceneType.MultiArena, "BattleSceneScriptBase", 1000, 0, false)]
        [InlineData(eSceneType.HONOURWAR_FIGHT_FINAL, "BattleSceneScriptBase", 400, 1, false)]
        [InlineData(eSceneType.GALAXY_FIGHT, "GalaxySceneScript", 400, 1, false)]
        [InlineData(eSceneType.SLG, "BattleSceneScriptBase", 400, 0, true)]
        [InlineData(eSceneType.ACTIVITY_BATTLE, "BattleSceneScriptBase", 1000, 1, false)]
        public void At_time_out_the_scene_type_decides_the_loser(eSceneType type, string script, long enemyHp, int defeatCamp, bool myRoleAlive)
        {
            BattleRoleData[] enemies = { Battle.Role("4", damage: 0), Battle.Role("5", damage: 0) };
            foreach (BattleRoleData enemy in enemies)
            {
                enemy.Set(eRoleProp.Hp, enemyHp);
            }
            BattleScene scene = Battle.Scene(new[] { Battle.Role("1", damage: 0) }, enemies, new[] { Battle.Role("3") },
                                             type: type, time: 1, script: script);
            scene.Init();
            Battle.RunToEnd(scene);

            Assert.Equal(defeatCamp, scene.GameOverDefeatCamp);
            Assert.InRange(scene.Frame, 30, 32);
            Assert.Equal(myRoleAlive, scene.GetRoleByUid("1").Data[eRoleProp.Hp] > 0);
        }
    }
}
