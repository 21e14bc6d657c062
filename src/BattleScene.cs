/*
 * Runs a seeded, frame-stepped battle between two factions. The constructor stores the role
 * arrays, a seeded RandomEx and optional preset commands keyed by frame, and Init loads the scene
 * script named by the config and arms the clock. Each Update call turns elapsed time into whole
 * 1/30 s frames; per frame it replays preset commands, brings queued bench roles on through
 * AddRole, then updates the script, delayed actions, every role and the bullets, and resolves the
 * time-out. Commands accepted by ExecuteCmd are stamped with their frame in CmdRecordsList, which
 * GetBattleLog and GetFormatExecuteCmd serialise for replay. RolesDic holds live roles per faction
 * keyed by Uid, and roleQueryHash is bumped whenever that population or a role's availability
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LorbebexDataPack;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;
using BattleCmdData = BattleSystem.BattleDef.BattleCmdData;
using BattleCmdRecordData = BattleSystem.BattleDef.BattleCmdRecordData;

namespace BattleSystem
{
    /// <summary>
    /// 表示战斗场景逻辑
    /// </summary>
    public class BattleScene : GameEvent
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public const int VERSION = 9;
        /// <summary>
        /// 默认我方
        /// </summary>
        public const int MY_FACTION = 0;
        /// <summary>
        /// 默认敌方
        /// </summary>
        public const int ENEMY_FACTION = 1;
        
        /// <summary>
        /// Scene config: supplies the script name and args, the time limit, the scene type and the
        /// autoBattle flag read by the constructor.
        /// </summary>
        public BattleSceneConfig DB;
        /// <summary>
        /// 场景脚本
        /// </summary>
        public BattleSceneScriptBase SceneScript;
        /// <summary>
        /// 己方上场出手英雄的Discription
        /// </summary>
        public BattleRoleData[][][] MyRoles;
        /// <summary>
        /// 己方替补卡牌的数据
        /// </summary>
        public BattleRoleData[][][] MyBenchRoles;
        /// <summary>
        /// 正常情况下存储敌方出手怪物Discription
        /// </summary>
        public BattleRoleData[][][] EnemyRoles;
        /// <summary>
        /// 敌方替补卡牌的数据，对于非自行操作的战斗可以为空。。。
        /// </summary>
        public BattleRoleData[][][] EnemyBenchRoles;
        /// <summary>
        /// dictinonary，用来储存己方和敌方出手和替补的角色。
        /// </summary>
        public Dictionary<string, BattleRole>[] RolesDic;
        
        /// <summary>
        /// Runs queued actions a set number of frames later; AddSummon uses it to put a summon into
        /// RolesDic one frame after the call.
        /// </summary>
        public DelayFrameRun DelayFrameRun;
        /// <summary>
        /// Seeded from the constructor's randomSeed. Clone reuses its InitSeed, and its string form
        /// is appended to every record line.
        /// </summary>
        public RandomEx Random;
        public ObjPools<BattleEventArgs> EventPools;
        

        public BattleFaction Factions;
        /// <summary>
        /// persistant means unit count
        /// [factions][rows][rolepostype] -> count
        /// </summary>
        public int[][][][] BenchCountArr;

        /// <summary>
        /// Commands that succeeded, in execution order, each tagged with the frame it ran on; read
        /// by GetBattleLog and GetFormatExecuteCmd.
        /// </summary>
        public List<BattleCmdRecordData> CmdRecordsList;
        /// <summary>
        /// Commands to replay, keyed by the frame on which Update executes them; null when none are
        /// given.
        /// </summary>
        protected Dictionary<int, List<BattleCmdRecordData>> presetCmd;

        /// <summary>
        /// Accumulated time in frame units, where 1.0 is one 1/30 s frame; Update consumes it one
        /// whole frame at a time and keeps the remainder.
        /// </summary>
        public double FrameDelta;

        /// <summary>
        /// Seconds left before the time-out. It is zero until Init copies DB.time, and once it
        /// reaches zero or less Update stops recomputing it, so the time-out block runs at most
        /// once.
        /// </summary>
        public double RemainingTime;

        /// <summary>
        /// Must be set before Init and before roles are added to take effect, because those are the
        /// places where the prop and behavior recorders are subscribed.
        /// </summary>
        public bool BattleRecordEnable = true;
        /// <summary>
        /// While true, Update still ticks roles and bullets but holds Frame and skips preset
        /// commands.
        /// </summary>
        public bool Pause = false;

        /// <summary>
        /// Roles whose Xp has filled, in the order they filled; maintained by OnRoleXpChange and
        /// read by GetOrderFirst.
        /// </summary>
        public List<BattleRole> SuperSkillOrder = new List<BattleRole>();
        /// <summary>
        /// Bench roles waiting to enter. AddBenchRoleCheck drains it at the start of each frame,
        /// and the MultiArena time-out counts each entry as one living unit with a full HP rate.
        /// </summary>
        public Queue<BenchRole> BenchRoleQueue = new Queue<BenchRole>();
        public int MyRolesCount = 0;
        public int EnemyRolesCOunt = 0;
        /// <summary>
        /// 失败方camp，-1代表战斗未结束
        /// </summary>
        public int GameOverDefeatCamp = -1;
        /// <summary>
        /// While true, GetOrderFirst returns null; GameOver clears it.
        /// </summary>
        public bool SuperSkillActive = false;
        public bool SuperSkillActiveAI = false;

        public BulletManager BulletManager;

        /// <summary>
        /// 帧序
        /// </summary>
        public int Frame = 0;
        /// <summary>
        /// 时间序
        /// </summary>
        public double Time = 0;

        public bool isReversal = false;

        /// <summary>
        /// Created in Init; GetCheckServerCmd returns its result when serverCheck is false.
        /// </summary>
        public WebScene WebScence;

        protected bool serverCheck;

        /// <summary>
        /// Free text written after "BattleData: " in GetBattleLog.
        /// </summary>
        public string LogData;

        /// <summary>
        /// 需要通关的战斗表配置资源
        /// </summary>
        public HashSet<string> ConfigAssetCache { get; set; }

        /// <summary>
        /// 需要通关的战斗表配置的Effect特效预加载资源
        /// </summary>
        public Dictionary<string, List<string>> AssetCacheEffect { get; set; }

        /// <summary>
        /// Last auto mode chosen by a Role command, kept so that MY_FACTION bench roles entering
        /// later get the same settings.
        /// </summary>
        private bool isEnableAutoBattle = false;
        private bool isEnableAutoSuperSkill = false;

        /// <summary>
        /// When true, ExecuteCmdAutoBattle rejects Role commands. It is set from config autoBattle
        /// == 1 and by SetAutoBattle.
        /// </summary>
        public bool AutoFight { get; protected set; }
        /// <summary>
        /// Change counter. It is bumped when a role is added (one frame later for summons) and on a
        /// role's death, enable or disable event, plus fascinate for roles added by AddRole, so a
        /// holder of an older value can tell that the role set changed.
        /// </summary>
        protected ulong roleQueryHash = 0;
        public ulong RoleQueryHash
        {
            get { return roleQueryHash; }
        }

        /// <summary>
        /// Sids whose roles AddRole and AddSummon register as inactive.
        /// </summary>
        public HashSet<string> HideRoleIds = new HashSet<string>();
        /// <summary>
        /// Sids whose AI auto settings Role commands leave untouched.
        /// </summary>
        public HashSet<string> HideAutoIds = new HashSet<string>();

        /// <summary>
        /// One line per recorded prop change or behavior start. The lines are appended to
        /// GetBattleLog, and no more are added once GameOverDefeatCamp is set.
        /// </summary>
        public List<string> LogPropRecrods = new List<string>();
        /// <summary>
        /// Stores references to the four role arrays as given and spawns nothing. Init must run
        /// before the script or the time limit take effect. The bench arrays must be non-null with
        /// non-null elements, because CalculateBenchCount reads every element's DB.
        /// </summary>
        public BattleScene(BattleSceneConfig baseData, BattleRoleData[][][] myRoles, BattleRoleData[][][] myBenchRoles,
                           BattleRoleData[][][] enemyRoles, BattleRoleData[][][] enemyBenchRoles,
                           int randomSeed,
                           Dictionary<int, List<BattleCmdRecordData>> presetCmd = null, bool serverCheck = true)
        {
            DelayFrameRun = new DelayFrameRun(this);
            Random = new RandomEx(randomSeed);
            CmdRecordsList = new List<BattleCmdRecordData>();
            this.presetCmd = presetCmd;
            DB = baseData;
            MyRoles = myRoles;
            MyBenchRoles = myBenchRoles;
            EnemyRoles = enemyRoles;
            EnemyBenchRoles = enemyBenchRoles;

            // Index 0 is MY_FACTION and 1 is ENEMY_FACTION; every per-faction lookup indexes this
            // array by faction number.
            RolesDic = new Dictionary<string, BattleRole>[2] { new Dictionary<string,BattleRole>(), new Dictionary<string,BattleRole>() };

            EventPools = new ObjPools<BattleEventArgs>(10);
            BulletManager = new BulletManager();
            this.serverCheck = serverCheck;
            AutoFight = baseData.autoBattle == 1;

            // The outer index is the faction; the inner layout comes from CalculateBenchCount.
            BenchCountArr = new int[2][][][];
            BenchCountArr[MY_FACTION] = CalculateBenchCount(myBenchRoles);
            BenchCountArr[ENEMY_FACTION] = CalculateBenchCount(enemyBenchRoles);
        }

        /// <summary>
        /// array[faction][row][rolepostype] -> count
        /// </summary>
        private int[][][] CalculateBenchCount(BattleRoleData[][][] arr)
        {
            // Counts one side's bench roles by range class. For each group and row, slot 0 counts
            // Near/NearNpc, slot 1 Middle/MiddleNpc and slot 2 Far/FarNpc; any other pos type is
            // not counted. Example: a row holding Near, FarNpc and Far gives [1, 0, 2].
            int[][][] tmp = new int[arr.Length][][];
            for (int faction = 0; faction < arr.Length; ++faction)
            {
                tmp[faction] = new int[arr[faction].Length][];
                for (int row = 0; row < arr[faction].Length; ++row)
                {
                    // Always three slots, even for an empty row, which then stays [0, 0, 0].
                    tmp[faction][row] = new int[3];
                    for (int i = 0; i < arr[faction][row].Length; ++i)
                    {
                        if (arr[faction][row][i].DB.RolePosType == BattleRoleDef.eRolePosType.Near ||
                            arr[faction][row][i].DB.RolePosType == BattleRoleDef.eRolePosType.NearNpc)
                            tmp[faction][row][0]++;
                        else if (arr[faction][row][i].DB.RolePosType == BattleRoleDef.eRolePosType.Middle ||
                            arr[faction][row][i].DB.RolePosType == BattleRoleDef.eRolePosType.MiddleNpc)
                            tmp[faction][row][1]++;
                        else if (arr[faction][row][i].DB.RolePosType == BattleRoleDef.eRolePosType.Far ||
                            arr[faction][row][i].DB.RolePosType == BattleRoleDef.eRolePosType.FarNpc)
                            tmp[faction][row][2]++;
                    }
                }
            }
            return tmp;
        }

        /// <summary>
        /// Stamps the command with the frame it ran on. Since presetCmd is keyed by that same frame
        /// number, feeding these records back as presetCmd replays each one on its original frame.
        /// </summary>
        protected virtual void RecordCMD(ref BattleCmdData data)
        {
            CmdRecordsList.Add(
                new BattleCmdRecordData()
                {
                    CmdData = data,
                    ExecuteFrame = this.Frame,
                }
            );
        }

        /// <summary>
        /// Must run after construction and before Update for the script, the time limit and prop
        /// recording to be active; the scene returned by Clone has not had it.
        /// </summary>
        public void Init()
        {
            this.WebScence = new WebScene(this);

            // The script class is resolved by name from DB.script through Runtime.Instance, then
            // given this scene and DB.scriptArgs.
            SceneScript = Runtime.Instance<BattleSceneScriptBase>(DB.script);
            SceneScript.Init(this, DB.scriptArgs);
            // Copying the limit here is what arms the time-out in Update. A DB.time of zero or
            // less leaves RemainingTime non-positive, so the time-out never fires.
            RemainingTime = DB.time;

            // The Log event carries a fixed tag, the config id and the script name.
            DispatchEvent(BattleDef.eEvent.Log, "BattleSceneInit", "v:005 ", DB.id, DB.script);
            DispatchEvent(BattleDef.eEvent.SceneStart);

            if (BattleRecordEnable)
            {
                // Subscribed only if recording is on when Init runs.
                AddEvent(BattleDef.eEvent.RoleChangeProp, recordProp);
            }
        }

        /// <summary>
        /// Handler for a role's BehaviorStart, with args[0] the role and args[1] the behavior. It
        /// writes frame, time, Uid, behavior type and ID, position, direction and the random
        /// generator's string form into LogPropRecrods.
        /// </summary>
        protected virtual void recordBehavior(object[] args)
        {
            // Nothing is recorded once a result exists.
            if (GameOverDefeatCamp != -1) return;

            StringBuilder sb = new StringBuilder();
            BattleRole role = args[0] as BattleRole;
            BattleBehavior behavior = args[1] as BattleBehavior;
            string recordStr = sb.Append("Frame: ").Append(Frame)
                .Append(" | Time: ").Append(Time)
                .Append(" | Uid: ").Append(role.Data.Uid)
                .Append(" | ").Append(behavior.GetType()).Append(": ").Append(behavior.ID)
                .Append(" | ").Append("Pos: ").Append(role.Pos)
                .Append(" | Dir: ").Append(role.Dir)
                .Append(" | ").Append(Random)
                .ToString();

            LogPropRecrods.Add(recordStr);
        }

        /// <summary>
        /// Handler for RoleChangeProp with args role, property and value. The value must be boxed
        /// as a long, because unboxing with (long) throws for any other boxed type.
        /// </summary>
        protected virtual void recordProp(object[] args)
        {
            if (GameOverDefeatCamp != -1) return;

            StringBuilder sb = new StringBuilder();
            BattleRole role = args[0] as BattleRole;
            eRoleProp prop = (eRoleProp)args[1];
            long value = (long)args[2];
            string recordStr = sb.Append("Frame: ").Append(Frame)
                .Append(" | Time: ").Append(Time)
                .Append(" | Uid: ").Append(role.Data.Uid)
                .Append(" | ").Append(prop).Append(": ").Append(value)
                .Append(" | ").Append("Pos: ").Append(role.Pos)
                .Append(" | Dir: ").Append(role.Dir)
                .Append(" | ").Append(Random)
                .ToString();

            LogPropRecrods.Add(recordStr);
        }

        /// <summary>
        /// The default delta is one 1/30 s frame, and delta / (1/30f) turns seconds into frame
        /// units. Example at 60 fps: a delta of 1/60 adds 0.5, so a frame runs on every second
        /// call. With the default delta the first call reaches exactly 1.0, which is not greater
        /// than 1, so frames start on the second call; after that one frame runs per call with 1.0
        /// left over.
        /// </summary>
        public void Update(double delta = 1 / 30f)
        {
            FrameDelta += delta / (1 / 30f);
            while (FrameDelta > 1)
            {
                List<BattleCmdRecordData> datas = null;
                // Preset commands are looked up by the current Frame before it advances, and only
                // while not paused, so a pause neither skips nor repeats them.
                if (!Pause && presetCmd != null && presetCmd.TryGetValue(Frame, out datas))
                {
                    for (int i = 0; i < datas.Count; ++i)
                    {
                        ExecuteCmd(datas[i].CmdData);
                    }
                }
                FrameDelta -= 1;
                // Frame only advances when not paused, yet Time is recomputed and everything below
                // still updates.
                if (!Pause) Frame++;
                Time = (double)Frame / 30;
                //替补角色上场
                AddBenchRoleCheck();
                if (SceneScript != null) SceneScript.Update();
                DelayFrameRun.Update();

                // Roles update in dictionary order within each faction, MY_FACTION first.
                for (int i = 0; i < RolesDic.Length; i++)
                {
                    foreach (BattleRole role in RolesDic[i].Values)
                    {
                        role.Update();
                    }
                }
                BulletManager.Update();

                // Guarding on > 0 means this block is skipped on every frame after the time runs
                // out.
                if (RemainingTime > 0)
                {
                    // The remaining time is derived from DB.time minus elapsed frame time, not by
                    // subtracting delta, so it stays tied to Frame.
                    RemainingTime = DB.time - Time;
                    if (DB.type == eSceneType.ACTIVITY_BATTLE || DB.type == eSceneType.ARTIFACT_FIGHT ||
                        DB.type == eSceneType.FighterEx)
                    {
                        SceneScript.checkAliveTime();
                    }

                    // Default loser on time-out. Only the MultiArena branch changes it, so every
                    // other scene type ends with MY_FACTION's roles set to zero HP below.
                    int defeatCamp = MY_FACTION;

                    if (RemainingTime <= 0)
                    {
                        // MultiArena ranking: the side with more living units wins; on equal
                        // counts the larger summed HP fraction wins; a full tie goes against
                        // MY_FACTION. Example: both sides have 3 alive, mine at HP rates 0.5 + 0.5
                        // + 1.0 = 2.0 and the enemy's summing to 2.5, so MY_FACTION becomes the
                        // defeat camp.
                        if (DB.type == eSceneType.MultiArena)
                        {
                            // 敌我双方存活数量
                            int myAliveCount = 0;
                            int enemyAliveCount = 0;

                            // 存活单位总HP比比例
                            double myCumulativeHpRate = 0;
                            double enemyCumulativeHpRate = 0;

                            // c runs over both factions, and the per-faction totals are copied out
                            // by camp at the end of each pass.
                            for (int c = 0; c < 2; ++c)
                            {
                                int aliveCount = 0;
                                double hpRate = 0;
                                foreach (BattleRole role in RolesDic[c].Values)
                                {
                                    // Roles with Sid "2000001" are left out of both the count and
                                    // the HP sum; each counted role adds Hp / MaxHp.
                                    if (!role.Data.Sid.Equals("2000001") &&
                                        role.Data[eRoleProp.Hp] > 0)
                                    {
                                        aliveCount++;
                                        hpRate += 1.0 * role.Data[eRoleProp.Hp] / role.Data[eRoleProp.MaxHp];
                                    }
                                }
                                // Only the first group and row of the bench array is counted, and
                                // each living bench role adds one unit and a rate of 1.
                                BattleRoleData[][][] benchRoles = c == MY_FACTION ? MyBenchRoles : EnemyBenchRoles;
                                foreach (BattleRoleData role in benchRoles[0][0])
                                {
                                    if (role != null && !role.Sid.Equals("2000001") &&
                                        role[eRoleProp.Hp] > 0)
                                    {
                                        aliveCount++;
                                        hpRate += 1;        // 替补出手英雄总HP设定为1
                                    }
                                }

                                if (c == MY_FACTION)
                                {
                                    myAliveCount = aliveCount;
                                    myCumulativeHpRate = hpRate;
                                }
                                else if (c == ENEMY_FACTION)
                                {
                                    enemyAliveCount = aliveCount;
                                    enemyCumulativeHpRate = hpRate;
                                }
                            }

                            // Queued bench roles are not in RolesDic yet, so each counts as one
                            // living unit with a full rate.
                            foreach (BenchRole role in BenchRoleQueue)
                            {
                                if (role.faction == MY_FACTION)
                                {
                                    myAliveCount++;
                                    myCumulativeHpRate++;
                                }
                                else if (role.faction == ENEMY_FACTION)
                                {
                                    enemyAliveCount++;
                                    enemyCumulativeHpRate++;
                                }
                            }

                            if (myAliveCount < enemyAliveCount)
                            {
                                defeatCamp = MY_FACTION;
                            }
                            else if (enemyAliveCount < myAliveCount)
                            {
                                defeatCamp = ENEMY_FACTION;
                            }
                            else if (myCumulativeHpRate < enemyCumulativeHpRate)
                            {
                                defeatCamp = MY_FACTION;
                            }
                            else if (enemyCumulativeHpRate < myCumulativeHpRate)
                            {
                                defeatCamp = ENEMY_FACTION;
                            }
                            else
                                defeatCamp = MY_FACTION;
                        }
                        else if (DB.type == eSceneType.HONOURWAR_FIGHT_FINAL)
                        {
                            // These script calls run in addition to the defeat-camp handling
                            // below, where defeatCamp is still MY_FACTION.
                            SceneScript.timeLoser();
                        }
                        else if (DB.type == eSceneType.SLG)
                        {
                            SceneScript.SLGimeLoser();
                        }
                        else if (DB.type == eSceneType.GALAXY_FIGHT || DB.type == eSceneType.HONOURWAR_FIGHT)
                        {
                            ((GalaxySceneScript)SceneScript).timeLoser();
                        }

                        // Each role of the defeated camp has its effects cleared before its HP is
                        // set to zero. For SLG the method returns at the first role, leaving every
                        // role unchanged and ending this Update call.
                        foreach (BattleRole role in RolesDic[defeatCamp].Values)
                        {
                            if (DB.type == eSceneType.SLG) return;
                            role.ClearEffects(true);
                            role.Data.Set(eRoleProp.Hp, 0, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when recording is off. The layout is a rule line, the LogData line, all
        /// commands on one line as frame`head`body`uid`args joined by '|', each LogPropRecrods
        /// line, then a result line with GameOverDefeatCamp (-1 while running) and the final Frame.
        /// </summary>
        public string GetBattleLog(bool outputEnable = false)
        {
            if (!BattleRecordEnable) return null;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("----------------------------------------------------------------------------------------------------------------------------------------------\n");
            stringBuilder.Append("BattleData: ").Append(LogData).Append("\n");

            for (int i = 0; i < CmdRecordsList.Count; ++i)
            {
                if (i != 0)
                {
                    stringBuilder.Append("|");
                }
                // Head and body are written as their GetHashCode values. The field order matches
                // what ParseStringToCmdData reads from a single '|'-separated entry split on
                // backticks.
                stringBuilder.Append(CmdRecordsList[i].ExecuteFrame).Append("`")
                    .Append(CmdRecordsList[i].CmdData.CmdHead.GetHashCode()).Append("`")
                    .Append(CmdRecordsList[i].CmdData.CmdBody.GetHashCode()).Append("`")
                    .Append(CmdRecordsList[i].CmdData.RoleUid).Append("`")
                    .Append(CmdRecordsList[i].CmdData.Args);
            }
            stringBuilder.Append("\n");

            foreach (string logPropRecrod in LogPropRecrods)
            {
                stringBuilder.Append(logPropRecrod).Append("\n");
            }
            stringBuilder.Append("Result: ").Append(GameOverDefeatCamp).Append(" Total Frame: ").Append(Frame).Append("\n");
            stringBuilder.Append("----------------------------------------------------------------------------------------------------------------------------------------------\n");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Only the first call has effect, so the first defeat camp reported stands. Each role gets
        /// its effects cleared and one final Update before being deactivated, and SceneGameOver
        /// fires last, once all roles are inactive.
        /// </summary>
        public void GameOver(int defeatCamp)
        {
            if (GameOverDefeatCamp != -1) return;
            GameOverDefeatCamp = defeatCamp;
            this.DispatchEvent(BattleDef.eEvent.Log, this, "前端战斗表现结果：GameOverDefeatCamp ==== " + defeatCamp);
            SuperSkillActive = false;
            for (int i = 0; i < RolesDic.Length; i++)
            {
                foreach (BattleRole u in RolesDic[i].Values)
                {
                    u.ClearEffects(true);
                    u.Update();
                    u.Active = false;
                }
            }

            this.DispatchEvent(BattleDef.eEvent.SceneGameOver, this, defeatCamp);
        }

        /// <summary>
        /// Builds a role from its data. The class comes from DB.LogicScript and the AI from DB.AI
        /// via Runtime.Instance; skill slots 0 to 3 fill Attack, AttackEx, Skill and SuperSkill;
        /// ranges come from the pos type and each skill's AIUseDistance at its level. The role is
        /// inserted into RolesDic[camp] at once, and Dictionary.Add throws if that Uid is already
        /// present in that camp.
        /// </summary>
        public BattleRole AddRole(BattleRoleData roleData, int camp, Vector2f pos)
        {
            BattleRole role = Runtime.Instance<BattleRole>(roleData.DB.LogicScript);
            if (role == null)
            {
                DispatchEvent(BattleDef.eEvent.LogError, "BattleScene.AddRole LogicScript Error : [" + roleData.DB.LogicScript + "]" +
                                           "cannot find\n" + roleData.Sid);
            }
            role.Pos = pos;
            BattleAI roleAI = Runtime.Instance<BattleAI>(roleData.DB.AI);
            role.Faction = camp;
            role.Scene = this;
            role.Data = roleData;
            // Back-link so that code holding only the data can reach its live role.
            roleData.Role = role;
            role.Init(new IdleBehavior());
            // Slot 0 is read without a null check, so every role needs an attack skill. It must
            // also create a SkillConfigBehavior, because the attack range below is read through
            // that cast.
            role.BattleBehaviors[BattleRole.eBehaviorType.Attack]
                = roleData.Skills[0].CreateInstance(roleData.SkillLevels[0], 0,
                                                    roleData.ExtraEffectLevels[0]);
            // Slots 1 to 3 become null when their skill is null, and unlike slot 0 they are built
            // with an extra ConfigurableBehavior argument.
            role.BattleBehaviors[BattleRole.eBehaviorType.AttackEx]
                = (roleData.Skills[1] != null) ? roleData.Skills[1].CreateInstance(roleData.SkillLevels[1], 0,
                                                                                    roleData.ExtraEffectLevels[1],
                                                                                    new ConfigurableBehavior(0, 0, 0, 0, null)) : null;
            role.BattleBehaviors[BattleRole.eBehaviorType.Skill]
                = (roleData.Skills[2] != null) ? roleData.Skills[2].CreateInstance(roleData.SkillLevels[2],
                                                                                    0, roleData.ExtraEffectLevels[2],
                                                                                    new ConfigurableBehavior(0, 0, 0, 0, null)) : null;
            role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill]
                = (roleData.Skills[3] != null) ? roleData.Skills[3].CreateInstance(roleData.SkillLevels[3],
                                                                                    0, roleData.ExtraEffectLevels[3],
                                                                                    new ConfigurableBehavior(0, 0, 0, 0, null)) : null;
            // Sid "1000001" gets every non-passive skill from index 4 on as an off-scene skill
            // keyed by skill ID, with its use count taken from SkillUseLimit.
            if (role.Data.Sid == "1000001")
            {
                for (int i = 4; i < roleData.Skills.Length; ++i)
                {
                    if (roleData.Skills[i] != null)
                    {
                        BattleBehavior behavior = roleData.Skills[i].CreateInstance(roleData.SkillLevels[i], 0,
                            roleData.ExtraEffectLevels[i]);
                        if (!(behavior is PassiveBehavior))
                        {
                            role.HulaoOffSceneSkill[roleData.Skills[i].ID] = new BattleRole.SceneSkillInfo((SkillConfigBehavior)behavior, roleData.SkillUseLimit[i]);
                        }
                    }
                }
            }
            else if (role.Data.Sid == "2000001")
            {
                // Sid "2000001" starts at index 3, so the skill in its SuperSkill slot is also
                // listed here, and each of these skills gets a use limit of 1.
                for (int i = 3; i < roleData.Skills.Length; ++i)
                {
                    if (roleData.Skills[i] != null)
                    {
                        BattleBehavior behavior = roleData.Skills[i].CreateInstance(roleData.SkillLevels[i], 0,
                            roleData.ExtraEffectLevels[i]);
                        if (!(behavior is PassiveBehavior))
                        {
                            role.DragonSceneSkill[roleData.Skills[i].ID] = new BattleRole.SceneSkillInfo((SkillConfigBehavior)behavior, 1);
                        }
                    }
                }
            }

            string buildingFirst;
            // BuildingFirst is enabled only by the exact value "1"; an absent key or any other
            // value leaves the default.
            if (roleData.DB.AIArgs.TryGetValue("BuildingFirst", out buildingFirst))
            {
                if (buildingFirst == "1")
                {
                    role.Aggro.BuildingFirst = true;
                }
            }
            // The role is listed in its faction before its AI is initialised.
            RolesDic[camp].Add(roleData.Uid, role);
            roleAI.Init(role);
            role.SetAI(roleAI);
            // The aggro weight is the role's Hate property.
            role.Aggro.AggroValue = roleData[eRoleProp.Hate];

            // Alert range by position mask: 1 gives 8, 2 gives 10 and anything else 12. The Gurad
            // and Dragon blocks below override it.
            double alertRange = role.Data.DB.PosTypeMask() == 1 ? 8 :
                                role.Data.DB.PosTypeMask() == 2 ? 10 : 12;
            role.AI.SetAlertRange(alertRange);
            role.Aggro.SetAlertRange(alertRange);
            

            ConfigurableBehavior attack = role.BattleBehaviors[BattleRole.eBehaviorType.Attack] as SkillConfigBehavior;
            ConfigurableBehavior skill = role.BattleBehaviors[BattleRole.eBehaviorType.Skill] as SkillConfigBehavior;
            ConfigurableBehavior superSkill = role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill] as SkillConfigBehavior;
            // Ranges are looked up at the skill's own level. The skill and super skill ranges are
            // only set when those slots hold a SkillConfigBehavior.
            role.AI.SetAttackRange(attack.Config.AIUseDistance.Get(attack.Level));
            if (skill != null)
            {
                role.AI.SetSkillRange(skill.Config.AIUseDistance.Get(skill.Level));
            }
            if (superSkill != null)
            {
                role.AI.SetSuperSkillRange(superSkill.Config.AIUseDistance.Get(superSkill.Level));
            }

            // Fixed overrides, applied after the config-based ranges so they win: Gurad gets alert
            // 10 and attack 7, and Dragon gets 20 for all three.
            if (role.Data.DB.RolePosType == BattleRoleDef.eRolePosType.Gurad)
            {
                role.AI.SetAlertRange(10);
                role.Aggro.SetAlertRange(10);
                role.AI.SetAttackRange(7);
            }

            if (role.Data.DB.RolePosType == BattleRoleDef.eRolePosType.Dragon)
            {
                role.AI.SetAlertRange(20);
                role.Aggro.SetAlertRange(20);
                role.AI.SetAttackRange(20);
            }

            // Hidden roles are still registered and subscribed, just inactive.
            if (HideRoleIds.Contains(role.Data.Sid))
            {
                role.Active = false;
            }

            role.SkillPosMask = role.GetScenePosMask();

            DispatchEvent(BattleDef.eEvent.RoleAdd, role);
            if (role.Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.BOSS)
            {
                DispatchEvent(BattleDef.eEvent.BOSSAdd, role);
            }

            // Scene handlers hang off the role's own events. Death, enable, disable and fascinate
            // all bump roleQueryHash, and XpChange feeds SuperSkillOrder.
            role.AddEvent(BattleDef.eEvent.RoleDeath, onRoleDeath);
            role.AddEvent(BattleDef.eBattleAvatarEvent.BehaviorStart, onRoleBehaviorStart);

            role.AddEvent(BattleDef.eEvent.RoleDeath, onRoleQueryFresh);
            role.AddEvent(BattleDef.eEvent.RoleEnable, onRoleQueryFresh);
            role.AddEvent(BattleDef.eEvent.RoleDisable, onRoleQueryFresh);
            role.AddEvent(BattleDef.eEvent.RoleFascinate, onRoleQueryFresh);
            role.AddEvent(BattleDef.eEvent.XpChange, OnRoleXpChange);
            // Fired once at entry so that listeners get an initial HP value.
            role.DispatchEvent(BattleDef.eEvent.HpChange, role);
            //Log
            if (BattleRecordEnable)
            {
                // Behavior logging is wired per role, so it depends on BattleRecordEnable at the
                // moment each role is added.
                role.AddEvent(BattleDef.eBattleAvatarEvent.BehaviorStart, recordBehavior);
            }
            // Records the addition in the change counter.
            roleQueryHash++;
            return role;
        }

        /// <summary>
        /// 添加召唤单位
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public BattleRole AddSummon(BattleSummonedUnit unit) 
        {
            
            if (unit == null)
            {
                DispatchEvent(BattleDef.eEvent.LogError, "BattleScene.AddRole LogicScript Error : [" + unit.Data.DB.LogicScript + "]" +
                                           "cannot find\n" + unit.Data.Sid);
            }
 
            // Registers an already constructed summoned unit. Position, faction and scene are not
            // assigned here, so they must already be set; RolesDic[unit.Faction] is read when the
            // deferred insert runs. The unit joins RolesDic one frame later through DelayFrameRun,
            // so Query, GetRoleByUid and Update do not see it until then.
            BattleAI roleAI = Runtime.Instance<BattleAI>(unit.Data.DB.AI);
            unit.Data.Role = unit;
            unit.Init(new IdleBehavior());
            unit.BattleBehaviors[BattleRole.eBehaviorType.Attack]
                = unit.Data.Skills[0].CreateInstance(unit.Data.SkillLevels[0], 0,
                                                    unit.Data.ExtraEffectLevels[0]);
            // Optional slots are built only when the skill array is long enough and the entry is
            // non-null; otherwise they stay null.
            unit.BattleBehaviors[BattleRole.eBehaviorType.AttackEx]
                = (unit.Data.Skills.Length > 2 && unit.Data.Skills[1] != null) ? unit.Data.Skills[1].CreateInstance(unit.Data.SkillLevels[1], 0,
                                                                                    unit.Data.ExtraEffectLevels[1],
                                                                                    null) : null;
            
            unit.BattleBehaviors[BattleRole.eBehaviorType.Skill]
                = (unit.Data.Skills.Length > 3 && unit.Data.Skills[2] != null) ? unit.Data.Skills[2].CreateInstance(unit.Data.SkillLevels[2],
                                                                                    0, unit.Data.ExtraEffectLevels[2],
                                                                                    null) : null;
            unit.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill]
                = (unit.Data.Skills.Length > 3 && unit.Data.Skills[3] != null) ? unit.Data.Skills[3].CreateInstance(unit.Data.SkillLevels[3],
                                                                                    0, unit.Data.ExtraEffectLevels[3],
                                                                                    null) : null;
            // Deferred by one frame. The hash bump runs together with the insert, so the counter
            // changes exactly when the unit becomes visible.
            this.DelayFrameRun.Add(1, () =>
            {
                roleQueryHash++;
                RolesDic[unit.Faction].Add(unit.Data.Uid, unit);
            });
            

            string buildingFirst;
            if (unit.Data.DB.AIArgs.TryGetValue("BuildingFirst", out buildingFirst))
            {
                if (buildingFirst == "1")
                {
                    unit.Aggro.BuildingFirst = true;
                }
            }
            roleAI.Init(unit);
            unit.SetAI(roleAI);
            unit.Aggro.AggroValue = unit.Data[eRoleProp.Hate];

            // Summons use a flat alert range of 30 instead of the pos-type table in AddRole; Gurad
            // and Dragon still override it.
            double alertRange = 30;
            unit.AI.SetAlertRange(alertRange);
            unit.Aggro.SetAlertRange(alertRange);
            ConfigurableBehavior attack = unit.BattleBehaviors[BattleRole.eBehaviorType.Attack] as SkillConfigBehavior;
            unit.AI.SetAttackRange(attack.Config.AIUseDistance.Get(attack.Level));
            
            if (unit.Data.DB.RolePosType == BattleRoleDef.eRolePosType.Gurad)
            {
                unit.AI.SetAlertRange(10);
                unit.Aggro.SetAlertRange(10);
                unit.AI.SetAttackRange(7);
            }

            if (unit.Data.DB.RolePosType == BattleRoleDef.eRolePosType.Dragon)
            {
                unit.AI.SetAlertRange(20);
                unit.Aggro.SetAlertRange(20);
                unit.AI.SetAttackRange(20);
            }

            if (HideRoleIds.Contains(unit.Data.Sid))
            {
                unit.Active = false;
            }

            unit.SkillPosMask = unit.GetScenePosMask();

            DispatchEvent(BattleDef.eEvent.RoleAdd, unit);
            if (unit.Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.BOSS)
            {
                DispatchEvent(BattleDef.eEvent.BOSSAdd, unit);
            }

            // Same handlers as AddRole, except that neither RoleFascinate nor XpChange is
            // subscribed here.
            unit.AddEvent(BattleDef.eEvent.RoleDeath, onRoleDeath);
            unit.AddEvent(BattleDef.eBattleAvatarEvent.BehaviorStart, onRoleBehaviorStart);

            unit.AddEvent(BattleDef.eEvent.RoleDeath, onRoleQueryFresh);
            unit.AddEvent(BattleDef.eEvent.RoleEnable, onRoleQueryFresh);
            unit.AddEvent(BattleDef.eEvent.RoleDisable, onRoleQueryFresh);

            //Log
            if (BattleRecordEnable)
            {
                unit.AddEvent(BattleDef.eBattleAvatarEvent.BehaviorStart, recordBehavior);
            }
            return unit;
        }

        /// <summary>
        /// Any availability change just bumps the counter; the event arguments are ignored.
        /// </summary>
        protected virtual void onRoleQueryFresh(object[] args)
        {
            roleQueryHash++;
        }

        /// <summary>
        /// Raises RoleSkillUse when the started behavior's ID matches the role's Skill or
        /// SuperSkill slot; attacks and other behaviors raise nothing.
        /// </summary>
        protected virtual void onRoleBehaviorStart(object[] args)
        {
            BattleRole role = args[0] as BattleRole;
            BattleBehavior behavior = args[1] as BattleBehavior;
            BattleBehavior skill = role.BattleBehaviors[BattleRole.eBehaviorType.Skill];
            BattleBehavior superSkill = role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill];
            if ((skill != null && behavior.ID == skill.ID) || (superSkill != null && behavior.ID == superSkill.ID))
            {
                DispatchEvent(BattleDef.eEvent.RoleSkillUse, role, behavior);
            }
        }

        /// <summary>
        /// A death with no recorded killer is credited to the role itself in RoleKillTarget.
        /// </summary>
        protected virtual void onRoleDeath(object[] args)
        {
            BattleRole role = args[0] as BattleRole;
            BattleRole killedBy = role.KilledBy == null ? role : (BattleRole)role.KilledBy;
            DispatchEvent(BattleDef.eEvent.RoleKillTarget, killedBy, role);
            if (role.Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.BOSS)
            {
                DispatchEvent(BattleDef.eEvent.BOSSDeath, role);
            }
        }

        /// <summary>
        /// 获取角色
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="camp">如果是-1则从0，1查询</param>
        /// <returns></returns>
        public BattleRole GetRoleByUid(string uid, int camp = -1)
        {
            // With camp -1, MY_FACTION is searched before ENEMY_FACTION and the first hit wins; a
            // Uid that is not found gives null.
            BattleRole role = null;
            if (camp == -1)
            {
                for (int c = 0; c < 2; ++c)
                    if (RolesDic[c].TryGetValue(uid, out role)) break;
            }
            else RolesDic[camp].TryGetValue(uid, out role);
            return role;
        }

        /// <summary>
        /// 根据Sid获取角色
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="camp">如果是-1则从所有阵营查询</param>
        public List<BattleRole> GetRoleBySid(string sid, int camp = -1)
        {
            // Collects every match, not just the first, across all factions when camp is -1.
            List<BattleRole> list = new List<BattleRole>();
            CallBack<Dictionary<string, BattleRole>> callback = dic =>
            {
                foreach (BattleRole role in dic.Values)
                {
                    if (role.Data.Sid == sid) list.Add(role);
                }
            };
            if (camp == -1)
            {
                for (int i = 0; i < RolesDic.Length; ++i)
                {
                    callback(RolesDic[i]);
                }
            }
            else
            {
                callback(RolesDic[camp]);
            }
            return list;
        }

        /// <summary>
        /// Removes the role from its faction's dictionary before the dispose events and Dispose, so
        /// handlers no longer find it there. An unknown Uid is ignored, and the change counter is
        /// not bumped here.
        /// </summary>
        public void RemoveRoleByUid(string uid)
        {
            BattleRole role = GetRoleByUid(uid);
            if (role == null) return;
            RolesDic[role.Faction].Remove(uid);
            DispatchEvent(BattleDef.eEvent.RoleDispose, role);
            if (role.Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.BOSS)
            {
                DispatchEvent(BattleDef.eEvent.BOSSDispose, role);
            }
            if (!role.IsDispose) role.Dispose();
        }

        /// <summary>
        /// Appends matches from both factions, MY_FACTION first, to the given buffer without
        /// clearing it, so a caller reusing a buffer must clear it first.
        /// </summary>
        public List<BattleAvatar> Query(List<BattleAvatar> buffer = null, QueryFilter filter = null)
        {
            buffer = buffer == null ? new List<BattleAvatar>() : buffer;
            Query(MY_FACTION, buffer, filter);
            Query(ENEMY_FACTION, buffer, filter);
            return buffer;
        }

        /// <summary>
        /// A null filter accepts every role of the faction.
        /// </summary>
        public List<BattleAvatar> Query(int faction, List<BattleAvatar> buffer = null, QueryFilter filter = null)
        {
            buffer = buffer == null ? new List<BattleAvatar>() : buffer;
            foreach (BattleRole role in RolesDic[faction].Values)
            {
                if (filter == null || filter(role))
                {
                    buffer.Add(role);
                }
            }
            return buffer;
        }

        /// <summary>
        /// Predicate that Query uses to pick roles.
        /// </summary>
        public delegate bool QueryFilter(BattleRole role);

        /// <summary>
        /// Makes a fresh scene from the same config, the same role array references and the
        /// original seed, with no preset commands and serverCheck on. It has not been initialised
        /// and carries none of this scene's frames, records or live roles.
        /// </summary>
        public BattleScene Clone()
        {
            BattleScene battleScene = new BattleScene(DB, MyRoles, MyBenchRoles, EnemyRoles, EnemyBenchRoles, Random.InitSeed, null, true);
            return battleScene;
        }

        /// <summary>
        /// Disposes every role in both factions, raising RoleDispose (and BOSSDispose for bosses)
        /// before each role's Dispose, then releases the event pool and the base event state.
        /// </summary>
        public override void Dispose()
        {
            for (int i = 0; i < RolesDic.Length; ++i)
            {
                BattleRole[] roles = new BattleRole[RolesDic[i].Values.Count];  // 暂时方案如果战斗角色的Dispose不会把自己从this.RolesDic[i]移除则会发生死循环
                // Iterating a snapshot instead of the live values lets a role's Dispose change the
                // dictionary without breaking this loop.
                RolesDic[i].Values.CopyTo(roles, 0);
                // Runs on each faction pass, so the bullets are cleared before any role is
                // disposed.
                BulletManager.Clear();
                for (int j = 0; j < roles.Length; ++j)
                {
                    DispatchEvent(BattleDef.eEvent.RoleDispose, roles[j]);
                    if (roles[j].Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.BOSS)
                    {
                        DispatchEvent(BattleDef.eEvent.BOSSDispose, roles[j]);
                    }
                    if (!roles[j].IsDispose)
                    {
                        roles[j].Dispose();
                    }
                }
            }
            EventPools.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Gives the WebScene result only when serverCheck is false; with server checking on it
        /// returns null.
        /// </summary>
        public string GetCheckServerCmd()
        {
            if (!serverCheck)
            {
                return this.WebScence.getResult();
            }
            return null;
        }

        /// <summary>
        /// Binary form of CmdRecordsList: a short count, then per record the frame, head and body
        /// as ints, followed by the role Uid and args strings.
        /// </summary>
        public ErlByteArray GetFormatExecuteCmd()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.writeShort((short)this.CmdRecordsList.Count);

            for (int i = 0; i < CmdRecordsList.Count; ++i)
            {
                buffer.writeInt(CmdRecordsList[i].ExecuteFrame);
                buffer.writeInt((int)CmdRecordsList[i].CmdData.CmdHead);
                buffer.writeInt((int)CmdRecordsList[i].CmdData.CmdBody);
                buffer.writeString(CmdRecordsList[i].CmdData.RoleUid);
                buffer.writeString(CmdRecordsList[i].CmdData.Args);
            }
            return new ErlByteArray(buffer);
        }

        /// <summary>
        /// Exceptions thrown by event handlers become a LogError event that carries only the
        /// message.
        /// </summary>
        protected override void EventHandlerError(Exception error)
        {
            DispatchEvent(BattleDef.eEvent.LogError, "BattleScene.EventHandlerError : [" + error.Message + "]");
        }

        #region 指令行为
        public void ExecuteCmd(string str)
        {
            ExecuteCmd(ParseStringToCmdData(str));
        }

        /// <summary>
        /// Parses one record of the form frame`head`body`uid`args. Field 0 is skipped, and head and
        /// body are converted through ClassStaticEx.ToInt. Input that ClassStaticEx.IsNullOrEmpty
        /// accepts yields a default BattleCmdData.
        /// </summary>
        public static BattleCmdData ParseStringToCmdData(string str)
        {
            if (ClassStaticEx.IsNullOrEmpty(str)) return new BattleCmdData();
            string[] record = str.Split(new char[] { '`' });
            return new BattleCmdData()
            {
                CmdHead = (BattleDef.eBattleCmdHead)ClassStaticEx.ToInt(record[1]),
                CmdBody = (BattleDef.eBattleCmdBody)ClassStaticEx.ToInt(record[2]),
                RoleUid = record[3],
                Args = record[4],
            };
        }

        /// <summary>
        /// Routes by CmdHead. Only a command whose handler returns true is recorded for replay;
        /// unknown heads and failures are logged and dropped.
        /// </summary>
        public void ExecuteCmd(BattleCmdData data)
        {
            bool executeRecord = false;
            switch (data.CmdHead)
            {
                case BattleDef.eBattleCmdHead.RoleSkill:
                    executeRecord = ExecuteCmdRoleSkillAction(ref data);
                    break;
                case BattleDef.eBattleCmdHead.Role:
                    executeRecord = ExecuteCmdAutoBattle(ref data);
                    break;
                case BattleDef.eBattleCmdHead.GM:
                    executeRecord = ExecuteCmdGm(ref data);
                    break;
            }
            if (executeRecord)
            {
                RecordCMD(ref data);
            }
            else
            {
                this.DispatchEvent(BattleDef.eEvent.Log, "ExecuteCmd failed!", data.Args, data.RoleUid);
            }
        }

        /// <summary>
        /// Args is "type,skillId". The type is parsed with Enum.Parse into an eBehaviorType, and
        /// skillId is only read for ExtendSkill. An unknown Uid or any unhandled type returns
        /// false, so the command is not recorded.
        /// </summary>
        private bool ExecuteCmdRoleSkillAction(ref BattleCmdData data)
        {
            string[] detail;
            BattleRole role = GetRoleByUid(data.RoleUid);
            if (role == null)
            {
                DispatchEvent(BattleDef.eEvent.LogError, "Role Data is null!", data.Args, data.RoleUid);
                return false;
            }
            if (data.CmdBody == BattleDef.eBattleCmdBody.RoleSkillUse)
            {
                detail = data.Args.Split(new char[] { ',' });
                BattleRole.eBehaviorType rtype = (BattleRole.eBehaviorType)Enum.Parse(typeof(BattleRole.eBehaviorType), detail[0]);
                BattleRole.SceneSkillInfo skillInfo;
                if (rtype == BattleRole.eBehaviorType.Skill || rtype == BattleRole.eBehaviorType.SuperSkill)
                {
                    // Skill and SuperSkill go straight to the role's slot, and the result of
                    // DoBehavior decides whether the command is recorded.
                    return role.DoBehavior(role.BattleBehaviors[rtype], true);
                }
                else if (rtype == BattleRole.eBehaviorType.ExtendSkill && role.Data.Sid == "1000001")
                {
                    var skillId = uint.Parse(detail[1]);
                    role.HulaoOffSceneSkill.TryGetValue(skillId, out skillInfo);
                    if (skillInfo != null)
                    {
                        // A UseLimit of 0 blocks the skill, a positive limit counts down, and a
                        // negative one settles at -1 because Max clamps it. Example: 2 becomes 1,
                        // then 0, and the third use is refused; -1 stays -1 and never runs out.
                        if (skillInfo.UseLimit != 0)
                        {
                            skillInfo.UseLimit = Math.Max(skillInfo.UseLimit - 1, -1);
                            return role.DoBehavior(skillInfo.Skill, true);
                        }
                    }
                }
                else if (rtype == BattleRole.eBehaviorType.ExtendSkill && role.Data.Sid == "2000001")
                {
                    var skillId = uint.Parse(detail[1]);
                    role.DragonSceneSkill.TryGetValue(skillId, out skillInfo);
                    if (skillInfo != null)
                    {
                        if (skillInfo.UseLimit != 0)
                        {
                            skillInfo.UseLimit = Math.Max(skillInfo.UseLimit - 1, -1);
                            return role.DoBehavior(skillInfo.Skill, true);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 敌方是否需要自动战斗
        /// </summary>
        public bool EnemyNeedAuto
        {
            // Only THREE_WORLD_FIGHT scenes report false.
            get
            {
                if (this.DB.type == eSceneType.THREE_WORLD_FIGHT)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Args is "camp,mode". Mode 0 turns auto battle and auto super skill off, 1 turns on auto
        /// battle only, 2 turns both on, and any other mode keeps the previous flags. The command
        /// is rejected while AutoFight is set, and a missing mode field throws inside the try,
        /// which returns false.
        /// </summary>
        private bool ExecuteCmdAutoBattle(ref BattleCmdData data)
        {
            if (AutoFight) return false;
            
            {
                string[] detail;
                try
                {
                    detail = data.Args.Split(new char[] { ',' });
                    switch (detail[1])
                    {
                        case "0":
                            this.isEnableAutoSuperSkill = this.isEnableAutoBattle = false;
                            break;
                        case "1":
                            this.isEnableAutoBattle = true;
                            this.isEnableAutoSuperSkill = false;
                            break;
                        case "2":
                            this.isEnableAutoSuperSkill = this.isEnableAutoBattle = true;
                            break;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                // The flags are applied to each role of the given camp except Sids in HideAutoIds,
                // and they are also kept for bench roles that enter later.
                int camp = int.Parse(detail[0]);
                foreach (BattleRole role in this.RolesDic[camp].Values)
                {
                    BattleAI ai = role.AI;
                    if (!HideAutoIds.Contains(role.Data.Sid))
                    {
                        ai.AutoBattle = this.isEnableAutoBattle;
                        ai.AutoSuperSkill = this.isEnableAutoSuperSkill;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// GM commands always report success, so each one is recorded, including bodies that none
        /// of the cases handle.
        /// </summary>
        private bool ExecuteCmdGm(ref BattleCmdData data)
        {
            switch (data.CmdBody)
            {
                // Leaves each enemy on 1 HP out of 1 instead of killing it.
                case BattleDef.eBattleCmdBody.KillEmemy:
                    foreach (BattleRole role in this.RolesDic[ENEMY_FACTION].Values)
                    {
                        role.Data.Set(eRoleProp.Hp, 1);
                        role.Data.Set(eRoleProp.MaxHp, 1);
                    }
                    break;
                case BattleDef.eBattleCmdBody.Hp99999999:
                    for (int i = 0; i < this.RolesDic.Length; ++i)
                    {
                        foreach (BattleRole role in this.RolesDic[i].Values)
                        {
                            role.Data.Set(eRoleProp.Hp, 99999999);
                            role.Data.Set(eRoleProp.MaxHp, 99999999);
                        }
                    }
                    break;
                // Subtracts 100000000 from each enemy's HP with the same true flag the time-out
                // uses, and adds that amount to receiveHarm. Example: an enemy at 5000 HP is
                // passed 5000 - 100000000 = -99995000.
                case BattleDef.eBattleCmdBody.damage1E:
                    foreach (BattleRole role in this.RolesDic[ENEMY_FACTION].Values)
                    {
                        int damagevalue = 100000000;
                        long harm = role.Data[eRoleProp.Hp] - damagevalue;
                        role.Data.Set(eRoleProp.Hp, harm, true);
                        role.Data.receiveHarm += damagevalue;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Setting true makes later Role commands fail and go unrecorded.
        /// </summary>
        public void SetAutoBattle(bool v)
        {
            this.AutoFight = v;
        }

        /// <summary>
        /// Pausing disables every role's AI and forces its Idle behavior. Resuming only re-enables
        /// the AI, leaving the next behavior to it. While paused, Update still runs frames but
        /// keeps Frame fixed.
        /// </summary>
        public void GamePause(bool pause)
        {
            if (pause)
            {
                Pause = true;
                for (int i = 0; i < this.RolesDic.Length; ++i)
                {
                    foreach (BattleRole role in this.RolesDic[i].Values)
                    {
                        role.SetAIEnable(false);
                        role.DoBehavior(role.BattleBehaviors[BattleRole.eBehaviorType.Idle], true);
                    }
                }
            }
            else
            {
                Pause = false;
                for (int i = 0; i < this.RolesDic.Length; ++i)
                {
                    foreach (BattleRole role in this.RolesDic[i].Values)
                    {
                        role.SetAIEnable(true);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Keeps SuperSkillOrder in the order roles reached full Xp: a role is added when Xp equals
        /// MaxXp exactly, removed when Xp falls below it, and ignored when MaxXp is 0. The Contains
        /// checks keep each role in the list at most once.
        /// </summary>
        public virtual void OnRoleXpChange(object[] args)
        {
            BattleRole role = args[0] as BattleRole;
            if (role.Data[eRoleProp.MaxXp] == 0) return;
            if (!SuperSkillOrder.Contains(role) && role.Data[eRoleProp.Xp] == role.Data[eRoleProp.MaxXp])
            {
                this.SuperSkillOrder.Add(role);
            }
            if (SuperSkillOrder.Contains(role) && role.Data[eRoleProp.Xp] < role.Data[eRoleProp.MaxXp])
            {
                this.SuperSkillOrder.Remove(role);
            }
        }

        /// <summary>
        /// Returns the earliest-filled role that is not fascinated, interrupted, frozen, disabled
        /// or barred from super skills. Blocked roles are skipped but keep their place. Returns
        /// null while SuperSkillActive is set or when no role qualifies.
        /// </summary>
        public BattleRole GetOrderFirst()
        {
            if (SuperSkillActive) return null;

            for (int i = 0; i < this.SuperSkillOrder.Count; ++i)
            {
                if (this.SuperSkillOrder[i].StatusCheck((uint)BattleRoleDef.eRoleStatus.FASCINATE) ||
                   this.SuperSkillOrder[i].StatusCheck((uint)BattleRoleDef.eRoleStatus.INTERRUPT) ||
                   this.SuperSkillOrder[i].StatusCheck((uint)BattleRoleDef.eRoleStatus.FREEZE) ||
                   this.SuperSkillOrder[i].StatusCheck((uint)BattleRoleDef.eRoleStatus.DISABLE) ||
                    this.SuperSkillOrder[i].StatusCheck((uint)BattleRoleDef.eRoleStatus.CANT_SUPERSKILL)) continue;

                return this.SuperSkillOrder[i];
            }
            return null;
        }

        /// <summary>
        /// Drains the whole queue, so every queued bench role enters in the current frame through
        /// AddRole. Its death callback is then linked, BenchRoleAdd fires with
        /// benchRole.deathRoleId, and the scene script sets the role's passive skills.
        /// </summary>
        private void AddBenchRoleCheck()
        {
            while (this.BenchRoleQueue.Count > 0)
            {
                BenchRole benchRole = this.BenchRoleQueue.Dequeue();
                BattleRole role = this.AddRole(benchRole.data, benchRole.faction, benchRole.pos);
                // The lambda forwards the new role's death to the queue entry's own callback.
                role.AddEvent(BattleDef.eEvent.RoleDeath, args => benchRole.deathCallback(args));
                this.DispatchEvent(BattleDef.eEvent.BenchRoleAdd, role, benchRole.deathRoleId);

                this.SceneScript.SetPassiveSkill(role);

                //修正身为"玩家准备替上的角色"，但是在batch过程中已经行动的角色。
                if (role.Faction == MY_FACTION)
                {
                    // Only MY_FACTION newcomers get the stored auto-battle flags; enemy bench
                    // roles keep whatever their AI was given.
                    BattleAI ai = role.AI;
                    ai.AutoBattle = this.isEnableAutoBattle;
                    ai.AutoSuperSkill = this.isEnableAutoSuperSkill;
                }
            }
        }
    }
}
