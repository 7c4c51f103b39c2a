/*
 * Identifies which dialogue set to play at points of a stage or raid.
 */
using UnityEngine;

public class GameEnum : MonoBehaviour {

	public enum Talk
	{
		Start = 0,
		End = 1,
        Boss = 2,
        JinBossNotFight = 3,
        JinBossFight = 4,
        Ending = 5,
		RaidStart = 6,
		RaidEnd = 7
	}
}
