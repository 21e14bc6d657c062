/*
 * Skill-use condition kinds. The only member is eEnemyPerHp = 1, so the default zero matches none.
 */
namespace BattleSystem
{
    public enum eUseSkillCondtionType
    {
        eEnemyPerHp = 1,
    }
}
