/*
 * A behavior timed by a SkillConfig. It ends after Config.Time Update calls and stays in cooldown
 * until Config.CD frames have passed since its last Start.
 */
namespace BattleSystem
{
    /// <summary>
    /// 按技能配置的行为：持续 Config.Time 帧，开始后 Config.CD 帧才能再开始
    /// </summary>
    public class ConfigurableBehavior : BattleBehavior
    {
        public SkillConfig Config;
        public int Level;

        private int frames;
        private int startFrame;

        public ConfigurableBehavior(uint id, int level, int index, int extraEffectLevel, SkillConfig config)
        {
            this.ID = id;
            this.Level = level;
            this.Config = config;
        }

        public override bool IsEnd
        {
            // With Time 10, IsEnd turns true after the tenth Update, and BattleRole then returns
            // the role to idle.
            get { return frames >= Config.Time; }
        }

        public override bool InCD
        {
            // Before any Start, Role is null and the behavior is never in cooldown. Started at
            // frame 100 with CD 20, it can start again from frame 120.
            get { return Role != null && Role.Scene.Frame - startFrame < Config.CD; }
        }

        public override void Start(BattleRole role)
        {
            base.Start(role);
            this.frames = 0;
            this.startFrame = role.Scene.Frame;
        }

        public override void Update()
        {
            this.frames++;
        }
    }
}
