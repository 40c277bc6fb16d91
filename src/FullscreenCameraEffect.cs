/*
 * Drives fading of other components on the same camera and turns the camera off once a fade-out
 * has run its course. Each entry of FadeComponents names a component whose FadeIn or FadeOut
 * method is invoked by name. A single coroutine, held in m_disableOnFadeRoutine, counts unscaled
 * time up to LerpTime and then disables the Camera. FadeOut starts that coroutine, while FadeIn
 * and any later FadeOut stop it, so only the latest fade decides whether the camera ends up
 * disabled.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Fades a camera when enabled. Wraps a variety of other effects to allow them to be accessed more generically
/// </summary>
public class FullscreenCameraEffect : MonoBehaviour
{
	/// <summary>
	/// All of the compnents of this camera that support fading, that should be faded on this effect
	/// </summary>
	public string[] FadeComponents;

	/// <summary>
	/// The lerp time of the effect. Base is a second and a half.
	/// </summary>
	public float LerpTime = 1.5f;

	/// <summary>
	/// The coroutine that disables this transition when it fades out
	/// </summary>
	private IEnumerator m_disableOnFadeRoutine = null;

	/// <summary>
	/// The method that kicks everything off
	/// </summary>
	private void Start()
	{
		// Every effect starts faded out, so its camera is disabled about LerpTime after the first
		// frame unless FadeIn runs first.
		FadeOut(false);
	}

	private IEnumerator DisableOnTimerComplete()
	{
		//We turn stuff off when the fade ends. But in a scene, we need to YIELD to allow the fade to BEGIN first. So we wait a frame before starting the timer
		yield return null;
		//Wait until our timer is up
		float time = 0.0f;
		// With LerpTime 1.5 and 0.02 seconds per frame, the loop yields 75 frames before the
		// camera is turned off.
		while (time < LerpTime)
		{
			time += Game.TimeController.UnscaledDeltaTime;
			yield return null;
		}

		//Then disable
		GetComponent<Camera>().enabled = false;
		// Clearing the handle lets FadeIn and FadeOut see that no disable is pending.
		m_disableOnFadeRoutine = null;
	}

	/// <summary>
	/// Initiate the fade-in
	/// </summary>
	/// <param name="playAudio">Whether or not to play audio while doing this. Doesn't occur in scene, do occur from code.</param>
	public void FadeIn(bool playAudio)
	{
		if (m_disableOnFadeRoutine != null)
		{
			StopCoroutine(m_disableOnFadeRoutine);
		}

		foreach (string componentName in FadeComponents)
		{
			Component t = GetComponent(componentName);
			if (t && t as MonoBehaviour != null)
			{
				(t as MonoBehaviour).Invoke("FadeIn", 0.0f);
			}
		}

		if (playAudio)
		{
			CameraEffectsAudioManager.Instance.PlaySoulVisionBegin();
		}
	}

	/// <summary>
	/// Initiate the fade-out
	/// </summary>
	/// <param name="playAudio">Whether or not to play audio while doing this. Doesn't occur in scene, do occur from code.</param>
	public void FadeOut(bool playAudio)
	{
		foreach (string componentName in FadeComponents)
		{
			Component t = GetComponent(componentName);
			if (t && t as MonoBehaviour != null)
			{
				(t as MonoBehaviour).Invoke("FadeOut", 0.0f);
			}
		}

		if (m_disableOnFadeRoutine != null)
		{
			StopCoroutine(m_disableOnFadeRoutine);
		}
		m_disableOnFadeRoutine = DisableOnTimerComplete();
		StartCoroutine(m_disableOnFadeRoutine);

		if (playAudio)
		{
			CameraEffectsAudioManager.Instance.PlaySoulVisionEnd();
		}
	}

	private void OnDestroy()
	{
		ComponentUtils.NullOutObjectReferences(this);
	}
}
