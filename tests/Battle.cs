using BattleSystem;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;

namespace BattleSystem.Tests
{
    /// <summary>
    /// 像示例一样在代码中构建战斗
    /// </summary>
    internal static class Battle
    {
        public static BattleRoleData Role(string uid, long hp = 1000, double damage = 100, string sid = "1")
        {
            BattleRoleData data = new BattleRoleData()
            {
                DB = new BattleRoleConfig() { LogicScript = "BattleRole", AI = "BattleAI" },
                Uid = uid,
                Sid = sid,
                Skills = new SkillConfig[]
                {
                    new SkillConfig() { ID = 1, AIUseDistance = new LevelValue(1.5), Damage = new LevelValue(damage), Time = 10, CD = 20, Xp = 20 },
                    null,
                    new SkillConfig() { ID = 2, AIUseDistance = new LevelValue(5), Damage = new LevelValue(damage * 2), Time = 15, CD = 90, Xp = 20, BulletSpeed = 0.5f },
                    new SkillConfig() { ID = 3, AIUseDistance = new LevelValue(6), Damage = new LevelValue(damage * 5), Time = 30 },
                    null,
                    null,
                },
                SkillLevels = new int[] { 1, 1, 1, 1, 1, 1 },
                ExtraEffectLevels = new int[6],
                SkillUseLimit = new int[6],
            };
            data.Set(eRoleProp.Hp, hp);
            data.Set(eRoleProp.MaxHp, hp);
            data.Set(eRoleProp.MaxXp, 100);
            return data;
        }

        public static BattleScene Scene(BattleRoleData[] my, BattleRoleData[] enemy, BattleRoleData[] myBench = null,
                                        BattleRoleData[] enemyBench = null, eSceneType type = eSceneType.PVE, double time = 60,
                                        string script = "BattleSceneScriptBase", int autoBattle = 0, bool serverCheck = false)
        {
            BattleSceneConfig config = new BattleSceneConfig() { id = 1, script = script, time = time, type = type, autoBattle = autoBattle };
            return new BattleScene(config, Team(my), Team(myBench), Team(enemy), Team(enemyBench), 1, null, serverCheck);
        }

        private static BattleRoleData[][][] Team(BattleRoleData[] roles)
        {
            return new[] { new[] { roles ?? new BattleRoleData[0] } };
        }

        /// <summary>
        /// 示例的战斗：己方较强，每方一个替补
        /// </summary>
        public static BattleScene Example(bool serverCheck = false)
        {
            return Scene(new[] { Role("1"), Role("2", 800, 120) }, new[] { Role("4", 700, 60), Role("5", 600, 70) },
                         new[] { Role("3") }, new[] { Role("6", 700, 60) }, serverCheck: serverCheck);
        }

        /// <summary>
        /// 跑 frames 帧
        /// </summary>
        public static void Run(BattleScene scene, int frames)
        {
            int end = scene.Frame + frames;
            while (scene.Frame < end)
            {
                scene.Update();
            }
        }

        public static void RunToEnd(BattleScene scene)
        {
            while (scene.GameOverDefeatCamp == -1 && scene.Frame < 3600)
            {
                scene.Update();
            }
        }
    }
}
