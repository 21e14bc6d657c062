/*
 * Base for role behaviors driven by BattleRole. DoBehavior calls Start, and BattleRole.Update
 * calls Update each frame while the behavior is current. End is called when IsEnd turns true, when
 * the role stops living or when another behavior replaces it.
 */
namespace BattleSystem
{
    /// <summary>
    /// 角色行为：在角色上开始，作为当前行为时每帧更新，自行结束
    /// </summary>
    public abstract class BattleBehavior
    {
        public uint ID;
        public BattleRole Role;

        /// <summary>
        /// 已结束（角色回到待机）
        /// </summary>
        public abstract bool IsEnd { get; }

        /// <summary>
        /// 冷却中
        /// </summary>
        public virtual bool InCD
        {
            get { return false; }
        }

        /// <summary>
        /// Overrides must call the base method so Role gets set; ConfigurableBehavior.InCD reads
        /// Role.
        /// </summary>
        public virtual void Start(BattleRole role)
        {
            this.Role = role;
        }

        public abstract void Update();

        /// <summary>
        /// 结束或被替换时调用
        /// </summary>
        public virtual void End()
        {
        }
    }
}
