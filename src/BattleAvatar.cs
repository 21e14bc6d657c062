/*
 * Holds the state shared by anything on the battlefield: position, facing, faction, owning scene
 * and an active flag, plus event dispatch from GameEvent.
 */
namespace BattleSystem
{
    /// <summary>
    /// 场上的战斗单位
    /// </summary>
    public class BattleAvatar : GameEvent
    {
        public Vector2f Pos;
        public Vector2f Dir;
        public int Faction;
        public BattleScene Scene;
        public bool Active = true;
    }
}
