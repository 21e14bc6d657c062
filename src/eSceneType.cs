/*
 * Numeric codes for battle scene kinds. They start at 1 and skip 2, 12, 16 and 27, so those
 * integers and zero match no member.
 */
using LorbebexDataPack;

namespace BattleSystem
{
	public enum eSceneType
	{
		PVE = 1,
		GuardAthena = 3,
		PVP = 4,
		Stroy = 5,
		SHARASOJYU = 6,
		BOSSFIGHT = 7,
		JIBAN = 8,
		CLOTHTRIAL = 9,
		GUIDE = 10,
		CLOTHFIGHT = 11,
		MAZE = 13,
		MultiArena = 14,
		ARMY_BOSS = 15,
		GALAXY_FIGHT = 17,
		ARTIFACT_FIGHT = 18,
		ACTIVITY_BATTLE = 19,
		ARMY_FIGHT = 20,
		HONOURWAR_FIGHT = 21,
		HONOURWAR_FIGHT_FINAL = 22,
		GodTrial = 23,
		THREE_WORLD_FIGHT = 24,
		GUILDDEFINITELY = 25,
		FighterEx = 26,
		HadesInvasion = 28,
		ServerWar = 29,
		SLG = 30
	}
}
