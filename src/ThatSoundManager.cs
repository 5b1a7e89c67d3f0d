/*
 * Plays one-shot voice clips and background music through two AudioSources that Awake creates, so
 * Awake must run before Play. Voice clips play only while EnableVoice is on. FadeInBGM starts a
 * random song, and Update moves the music volume toward its target by up to 1 a second, stopping
 * the source once a fade-out reaches silence.
 */
using UnityEngine;

public class ThatSoundManager : MonoBehaviour
{
	public AudioClip audioDotWave, audioThankYou, audioRandom, audioMode, submitHighScore, cameraSnap, audioSignIn, audioRotation;
	public AudioClip audioNeedMoreHearts, audioMusic, audioLocked, audioLeaderBoard, audioHighscore, audioHearts, audioBegin, audioAchievements;
	public AudioClip[] audioGG;
	// 20 songs: the first 10 for everyone, all 20 with the 20 songs item
	public AudioClip[] audioSongs;
	public bool playedHighScore = false;

	AudioSource voiceSource;
	AudioSource musicSource;
	float musicVolumeTarget = 0f;

	void Awake()
	{
		voiceSource = gameObject.AddComponent<AudioSource>();
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.volume = 0f;
	}

	public void Play( AudioClip clip, float volume, float pitch)
	{
		if ( ThatDataManager.EnableVoice)
		{
			voiceSource.pitch = pitch;
			voiceSource.PlayOneShot( clip, volume);
		}
	}

	public void FadeInBGM()
	{
		if ( ThatDataManager.EnableMusic)
		{
			musicSource.Stop();
			// Random.Range with ints excludes the top value, so the index is 0–9, or 0–19 with the
			// 20 songs option.
			musicSource.clip = audioSongs[Random.Range( 0, ThatDataManager.Is20SongUnlock ? 20 : 10)];
			musicSource.Play();
			musicVolumeTarget = 1f;
		}
	}

	public void FadeOutBGM()
	{
		musicVolumeTarget = 0f;
	}

	void Update()
	{
		musicSource.volume = Mathf.MoveTowards( musicSource.volume, ThatDataManager.EnableMusic ? musicVolumeTarget : 0f, Time.deltaTime);
		// When music is switched off the volume falls to 0 but the target stays 1, so the source
		// keeps playing silently.
		if ( musicVolumeTarget == 0f && musicSource.volume == 0f)
		{
			musicSource.Stop();
		}
	}
}
