// Stands in for the Wwise sound engine (AkSoundEngine and its enums): a silent engine that accepts every call and reports success.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT { AK_Success = 1, AK_Fail = 2 }

[Flags]
public enum AkCallbackType
{
	AK_EndOfEvent = 0x1, AK_Duration = 0x8,
	AK_MusicSyncBeat = 0x100, AK_MusicSyncBar = 0x200, AK_MusicSyncGrid = 0x1000, AK_MusicSyncUserCue = 0x2000,
}

public enum AkActionOnEventType { AkActionOnEventType_Stop = 0 }
public enum AkCurveInterpolation { AkCurveInterpolation_Linear = 4 }
public enum AkQueryRTPCValue { RTPCValue_Global = 1, RTPCValue_GameObject = 2 }

public class AkExternalSourceInfo
{
	public uint iExternalSrcCookie;
	public string szFile;
	public uint idCodec;
}

public class AkGameObjPositionData
{
	public Vector3 position;
	public Vector3 forward;
	public Vector3 up;
}

public static class AkSoundEngine
{
	static uint s_nextPlayingId;
	// RTPC values are kept as set (per object, or global under a null object) and read back.
	static readonly Dictionary<(string, GameObject), float> s_rtpc = new Dictionary<(string, GameObject), float>();

	public static bool IsInitialized() { return true; }

	public static AKRESULT RegisterGameObj(GameObject gameObject, string name, uint listenerMask) { return AKRESULT.AK_Success; }
	public static AKRESULT UnregisterGameObj(GameObject gameObject) { return AKRESULT.AK_Success; }
	public static AKRESULT SetObjectPosition(GameObject gameObject, float posX, float posY, float posZ, float frontX, float frontY, float frontZ, float topX, float topY, float topZ) { return AKRESULT.AK_Success; }
	public static AKRESULT SetObjectObstructionAndOcclusion(GameObject gameObject, uint listener, float obstruction, float occlusion) { return AKRESULT.AK_Success; }
	public static AKRESULT SetListenerPosition(float frontX, float frontY, float frontZ, float topX, float topY, float topZ, float posX, float posY, float posZ, uint listener) { return AKRESULT.AK_Success; }

	public static uint PostEvent(string eventName, GameObject gameObject) { return PostEvent(eventName, gameObject, 0, null, null); }

	/// <summary>
	/// Music-sync flags are accepted, but no such callback is ever queued here, whereas the sound
	/// engine delivers beat, bar, grid and cue callbacks while music plays.
	/// </summary>
	public static uint PostEvent(string eventName, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie, uint numExternalSources = 0, AkExternalSourceInfo externalSource = null)
	{
		// Nothing sounds, so every event is over as soon as it starts: the callbacks asked for are
		// delivered on the next callback pass with a zero duration.
		uint id = ++s_nextPlayingId;
		if (callback != null)
		{
			if ((flags & (uint)AkCallbackType.AK_Duration) != 0)
				AkCallbackManager.Enqueue(callback, cookie, AkCallbackType.AK_Duration, new AkCallbackManager.AkDurationCallbackInfo());
			if ((flags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
				AkCallbackManager.Enqueue(callback, cookie, AkCallbackType.AK_EndOfEvent, null);
		}
		return id;
	}

	public static AKRESULT ExecuteActionOnEvent(string eventName, AkActionOnEventType actionType, GameObject gameObject, int transitionDuration = 0) { return AKRESULT.AK_Success; }
	public static void StopAll(GameObject gameObject) { }

	public static AKRESULT SetRTPCValue(string name, float value, GameObject gameObject = null, int valueChangeDuration = 0, AkCurveInterpolation fadeCurve = AkCurveInterpolation.AkCurveInterpolation_Linear, bool bypassInternalValueInterpolation = false)
	{
		s_rtpc[(name, gameObject)] = value;
		return AKRESULT.AK_Success;
	}

	/// <summary>
	/// valueType is never written back here, though the sound engine sets it on return to the kind
	/// of value it found.
	/// </summary>
	public static AKRESULT GetRTPCValue(string name, GameObject gameObject, uint playingId, out float value, ref int valueType)
	{
		if ((valueType == (int)AkQueryRTPCValue.RTPCValue_GameObject && gameObject != null && s_rtpc.TryGetValue((name, gameObject), out value))
			|| s_rtpc.TryGetValue((name, null), out value))
			return AKRESULT.AK_Success;
		value = 0f;
		return AKRESULT.AK_Fail;
	}

	public static AKRESULT SetState(string stateGroup, string state) { return AKRESULT.AK_Success; }

	// IDs are the 32-bit FNV-1 hash of the lower-cased name, as the sound engine computes them.
	public static uint GetIDFromString(string name)
	{
		uint hash = 2166136261;
		foreach (char c in name.ToLowerInvariant())
			hash = (hash * 16777619) ^ (byte)c;
		return hash;
	}

	public static AKRESULT Suspend(bool renderAnyway) { return AKRESULT.AK_Success; }
	public static AKRESULT WakeupFromSuspend() { return AKRESULT.AK_Success; }
	public static AKRESULT RenderAudio() { AkCallbackManager.PostCallbacks(); return AKRESULT.AK_Success; }
}

public static class AkCallbackManager
{
	public delegate void EventCallback(object cookie, AkCallbackType type, object info);
	public delegate void BankCallback(uint bankId, AKRESULT result, object cookie);

	public class AkDurationCallbackInfo { public float fDuration; }
	public class AkMusicSyncCallbackInfo { public string pszUserCueName; }

	static readonly Queue<Action> s_pending = new Queue<Action>();

	internal static void Enqueue(EventCallback callback, object cookie, AkCallbackType type, object info)
	{
		s_pending.Enqueue(() => callback(cookie, type, info));
		AkInitializer.Ensure();
	}

	// Delivers the callbacks queued since the last pass, once a frame from AkInitializer.
	public static void PostCallbacks()
	{
		for (int n = s_pending.Count; n > 0; n--)
			s_pending.Dequeue()();
	}
}

public static class AkBankManager
{
	public static void LoadBank(string name, bool decodeBank, bool saveDecodedBank) { }
	/// <summary>
	/// The callback is never called here; the integration calls it once the bank has loaded.
	/// </summary>
	public static void LoadBankAsync(string name, AkCallbackManager.BankCallback callback = null) { }
	public static void UnloadBank(string name) { }
}

public static class AkBasePathGetter
{
	public static string GetPlatformBasePath() { return System.IO.Path.Combine(Application.streamingAssetsPath, "Audio", "GeneratedSoundBanks"); }
}
