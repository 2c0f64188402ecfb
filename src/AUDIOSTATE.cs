/// <summary>
/// Indexes OptionsLogic.audioStateSprites: the sound and music buttons, each on or off.
/// </summary>
public enum AUDIOSTATE {
	AUDIO_SON,
	AUDIO_SOFF,
	MUSIC_SON,
	MUSIC_SOFF
}
