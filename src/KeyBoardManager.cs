/*
 * Holds static state shared by every KeyBoardControl: the list of live pieces, one counter per
 * piece type, the two ends of the track and a global stop flag. KeyBoardControl reads the track
 * ends to place and remove pieces, and it decrements these counters in Despawned. Init resets the
 * list and the counters it names. NagativeInit does the same but leaves totalPositiveCount as it
 * is.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class KeyBoardManager : MonoBehaviour
{
    public enum AttackType
    {
        Normal,
        Critical,
        Skill
    }

    /// <summary>
    /// Order matters, because KeyBoardControl sets sorting order to the enum value plus 1. Name
    /// parts matter too: names with "Nagative" make sliding pieces, and names with "Boss" get the
    /// large hp.
    /// </summary>
    public enum Type
    {
        Normal,
        Good,

        FireBreathX,
        FireBreath,

        NagativeBad,
        NagativeFast,
        NagativeScrap,
        NagativeHole,
        NagativeShield,
        NagativeFastShield,
		NagativeFire,
		NagativeBoom,

        NagativeBossHardShield,
        NagativeBossVeryHardShield,
        NagativeBossBarTeleport,
        NagativeBossTwoFace,
        NagativeBossArrange,
		NagativeBossSilent,
		NagativeBossVeryBoom,
		NagativeBossSlow,
    }

    /// <summary>
    /// Pieces are removed from this list when they pass the right edge and when they despawn.
    /// </summary>
    public static List<GameObject> keyBoards = new List<GameObject>();

    public static int totalPositiveCount = 0;

    public static int totalBadCount = 0;
    public static int totalFastCount = 0;
    public static int totalBoomCount = 0;
    public static int totalShieldCount = 0;
    public static int totalScrapCount = 0;
    public static int totalHoleCount = 0;
    public static int totalFastShieldCount = 0;

    public static int totalHardShieldCount = 0;
    public static int totalVeryHardShieldCount = 0;
    public static int totalBarTeleportCount = 0;
    public static int totalTwoFaceCount = 0;
    public static int totalArrangeCount = 0;
    public static int totalSilentCount = 0;
	public static int totalVeryBoomCount = 0;
	public static int totalSlowCount = 0;

	public static int totalFireBreathCount = 0;
	public static int totalFireBreathXCount = 0;

    public static int totalFireCount = 0;
	public static int totalFire1Count = 0;
	public static int totalFire2Count = 0;

    /// <summary>
    /// Sliding pieces start at rightPos and trigger GameManager.Action when they pass leftPos.x.
    /// Standing pieces use leftPos.y.
    /// </summary>
    public static Vector3 rightPos = new Vector3(0.48f, -0.25f, 0f);
    public static Vector3 leftPos = new Vector3(-0.48f, -0.25f, 0f);

    /// <summary>
    /// When true, Update stops sliding every piece, but tweens still run.
    /// </summary>
    public static bool stop = false;

    public static void Init()
    {
        NagativeInit();

        totalPositiveCount = 0;
	}

    public static void NagativeInit()
    {
        keyBoards.Clear();

        totalBadCount = 0;
        totalFastCount = 0;
        totalBoomCount = 0;
        totalShieldCount = 0;
        totalFastShieldCount = 0;
        totalScrapCount = 0;
        totalHoleCount = 0;

        totalHardShieldCount = 0;
        totalVeryHardShieldCount = 0;
        totalTwoFaceCount = 0;
        totalBarTeleportCount = 0;
        totalArrangeCount = 0;
        totalSilentCount = 0;
        totalVeryBoomCount = 0;
        totalSlowCount = 0;

        totalFireBreathCount = 0;
		totalFireCount = 0;
		totalFire1Count = 0;
		totalFire2Count = 0;
    }
}
