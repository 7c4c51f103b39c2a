/// <summary>
/// Bonuses of the five artifacts, won one by one from the chapter 10 boss after the first defeat by
/// the Jin boss. Each bonus holds from its artifact on (UserData.ArtifactCount counts them):
/// 1 doubles dropped gold, 2 gives +5 critical, 3 gives +1000 hp, 4 gives +100 attack, and 5 lets
/// the hero survive one lethal hit a game. All five open the Jin boss fight. UserData.GetCri and
/// GetHp add the second and third bonus themselves; Cri() and Hp() give them for the green "(+n)".
/// </summary>
public static class Artifact {

	private const int Count = 5;

	// Gold multiplier, at least 1.
	public static int Gold() {
		return UserData.ArtifactCount > 0 ? 2 : 1;
	}

	public static int Cri() {
		return UserData.ArtifactCount > 1 ? 5 : 0;
	}

	public static int Hp() {
		return UserData.ArtifactCount > 2 ? 1000 : 0;
	}

	public static int Atk() {
		return UserData.ArtifactCount > 3 ? 100 : 0;
	}

	public static bool Immortal() {
		return UserData.ArtifactCount > 4;
	}

	// No artifact raises critical power or evasion.
	public static int Cp() {
		return 0;
	}

	public static int Evs() {
		return 0;
	}

	// The Jin boss can be fought once all five are found.
	public static bool JinBoos() {
		return UserData.ArtifactCount >= Count;
	}
}
