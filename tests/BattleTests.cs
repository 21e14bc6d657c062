using System.Collections.Generic;
using Xunit;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;
using eBehaviorType = BattleSystem.BattleRole.eBehaviorType;

namespace BattleSystem.Tests
{
    public class BattleTests
    {
        [Fact]
        public void Init_creates_the_script_places_both_teams_and_starts()
        {
            BattleScene scene = Battle.Example();
            List<object> events = new List<object>();
            scene.AddEvent(BattleDef.eEvent.Log, args => events.Add(args[0]));
            scene.AddEvent(BattleDef.eEvent.SceneStart, args => events.Add("start"));
            scene.Init();

            Assert.IsType<BattleSceneScriptBase>(scene.SceneScript);
            Assert.Equal(new object[] { "BattleSceneInit", "start" }, events);
            Assert.Equal(60, scene.RemainingTime);
            Assert.True(scene.GetRoleByUid("1", 0).Pos.x < 0 && scene.GetRoleByUid("4", 1).Pos.x > 0);
            scene.GetRoleByUid("4").Data.Set(eRoleProp.Hp, 10, true);
            Assert.Contains("Hp: 10", scene.LogPropRecrods[0]);
        }

        [Fact]
        public void AddRole_builds_the_role_from_its_config()
        {
            BattleRoleData hulao = Battle.Role("1", sid: "1000001");
            hulao.Skills[4] = new SkillConfig() { ID = 40, AIUseDistance = new LevelValue(1), Damage = new LevelValue(1) };
            hulao.Skills[5] = new SkillConfig() { ID = 50, Passive = true, Props = new Dictionary<eRoleProp, long>() };
            hulao.SkillUseLimit[4] = 2;
            BattleRoleData boss = Battle.Role("2", sid: "9");
            boss.DB.RoleUnitType = BattleRoleDef.eRoleUnitType.BOSS;
            boss.DB.AIArgs["BuildingFirst"] = "1";
            BattleScene scene = Battle.Scene(new[] { hulao }, new[] { boss });
            scene.HideRoleIds.Add("9");
            List<object> bossAdds = new List<object>();
            scene.AddEvent(BattleDef.eEvent.BOSSAdd, args => bossAdds.Add(args[0]));
            scene.Init();

            BattleRole role = scene.GetRoleByUid("1");
            Assert.Equal(1u, role.BattleBehaviors[eBehaviorType.Attack].ID);
            Assert.Null(role.BattleBehaviors[eBehaviorType.AttackEx]);
            Assert.Equal(new uint[] { 40 }, role.HulaoOffSceneSkill.Keys);
            Assert.Equal(2, role.HulaoOffSceneSkill[40].UseLimit);
            Assert.Equal(1, role.SkillPosMask);
            BattleRole bossRole = scene.GetRoleByUid("2");
            Assert.Equal(new object[] { bossRole }, bossAdds);
            Assert.True(bossRole.Aggro.BuildingFirst);
            Assert.False(bossRole.Active);
        }

        [Fact]
        public void A_battle_fights_to_its_end_and_the_stronger_side_wins()
        {
            BattleScene scene = Battle.Example();
            List<object> killers = new List<object>();
            scene.AddEvent(BattleDef.eEvent.RoleKillTarget, args =>
            {
                if (((BattleRole)args[1]).Faction == BattleScene.ENEMY_FACTION) killers.Add(args[0]);
            });
            scene.Init();
            Battle.RunToEnd(scene);

            Assert.Equal(BattleScene.ENEMY_FACTION, scene.GameOverDefeatCamp);
            Assert.True(scene.Frame < 30 * 30);
            Assert.Equal(3, killers.Count);
            Assert.All(killers, killer => Assert.Equal(BattleScene.MY_FACTION, ((BattleRole)killer).Faction));
            Assert.Contains(scene.LogPropRecrods, record => record.Contains("Uid: 4 | Hp: "));
        }

        [Fact]
        public void GameOver_is_set_once_and_stops_the_roles()
        {
            BattleScene scene = Battle.Example();
            List<object> overs = new List<object>();
            scene.AddEvent(BattleDef.eEvent.SceneGameOver, args => overs.Add(args[1]));
            scene.Init();
            Battle.Run(scene, 2);
            Vector2f pos = scene.GetRoleByUid("1").Pos;
            scene.GameOver(0);
            scene.GameOver(1);
            Battle.Run(scene, 60);

            Assert.Equal(new object[] { 0 }, overs);
            Assert.Equal(0, scene.GameOverDefeatCamp);
            Assert.All(scene.Query(), role => Assert.False(role.Active));
            Assert.Equal(1000, scene.GetRoleByUid("1").Data[eRoleProp.Hp] + scene.GetRoleByUid("1").Data.receiveHarm);
            Assert.Equal(pos, scene.GetRoleByUid("1").Pos);
        }

        [Fact]
        public void Aggro_picks_guard_then_hate_then_nearest_within_alert_range()
        {
            BattleScene scene = Battle.Scene(new[] { Battle.Role("1") }, new[] { Battle.Role("4"), Battle.Role("5"), Battle.Role("6") });
            scene.Init();
            BattleRole me = scene.GetRoleByUid("1");
            BattleRole near = scene.GetRoleByUid("4"), hated = scene.GetRoleByUid("5"), guard = scene.GetRoleByUid("6");
            me.Pos = new Vector2f(0, 0);
            near.Pos = new Vector2f(2, 0);
            hated.Pos = new Vector2f(5, 0);
            guard.Pos = new Vector2f(7, 0);
            Assert.Same(near, me.Aggro.GetTarget());

            hated.Aggro.AggroValue = 10;
            Assert.Same(hated, me.Aggro.GetTarget());

            guard.Data.DB.RolePosType = BattleRoleDef.eRolePosType.Gurad;
            Assert.Same(hated, me.Aggro.GetTarget());
            me.Aggro.BuildingFirst = true;
            Assert.Same(guard, me.Aggro.GetTarget());

            guard.Pos = hated.Pos = near.Pos = new Vector2f(8.5f, 0);
            Assert.Null(me.Aggro.GetTarget());
        }

        [Fact]
        public void A_control_status_stops_the_ai_until_it_ends()
        {
            BattleScene scene = Battle.Example();
            scene.Init();
            BattleRole role = scene.GetRoleByUid("1");
            role.AddEffect((uint)BattleRoleDef.eRoleStatus.FREEZE, 20);
            Battle.Run(scene, 20);
            Assert.Equal(-2f, role.Pos.x);
            Assert.IsType<IdleBehavior>(role.CurrentBehavior);

            Battle.Run(scene, 1);
            Assert.NotEqual(-2f, role.Pos.x);
        }

        [Fact]
        public void A_skill_cannot_start_again_within_its_cd()
        {
            BattleScene scene = Battle.Example();
            scene.Init();
            BattleRole role = scene.GetRoleByUid("1");
            role.SetAIEnable(false);
            BattleBehavior attack = role.BattleBehaviors[eBehaviorType.Attack];

            Assert.True(role.DoBehavior(attack, true));
            Battle.Run(scene, 19);
            Assert.False(role.DoBehavior(attack, true));
            Battle.Run(scene, 1);
            Assert.True(role.DoBehavior(attack, true));
        }

        [Fact]
        public void A_bullet_hits_only_on_arrival()
        {
            BattleScene scene = Battle.Example();
            scene.Init();
            foreach (BattleRole each in scene.Query())
            {
                each.SetAIEnable(false);
            }
            BattleRole role = scene.GetRoleByUid("1");
            BattleRole target = scene.GetRoleByUid("4");

            Assert.True(role.DoBehavior(role.BattleBehaviors[eBehaviorType.Skill], true));
            Battle.Run(scene, 7);
            Assert.Equal(700, target.Data[eRoleProp.Hp]);
            Battle.Run(scene, 1);
            Assert.Equal(500, target.Data[eRoleProp.Hp]);
            Assert.Same(role, target.KilledBy);
        }
    }
}
