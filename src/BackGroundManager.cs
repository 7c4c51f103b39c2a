/// <summary>
/// Whether the dark backdrop shows behind the popup opened last (PopupController copies each popup's
/// black flag here).
/// </summary>
public static class BackGroundManager {

	public static bool black;
}
