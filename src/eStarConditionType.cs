/*
 * Star condition kinds, numbered consecutively from SurviveRole = 1 to DeadNumber = 10.
 */
namespace BattleSystem
{
    public enum eStarConditionType
    {
        SurviveRole = 1,
        RoleHpRate,
        HaveRole,
        RoleCount,
        BatterCount,
        PassTime,
        NotUsedKillSkill,
        NotUsedSuperSkill,
        RoleNotDeath,
        DeadNumber,
    }
}
