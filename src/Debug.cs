namespace UtilityCs {

	/// <summary>
	/// Logging wrapper that files alias over UnityEngine.Debug (using Debug = UtilityCs.Debug;); it
	/// hands every line on to the engine log.
	/// </summary>
	public static class Debug {

		public static void Log(object message) {
			UnityEngine.Debug.Log(message);
		}

		public static void LogWarning(object message) {
			UnityEngine.Debug.LogWarning(message);
		}

		public static void LogError(object message) {
			UnityEngine.Debug.LogError(message);
		}
	}
}
