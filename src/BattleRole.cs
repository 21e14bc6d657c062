/*
 * A battle unit with property data, an aggro selector, an optional AI and a table of behaviors
 * keyed by type, one of which is current. Init must supply the idle behavior before Update or
 * DoBehavior runs, since both look up the Idle entry. Each Update first drops expired status
 * effects, then lets the AI choose and advances the current behavior while the role is alive and
 * active. It returns to idle when the behavior ends or the role stops living. Status effects are
 * stored as status bits with an end frame and are tested by bit mask.
 */
using System.Collections.Generic;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;
using eRoleStatus = BattleSystem.BattleRoleDef.eRoleStatus;

namespace BattleSystem
{
    /// <summary>
    /// 战斗角色
    /// </summary>
    public class BattleRole : BattleAvatar
    {
        public enum eBehaviorType
        {
            Idle,
            Attack,
            AttackEx,
            Skill,
            SuperSkill,
            ExtendSkill,
        }

        /// <summary>
        /// 场景技能及剩余使用次数
        /// </summary>
        public class SceneSkillInfo
        {
            public SkillConfigBehavior Skill;
            public int UseLimit;

            public SceneSkillInfo(SkillConfigBehavior skill, int useLimit)
            {
                this.Skill = skill;
                this.UseLimit = useLimit;
            }
        }

        public BattleRoleData Data;
        public BattleAvatar KilledBy;
        public bool IsDispose;
        public BattleAI AI;
        public BattleAggro Aggro;
        public int SkillPosMask;
        public Dictionary<eBehaviorType, BattleBehavior> BattleBehaviors = new Dictionary<eBehaviorType, BattleBehavior>();
        public Dictionary<uint, SceneSkillInfo> HulaoOffSceneSkill = new Dictionary<uint, SceneSkillInfo>();
        public Dictionary<uint, SceneSkillInfo> DragonSceneSkill = new Dictionary<uint, SceneSkillInfo>();
        /// <summary>
        /// 当前行为
        /// </summary>
        public BattleBehavior CurrentBehavior;

        private bool aiEnable = true;
        /// <summary>
        /// 效果：状态 -> 结束帧
        /// </summary>
        private List<KeyValuePair<uint, int>> effects = new List<KeyValuePair<uint, int>>();

        public BattleRole()
        {
            this.Aggro = new BattleAggro(this);
        }

        public void Init(BattleBehavior idle)
        {
            BattleBehaviors[eBehaviorType.Idle] = idle;
            CurrentBehavior = idle;
        }

        public void Update()
        {
            // Expired effects are removed first, so a status that ended does not block the AI this
            // frame.
            ClearEffects(false);
            bool living = Data[eRoleProp.Hp] > 0 && Active;
            if (living)
            {
                if (aiEnable && Scene.GameOverDefeatCamp == -1)
                {
                    AI.Update();
                }
                CurrentBehavior.Update();
            }
            // A role that died or was deactivated, even in the middle of a behavior, has End
            // called and goes back to idle.
            if (!living || CurrentBehavior.IsEnd)
            {
                CurrentBehavior.End();
                CurrentBehavior = BattleBehaviors[eBehaviorType.Idle];
            }
        }

        /// <summary>
        /// 空、死亡、未激活或冷却中失败；非强制时忙碌中也失败
        /// </summary>
        public bool DoBehavior(BattleBehavior behavior, bool force)
        {
            if (behavior == null || Data[eRoleProp.Hp] <= 0 || !Active || behavior.InCD) return false;
            // A forced call replaces whatever is running.
            if (!force && CurrentBehavior != BattleBehaviors[eBehaviorType.Idle]) return false;
            // The outgoing behavior, idle included, is ended before the new one starts.
            CurrentBehavior.End();
            CurrentBehavior = behavior;
            behavior.Start(this);
            DispatchEvent(BattleDef.eBattleAvatarEvent.BehaviorStart, this, behavior);
            return true;
        }

        public void SetAI(BattleAI ai)
        {
            this.AI = ai;
        }

        public void SetAIEnable(bool enable)
        {
            this.aiEnable = enable;
        }

        public int GetScenePosMask()
        {
            // Returns the config's position mask: 1 for near, 2 for middle, 4 for far and 0
            // otherwise.
            return Data.DB.PosTypeMask();
        }

        /// <summary>
        /// 添加带状态的效果，持续 frames 帧
        /// </summary>
        public void AddEffect(uint status, int frames)
        {
            // An effect lasts while its end frame is at least Scene.Frame. AddEffect(s, 30) at
            // frame 100 lasts through frame 130 and is removed by the first ClearEffects at frame
            // 131.
            effects.Add(new KeyValuePair<uint, int>(status, Scene.Frame + frames));
            // A status may carry several bits, and each matching event is raised.
            if ((status & (uint)eRoleStatus.FASCINATE) != 0)
            {
                DispatchEvent(BattleDef.eEvent.RoleFascinate, this);
            }
            if ((status & (uint)eRoleStatus.DISABLE) != 0)
            {
                DispatchEvent(BattleDef.eEvent.RoleDisable, this);
            }
        }

        public bool StatusCheck(uint status)
        {
            // True if any stored effect shares a bit with the mask. Expiry is only applied when
            // ClearEffects runs.
            return effects.Exists(effect => (effect.Key & status) != 0);
        }

        /// <summary>
        /// all 时清除全部效果，否则清除已结束的
        /// </summary>
        public void ClearEffects(bool all)
        {
            // The list is walked backward so RemoveAt does not skip the next entry.
            for (int i = effects.Count - 1; i >= 0; --i)
            {
                if (!all && effects[i].Value >= Scene.Frame) continue;
                uint status = effects[i].Key;
                effects.RemoveAt(i);
                if ((status & (uint)eRoleStatus.DISABLE) != 0)
                {
                    DispatchEvent(BattleDef.eEvent.RoleEnable, this);
                }
            }
        }

        public override void Dispose()
        {
            IsDispose = true;
            // Effects are cleared before base.Dispose removes the handlers, so RoleEnable for
            // DISABLE effects still reaches its listeners.
            ClearEffects(true);
            base.Dispose();
        }
    }
}
