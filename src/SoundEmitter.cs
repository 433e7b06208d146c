using UnityEngine;
using System.Collections;

/// <summary>
/// One channel of the game's sound pool: a persistent object ("SoundEmitter_N") with its own
/// AudioSource, which GameManager plays through directly. The emitter adds playing, stopping and
/// volume fades. Fades run in real time, so slow motion does not stretch them; a newer call
/// replaces a running fade, and a fade gives up when the channel is reused for another clip.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundEmitter : MonoBehaviour
{
	/// <summary>
	/// The pool index: 0 is reserved, 1 to 3 carry music and the rest are pooled effects.
	/// </summary>
	private int channel = -1;
	private AudioSource source;

	private void Awake()
	{
		source = GetComponent<AudioSource>();
		source.playOnAwake = false;
	}

	public void SetChannel(int newChannel)
	{
		channel = newChannel;
	}

	public void Play()
	{
		StopAllCoroutines();
		source.Play();
	}

	public void Pause()
	{
		StopAllCoroutines();
		source.Pause();
	}

	public void Stop()
	{
		StopAllCoroutines();
		source.Stop();
	}

	/// <summary>
	/// Starts the clip from silence and raises it to volume over secs. A clip that is already
	/// playing is not restarted; it rises from its current volume.
	/// </summary>
	public void FadeIn(float secs, float volume)
	{
		StopAllCoroutines();

		if (!source.isPlaying)
		{
			source.volume = 0f;
			source.Play();
		}

		StartCoroutine(Fade(secs, volume, false));
	}

	/// <summary>
	/// Lowers the volume to 0 over secs, then stops the clip.
	/// </summary>
	public void FadeOut(float secs)
	{
		StopAllCoroutines();

		if (!source.isPlaying)
		{
			source.Stop();
			return;
		}

		StartCoroutine(Fade(secs, 0f, true));
	}

	/// <summary>
	/// FadeOut(fadeSecs) after delaySecs; a call to the emitter in between cancels it.
	/// </summary>
	public void FadeOutDelayed(float delaySecs, float fadeSecs)
	{
		StopAllCoroutines();
		StartCoroutine(DelayedFadeOut(delaySecs, fadeSecs));
	}

	/// <summary>
	/// Moves the volume to volume over secs; the clip keeps playing, or stays stopped or paused.
	/// </summary>
	public void FadeTo(float secs, float volume)
	{
		StopAllCoroutines();
		StartCoroutine(Fade(secs, volume, false));
	}

	private IEnumerator DelayedFadeOut(float delaySecs, float fadeSecs)
	{
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < delaySecs)
		{
			yield return 0;
		}

		if (!source.isPlaying)
		{
			source.Stop();
			yield break;
		}

		// Stepped here rather than started as a second coroutine, so one StopAllCoroutines still
		// cancels the whole thing.
		IEnumerator fade = Fade(fadeSecs, 0f, true);
		while (fade.MoveNext())
		{
			yield return fade.Current;
		}
	}

	private IEnumerator Fade(float secs, float toVolume, bool stopAtEnd)
	{
		AudioClip clip = source.clip;
		float fromVolume = source.volume;
		float elapsedTime = 0f;
		float startTime = Time.realtimeSinceStartup;

		while (elapsedTime < secs)
		{
			// GameManager puts new clips straight on the AudioSource; a fade never touches a clip
			// it did not start on.
			if (source.clip != clip)
			{
				yield break;
			}

			source.volume = Mathf.Lerp(fromVolume, toVolume, elapsedTime / secs);
			yield return 0;
			elapsedTime = Time.realtimeSinceStartup - startTime;
		}

		if (source.clip != clip)
		{
			yield break;
		}

		source.volume = toVolume;
		if (stopAtEnd)
		{
			source.Stop();
		}
	}
}
