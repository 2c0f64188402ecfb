using UnityEngine;
using System.Collections;

/// <summary>
/// Persistent single music player, kept like AudioMgr. A track prepared as pending starts once
/// the current one has faded out.
/// </summary>
public class MusicMgr : MonoBehaviour {

	public static MusicMgr musicMgr; // singleton instance

	// track indexes, in the order of m_audioTracks
	public enum MusicTracks {
		MUSIC_MENU
	}

	public AudioSource m_audioTrackSrc;
	public AudioClip[] m_audioTracks;

	public MusicTracks currentTrack;

	public float fadeTime = 1.0f;
	public int fadeSteps = 20;

	private int pendingTrack = -1;
	private bool pendingLoop;

	// Use this for initialization
	void Awake () {

		if (musicMgr==null) {
			musicMgr = this;
			DontDestroyOnLoad(gameObject);
			m_audioTrackSrc = GetComponent<AudioSource>();
		} else if (this!=musicMgr) {
			Destroy (gameObject); // only one singleton
		}

	}

	public void PlayTrack(int trackID, bool loop) {

		m_audioTrackSrc.volume = 1.0f;
		m_audioTrackSrc.loop = loop;
		m_audioTrackSrc.clip = m_audioTracks[trackID];
		m_audioTrackSrc.Play();
		currentTrack = (MusicTracks)trackID;

	}

	public void PreparePendingTrack(int trackID, bool loop) {

		pendingTrack = trackID;
		pendingLoop = loop;

	}

	public void FadeOutTrack() {

		StopCoroutine("ProcessFadeOut");
		StartCoroutine("ProcessFadeOut");

	}

	/// <summary>
	/// Lowers the volume from where it is to zero in fadeSteps steps over fadeTime seconds, stops the track and
	/// then plays the pending one, if any.
	/// </summary>
	IEnumerator ProcessFadeOut() {

		float startVolume = m_audioTrackSrc.volume;
		for (int i = 1; i <= fadeSteps; i++) {

			yield return new WaitForSeconds(fadeTime/fadeSteps);
			m_audioTrackSrc.volume = startVolume * (1.0f - (float)i/fadeSteps);

		}

		m_audioTrackSrc.Stop();

		if (pendingTrack != -1) {
			PlayTrack(pendingTrack, pendingLoop);
			pendingTrack = -1;
		}

	}

}
