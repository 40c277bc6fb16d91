// Stands in for Steamworks.NET's SteamManager helper component: the game was not started by Steam, so Steam is neither used nor initialised.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	// Steam starts the game with its own launch argument; the Steam client is not running here.
	public static bool HasSteamCommandLineArg() { return false; }
	public static bool AppUsesSteam { get { return HasSteamCommandLineArg(); } }
	public static bool Initialized { get { return false; } }

	public static CSteamID GetSteamID() { return default(CSteamID); }

	// Without the Steam overlay a page opens as any link does.
	public static void OpenWebUrl(string url) { Application.OpenURL(url); }
}
