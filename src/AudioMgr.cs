/*
 * Keeps one AudioSource player alive across scene loads and plays clips from an inspector-filled
 * array, chosen by index. The first instance to wake claims the static slot and survives loads,
 * and any later copy destroys its own object. PlayClip and StopClip replace the source's current
 * clip. PlayClipOneShot layers a clip over whatever is already playing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioMgr : MonoBehaviour {

	public static AudioMgr audioMgr; // singleton instance

	// clip indexes
	public enum AudioClipId{ 
	
		CLIP_PIECE_TO_TRAY,
		CLIP_PIECE_TO_GRID,
		CLIP_PIECE_FROM_TRAY,
		CLIP_PRESS_BUTTON,
		CLIP_PIECE_OVERLAP,
		CLIP_CHEER,
		CLIP_HINT_OK,
		CLIP_LOADING,
		CLIP_INTRO_KITZEL,
		CLIP_WALK,
		CLIP_SOMETHING_HAPPENED,
		CLIP_NULLPRESS,
		CLIP_CHAPTER_SLIDE,
		CLIP_NODE_NOT_AVAILABLE,
		CLIP_SELECT_LEVEL,
		CLIP_FLIP_POSTCARD,
		CLIP_RX_STAR_1,
		CLIP_POSTCARD_COMPLETE,
		CLIP_COLLECT_HINT,
		CLIP_MUTE,
		CLIP_RX_STAR_2,
		CLIP_RX_STAR_3,
		CLIP_HINT_NONE,
		CLIP_CAT_GROWL,
		CLIP_CAT_PURR,
	}

	public AudioSource m_audioClipSrc;
	public AudioClip[] m_audioClips;

	public bool isMuted;
	
	// Use this for initialization
	void Awake () {

		if (audioMgr==null) {
			audioMgr = this;
			DontDestroyOnLoad(gameObject);
			m_audioClipSrc = GetComponent<AudioSource>();
		} else if (this!=audioMgr) {
			Destroy (gameObject); // only one singleton
		}
			
	}

	public void PlayClip(int clipID, bool loop) {
	
		m_audioClipSrc.loop = loop;
		m_audioClipSrc.clip = m_audioClips[clipID];
		m_audioClipSrc.Play();
		
	}

	public void PlayClipOneShot(int clipID) {
	
		m_audioClipSrc.PlayOneShot(m_audioClips[clipID]);
	
	}

	public void StopClip(int clipID) {
	
		m_audioClipSrc.clip = m_audioClips[clipID];
		m_audioClipSrc.Stop();
	
	}

}
