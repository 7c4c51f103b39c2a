/// <summary>
/// The game's Google Play ids.
/// </summary>
public class AndroidGooglePlayManager {

	// Leaderboard of the best stage reached.
	public const string LEADERBOARD_ID = "YOUR_GOOGLE_PLAY_LEADERBOARD_ID";
}
