/*
 * What a screen fade also fades out: nothing, the music, the sound effects, or both.
 */
namespace Game
{
	public enum AudioFadeMode
	{
		None,
		Music,
		Fx,
		MusicAndFx,
	}
}
