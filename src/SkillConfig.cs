using System.Collections.Generic;

using eRoleProp = BattleSystem.BattleRoleDef.eRoleProp;

namespace BattleSystem
{
    /// <summary>
    /// 技能配置
    /// </summary>
    public class SkillConfig
    {
        public uint ID;
        /// <summary>
        /// 被动技能
        /// </summary>
        public bool Passive;
        /// <summary>
        /// AI使用距离
        /// </summary>
        public LevelValue AIUseDistance;
        /// <summary>
        /// 每次命中的伤害
        /// </summary>
        public LevelValue Damage;
        /// <summary>
        /// 持续帧数
        /// </summary>
        public int Time;
        /// <summary>
        /// 两次开始之间的帧数
        /// </summary>
        public int CD;
        /// <summary>
        /// 每次命中施放者获得的Xp
        /// </summary>
        public long Xp;
        public BattleRoleDef.eRoleStatus Status;
        public int StatusTime;
        /// <summary>
        /// 子弹速度（每帧），0为立即命中
        /// </summary>
        public float BulletSpeed;
        /// <summary>
        /// 被动技能加到角色的属性
        /// </summary>
        public Dictionary<eRoleProp, long> Props;

        public ConfigurableBehavior CreateInstance(int level, int index, int extraEffectLevel, ConfigurableBehavior parent = null)
        {
            if (Passive)
            {
                return new PassiveBehavior(ID, level, index, extraEffectLevel, this);
            }
            return new SkillConfigBehavior(ID, level, index, extraEffectLevel, this);
        }
    }
}
