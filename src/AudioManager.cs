using UnityEngine;
using System.Collections;

/// <summary>
/// Music from Resources "Sounds/BGM/(name)" on a looping source; effects from "Sounds/(name)".
/// </summary>
public class AudioManager : Singleton<AudioManager> {
	private AudioSource bgmSource;
	private AudioSource effectSource;
	private BGM currentBGM;

	void Awake() {
		bgmSource = gameObject.AddComponent<AudioSource>();
		bgmSource.loop = true;
		effectSource = gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// A track that is already playing goes on.
	/// </summary>
	public void PlayBGM(BGM bgm) {
		if (bgmSource.clip != null && currentBGM == bgm && bgmSource.isPlaying) return;
		currentBGM = bgm;
		bgmSource.clip = Resources.Load("Sounds/BGM/" + bgm, typeof(AudioClip)) as AudioClip;
		bgmSource.Play();
	}

	public bool bgmPlaying {
		get { return bgmSource.isPlaying; }
		set {
			if (value) bgmSource.Play();
			else bgmSource.Stop();
		}
	}

	public void PauseBGM() {
		bgmSource.Pause();
	}

	public void UnpauseBGM() {
		bgmSource.UnPause();
	}

	/// <summary>
	/// Plays the effect once and ends when it has played.
	/// </summary>
	public IEnumerator PlaySoundRoutine(string name) {
		effectSource.clip = Resources.Load("Sounds/" + name, typeof(AudioClip)) as AudioClip;
		if (effectSource.clip == null) yield break;
		effectSource.Play();
		while (effectSource.isPlaying) {
			yield return null;
		}
	}
}
