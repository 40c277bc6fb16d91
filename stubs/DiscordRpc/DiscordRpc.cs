// Stands in for the Discord rich-presence wrapper (DiscordRpc): no Discord client is running, so presence goes nowhere and no event arrives.
public static class DiscordRpc
{
	public struct EventHandlers { }

	public struct RichPresence
	{
		public string state;
		public string details;
		public string largeImageKey;
		public string largeImageText;
		public string smallImageKey;
		public string smallImageText;
	}

	public static void Initialize(string applicationId, ref EventHandlers handlers, bool autoRegister, string optionalSteamId) { }
	public static void UpdatePresence(ref RichPresence presence) { }
	public static void ClearPresence() { }
	public static void RunCallbacks() { }
	public static void Shutdown() { }
}
