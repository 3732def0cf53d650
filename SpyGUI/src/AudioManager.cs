/*
 * Plays the game's sound effects. One scene instance holds the clips assigned in the inspector,
 * and static helpers pick one of them at random and play it as a one-shot on the given character's
 * own audio source. Update watches GameManager.AlarmTriggered: it starts the alarm clip on this
 * object's audio source when the flag becomes true and stops it when the flag turns false. The
 * static helpers read the instance set in Awake, so an AudioManager must have woken before any of
 * them is called.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public AudioClip PistolFire1Audio;
	public AudioClip PistolFire2Audio;
	public AudioClip PistolFire3Audio;
	public AudioClip ShotgunFire1Audio;
	public AudioClip ShotgunFire2Audio;
	public AudioClip ShotgunFire3Audio;
	public AudioClip Run1Audio;
	public AudioClip Run2Audio;
	public AudioClip WeaponChangeAudio;
	public AudioClip Death1Audio;
	public AudioClip Death2Audio;
	public AudioClip Death3Audio;
	public AudioClip AlarmAudio;

	/// <summary>
	/// Set by the first AudioManager to wake; any later one leaves it unchanged.
	/// </summary>
	private static AudioManager _instance = null;
	/// <summary>
	/// Tracks whether the alarm was already started, so Play runs once when the flag turns on
	/// instead of restarting every frame.
	/// </summary>
	private bool _alarmPlaying = false;

	void Awake()
	{
		if (_instance == null) {
			_instance = this;
		}
	}

	void Update()
	{
		if (GameManager.AlarmTriggered == true && _alarmPlaying == false) {
			_alarmPlaying = true;
			// The alarm uses this object's own audio source, separate from the characters' sources
			// used below.
			audio.clip = AlarmAudio;
			audio.Play ();
		}

		if (GameManager.AlarmTriggered == false && _alarmPlaying == true) {
			audio.Stop ();
			_alarmPlaying = false;
		}
	}

	public static void PlayCharacterWalkAudio(Character character)
	{
		// With int bounds Random.Range excludes the maximum, so index is 0 or 1 and each step clip
		// plays about half the time.
		int index = UnityEngine.Random.Range (0, 2);
		if (index == 0) {
			// Footsteps play at 0.2 volume scale, quieter than the other one-shots.
			character.audio.PlayOneShot (_instance.Run1Audio, 0.2f);
		} else {
			character.audio.PlayOneShot (_instance.Run2Audio, 0.2f);
		}
	}

	public static void PlayPistolAudio(Character character)
	{
		// Range (0, 3) gives 0, 1 or 2, one value for each of the three pistol clips.
		int index = UnityEngine.Random.Range (0, 3);
		if (index == 0) {
			character.audio.PlayOneShot (_instance.PistolFire1Audio);
		} else if (index == 1) {
			character.audio.PlayOneShot (_instance.PistolFire2Audio);
		} else {
			character.audio.PlayOneShot (_instance.PistolFire3Audio);
		}
	}

	public static void PlayShotgunAudio(Character character)
	{
		int index = UnityEngine.Random.Range (0, 3);
		if (index == 0) {
			character.audio.PlayOneShot (_instance.ShotgunFire1Audio);
		} else if (index == 1) {
			character.audio.PlayOneShot (_instance.ShotgunFire2Audio);
		} else {
			character.audio.PlayOneShot (_instance.ShotgunFire3Audio);
		}
	}

	public static void PlayWeaponChangeAudio(Character character)
	{
		character.audio.PlayOneShot (_instance.WeaponChangeAudio);
	}

	public static void PlayDeathAudio(Character character)
	{
		int index = UnityEngine.Random.Range (0, 3);
		if (index == 0) {
			character.audio.PlayOneShot (_instance.Death1Audio);
		} else if (index == 1) {
			character.audio.PlayOneShot (_instance.Death2Audio);
		} else {
			character.audio.PlayOneShot (_instance.Death3Audio);
		}
	}
}
