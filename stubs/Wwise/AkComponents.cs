// Stands in for the Wwise integration's scene components (initializer, banks, listeners, triggers).
using System.Collections.Generic;
using UnityEngine;

public class AkInitializer : MonoBehaviour
{
	static AkInitializer s_instance;

	void Awake() { s_instance = this; }

	// The scene normally holds one; without it, one is made so that callbacks are still delivered.
	internal static void Ensure()
	{
		if (s_instance != null)
			return;
		GameObject go = new GameObject("AkInitializer");
		DontDestroyOnLoad(go);
		s_instance = go.AddComponent<AkInitializer>();
	}

	void LateUpdate() { AkSoundEngine.RenderAudio(); }
}

public class AkTerminator : MonoBehaviour { }
public class AkBank : MonoBehaviour { }
public class AkAudioListener : MonoBehaviour { }
public class AkGameObj : MonoBehaviour { }
public class AkState : MonoBehaviour { }
public class AkSwitch : MonoBehaviour { }

public class AkTriggerBase : MonoBehaviour
{
	public delegate void Trigger(GameObject in_gameObject);
	public Trigger triggerDelegate = null;
}

public class AkUnityEventHandler : MonoBehaviour
{
	public List<int> triggerList = new List<int>();
	public virtual void DoDestroy() { }
}
