/*
 * Sets up a small PVE battle with two active roles and one bench role per side, then adds console
 * handlers for the log and game-over events. It turns on auto battle for camp 0 by command and
 * calls Update until GameOverDefeatCamp is no longer -1. It then prints the losing camp, the
 * frame, the battle log, the server check string and the command byte count. Roles are nested
 * three deep as team, row and slot, which matches how BattleSceneScriptBase reads
 * roles[0][row][slot].
 */
using System;
using BattleSystem;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;

namespace Example
{
    /// <summary>
    /// 调用方示例：PVE 战斗，每方两个角色、一个替补
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Builds role data with four skill slots in the order normal attack, second attack, skill
        /// and super skill. Slot 1 is null, and SetPassiveSkill skips null entries. Damage grows by
        /// slot: with damage 100 the skill does 200 and the super skill does 500. LogicScript and
        /// AI hold the short class names BattleRole and BattleAI, which Runtime.Instance can
        /// resolve.
        /// </summary>
        private static BattleRoleData Role(string uid, long hp, double damage, BattleRoleDef.eRolePosType posType)
        {
            // SkillLevels and ExtraEffectLevels are read with the same index as Skills, so they
            // must be at least as long as Skills.
            BattleRoleData data = new BattleRoleData()
            {
                DB = new BattleRoleConfig() { RolePosType = posType, LogicScript = "BattleRole", AI = "BattleAI" },
                Uid = uid,
                Sid = "10" + uid,
                Skills = new SkillConfig[]
                {
                    new SkillConfig() { ID = 1, AIUseDistance = new LevelValue(1.5), Damage = new LevelValue(damage), Time = 10, CD = 20, Xp = 20 },
                    null,
                    new SkillConfig() { ID = 2, AIUseDistance = new LevelValue(5), Damage = new LevelValue(damage * 2), Time = 15, CD = 90, Xp = 20, BulletSpeed = 0.5f },
                    new SkillConfig() { ID = 3, AIUseDistance = new LevelValue(6), Damage = new LevelValue(damage * 5), Time = 30, Status = BattleRoleDef.eRoleStatus.FREEZE, StatusTime = 30 },
                },
                SkillLevels = new int[] { 1, 1, 1, 1 },
                ExtraEffectLevels = new int[4],
                SkillUseLimit = new int[4],
            };
            // Hp starts equal to MaxHp. Set is called without dispatch because data.Role is still
            // unassigned here, and a dispatching Set would reach through Role.Scene.
            data.Set(eRoleProp.Hp, hp);
            data.Set(eRoleProp.MaxHp, hp);
            data.Set(eRoleProp.MaxXp, 100);
            return data;
        }

        public static void Main()
        {
            BattleSceneConfig config = new BattleSceneConfig() { id = 1, script = "BattleSceneScriptBase", time = 60, type = eSceneType.PVE };
            BattleRoleData[][][] myRoles = { new[] { new[] { Role("1", 1000, 100, BattleRoleDef.eRolePosType.Near), Role("2", 800, 120, BattleRoleDef.eRolePosType.Far) } } };
            BattleRoleData[][][] myBench = { new[] { new[] { Role("3", 1000, 100, BattleRoleDef.eRolePosType.Near) } } };
            BattleRoleData[][][] enemyRoles = { new[] { new[] { Role("4", 700, 60, BattleRoleDef.eRolePosType.Near), Role("5", 600, 70, BattleRoleDef.eRolePosType.Middle) } } };
            BattleRoleData[][][] enemyBench = { new[] { new[] { Role("6", 700, 60, BattleRoleDef.eRolePosType.Near) } } };

            BattleScene scene = new BattleScene(config, myRoles, myBench, enemyRoles, enemyBench, 12345, null, false);
            // The handlers are added before Init, so any events Init raises are already printed.
            scene.AddEvent(BattleDef.eEvent.Log, args => Console.WriteLine("Log: " + string.Join(" ", args)));
            scene.AddEvent(BattleDef.eEvent.LogError, args => Console.WriteLine("LogError: " + string.Join(" ", args)));
            scene.AddEvent(BattleDef.eEvent.SceneGameOver, args => Console.WriteLine("SceneGameOver: " + args[1]));
            scene.Init();

            // 己方（camp 0）自动战斗，模式2：自动技能与大招
            scene.ExecuteCmd("0`2`0``0,2");
            // The loop depends on Update eventually setting a defeated camp, for example when one
            // side has no living role and no queued bench role.
            while (scene.GameOverDefeatCamp == -1)
            {
                scene.Update();
            }

            Console.WriteLine("Defeat camp: " + scene.GameOverDefeatCamp + ", frame: " + scene.Frame);
            Console.WriteLine(scene.GetBattleLog());
            Console.WriteLine("Server check: " + scene.GetCheckServerCmd());
            Console.WriteLine("Command bytes: " + scene.GetFormatExecuteCmd().Bytes.Length);
        }
    }
}
