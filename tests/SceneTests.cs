using System.Collections.Generic;
using System.Linq;
using Xunit;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;
using eRoleStatus = BattleSystem.BattleRoleDef.eRoleStatus;
using eBehaviorType = BattleSystem.BattleRole.eBehaviorType;

namespace BattleSystem.Tests
{
    public class SceneTests
    {
        private static void Kill(BattleScene scene, string uid)
        {
            scene.GetRoleByUid(uid).Data.Set(eRoleProp.Hp, 0, true);
        }

        [Fact]
        public void Bench_roles_replace_the_fallen_row_by_row()
        {
            BattleRoleData first = Battle.Role("3"), second = Battle.Role("6");
            second.DB.RolePosType = BattleRoleDef.eRolePosType.Far;
            BattleRoleData[][][] bench = { new[] { new[] { first }, new[] { second } } };
            BattleScene scene = new BattleScene(new BattleSceneConfig() { script = "BattleSceneScriptBase" },
                                                new[] { new[] { new[] { Battle.Role("1") } } }, bench,
                                                new[] { new[] { new[] { Battle.Role("4") } } }, new BattleRoleData[0][][], 1);
            List<object[]> adds = new List<object[]>();
            scene.AddEvent(BattleDef.eEvent.BenchRoleAdd, args => adds.Add(args));
            scene.Init();
            Battle.Run(scene, 1);
            Kill(scene, "1");
            Assert.Equal(scene.GetRoleByUid("1").Pos, scene.BenchRoleQueue.Peek().pos);
            Battle.Run(scene, 1);
            Kill(scene, "3");
            Battle.Run(scene, 1);

            Assert.Equal(new[] { 1, 0, 0 }, scene.BenchCountArr[0][0][0]);
            Assert.Equal(new[] { 0, 0, 1 }, scene.BenchCountArr[0][0][1]);
            Assert.Equal(new object[] { first.Role, "1" }, adds[0]);
            Assert.Equal(new object[] { second.Role, "3" }, adds[1]);
            Assert.Null(bench[0][1][0]);
            Assert.Equal(-1, scene.GameOverDefeatCamp);
        }

        [Fact]
        public void No_bench_role_comes_once_the_time_is_up()
        {
            BattleScene scene = Battle.Scene(new[] { Battle.Role("1", damage: 0) }, new[] { Battle.Role("4", damage: 0) },
                                             new[] { Battle.Role("3") }, time: 1);
            scene.Init();
            Battle.RunToEnd(scene);

            Assert.Equal(BattleScene.MY_FACTION, scene.GameOverDefeatCamp);
            Assert.NotNull(scene.MyBenchRoles[0][0][0]);
            Assert.Null(scene.GetRoleByUid("3"));
        }

        [Fact]
        public void A_summon_joins_one_frame_later_and_fights()
        {
            BattleScene scene = Battle.Example();
            scene.Init();
            BattleSummonedUnit unit = new BattleSummonedUnit() { Data = Battle.Role("7"), Faction = 0, Scene = scene, Pos = new Vector2f(-3, 0) };
            scene.AddSummon(unit);
            Assert.Null(scene.GetRoleByUid("7"));
            Battle.Run(scene, 1);
            Assert.Same(unit, scene.GetRoleByUid("7"));
            Assert.Equal(3u, unit.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill].ID);
            Battle.Run(scene, 60);

            Assert.Contains(scene.LogPropRecrods, record => record.Contains("Uid: 7 | Xp: "));
        }

        [Fact]
        public void Passive_skills_add_their_props_at_init_and_to_a_substitute()
        {
            SkillConfig passive = new SkillConfig() { ID = 9, Passive = true, Props = new Dictionary<eRoleProp, long>() { { eRoleProp.MaxHp, 200 } } };
            BattleRoleData role = Battle.Role("1"), substitute = Battle.Role("3");
            role.Skills[5] = substitute.Skills[5] = passive;
            BattleScene scene = Battle.Scene(new[] { role }, new[] { Battle.Role("4") }, new[] { substitute });
            scene.Init();
            Kill(scene, "1");
            Battle.Run(scene, 1);

            Assert.Equal(1200, role[eRoleProp.MaxHp]);
            Assert.Equal(1200, substitute[eRoleProp.MaxHp]);
            Assert.Contains(scene.LogPropRecrods, record => record.Contains("Uid: 3 | MaxHp: 1200"));
        }

        [Fact]
        public void Full_xp_roles_cast_their_super_skills_in_order()
        {
            BattleScene scene = Battle.Example();
            List<object> supers = new List<object>();
            scene.AddEvent(BattleDef.eEvent.RoleSkillUse, args =>
            {
                if (((BattleBehavior)args[1]).ID == 3) supers.Add(args[0]);
            });
            scene.Init();
            BattleRole one = scene.GetRoleByUid("1"), two = scene.GetRoleByUid("2");
            two.Data.Set(eRoleProp.Xp, 100, true);
            one.Data.Set(eRoleProp.Xp, 100, true);
            Assert.Equal(new[] { two, one }, scene.SuperSkillOrder);
            foreach (eRoleStatus status in new[] { eRoleStatus.FASCINATE, eRoleStatus.INTERRUPT, eRoleStatus.FREEZE, eRoleStatus.DISABLE, eRoleStatus.CANT_SUPERSKILL })
            {
                two.AddEffect((uint)status, 0);
                Assert.Same(one, scene.GetOrderFirst());
                two.ClearEffects(true);
            }
            scene.ExecuteCmd("0`2`0``0,2");
            Battle.Run(scene, 2);

            Assert.Equal(new object[] { two }, supers);
            Assert.Equal(0, two.Data[eRoleProp.Xp]);
            Assert.Equal(new[] { one }, scene.SuperSkillOrder);
            Assert.True(scene.SuperSkillActive);
            Assert.Null(scene.GetOrderFirst());
            Battle.Run(scene, 45);
            Assert.Equal(new object[] { two, one }, supers);
        }

        [Fact]
        public void Pause_stops_the_frames_and_the_ais()
        {
            BattleScene scene = Battle.Example();
            scene.Init();
            Battle.Run(scene, 2);
            scene.GamePause(true);
            Vector2f pos = scene.GetRoleByUid("1").Pos;
            for (int i = 0; i < 10; ++i)
            {
                scene.Update();
            }

            Assert.Equal(2, scene.Frame);
            Assert.Equal(pos, scene.GetRoleByUid("1").Pos);
            Assert.All(scene.Query(), role => Assert.IsType<IdleBehavior>(((BattleRole)role).CurrentBehavior));
            scene.GamePause(false);
            Battle.Run(scene, 1);
            Assert.NotEqual(pos, scene.GetRoleByUid("1").Pos);
        }

        [Fact]
        public void Queries_find_and_remove_roles_and_the_hash_follows_them()
        {
            BattleScene scene = Battle.Example();
            scene.Init();
            ulong hash = scene.RoleQueryHash;
            scene.GetRoleByUid("1").AddEffect((uint)eRoleStatus.DISABLE, 1);
            Kill(scene, "2");
            BattleRole boss = scene.GetRoleByUid("4");
            boss.Data.DB.RoleUnitType = BattleRoleDef.eRoleUnitType.BOSS;
            List<object> disposed = new List<object>();
            scene.AddEvent(BattleDef.eEvent.RoleDispose, args => disposed.Add(args[0]));
            scene.AddEvent(BattleDef.eEvent.BOSSDispose, args => disposed.Add(args[0]));

            Assert.Equal(hash + 2, scene.RoleQueryHash);
            Assert.Null(scene.GetRoleByUid("4", 0));
            Assert.Equal(new[] { "1", "2", "4", "5" }, scene.GetRoleBySid("1").Select(role => role.Data.Uid).OrderBy(uid => uid));
            Assert.Equal(4, scene.Query().Count);
            Assert.Equal(new BattleAvatar[] { boss }, scene.Query(1, null, role => role.Data[eRoleProp.Hp] == 700));
            scene.RemoveRoleByUid("4");
            Assert.Equal(new object[] { boss, boss }, disposed);
            Assert.True(boss.IsDispose);
            Assert.Null(scene.GetRoleByUid("4"));
        }

        [Fact]
        public void Clone_copies_the_setup_and_dispose_releases_every_role()
        {
            BattleScene scene = Battle.Example();
            scene.Init();
            BattleScene clone = scene.Clone();
            List<object> events = new List<object>();
            scene.AddEvent(BattleDef.eEvent.RoleDispose, args => events.Add(args[0]));
            scene.Dispose();
            scene.DispatchEvent(BattleDef.eEvent.RoleDispose, "after");

            Assert.Same(scene.MyRoles, clone.MyRoles);
            Assert.Same(scene.EnemyBenchRoles, clone.EnemyBenchRoles);
            Assert.Equal(1, clone.Random.InitSeed);
            Assert.Equal(4, events.Count);
            Assert.All(scene.Query(), role => Assert.True(((BattleRole)role).IsDispose));
        }
    }
}
