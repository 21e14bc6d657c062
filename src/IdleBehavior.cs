/*
 * The resting behavior. It never ends, so a role stays idle until DoBehavior replaces it.
 */
namespace BattleSystem
{
    /// <summary>
    /// 待机：什么也不做，不会结束
    /// </summary>
    public class IdleBehavior : BattleBehavior
    {
        public override bool IsEnd
        {
            get { return false; }
        }

        public override void Update()
        {
        }
    }
}
