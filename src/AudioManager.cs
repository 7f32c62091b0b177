using UnityEngine;

/// <summary>
/// Volumes shared by every scene, and sound playing scaled by the master volume.
/// </summary>
public static class AudioManager {
	static public float masterVolume = 0.3f;
	static public float musicVolume = 0.3f;
	static public float voipVolume = 1.0f;

	static public void PlaySound(AudioClip clip, AudioSource source, bool loop = false, float volume = 1f) {
		source.clip = clip;
		source.loop = loop;
		source.volume = volume * masterVolume;
		source.Play();
	}

	static public void PlayOneShot(AudioSource source, AudioClip clip, float volume) {
		source.clip = clip;
		source.PlayOneShot(clip, volume * masterVolume);
	}
}
