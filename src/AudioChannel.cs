/// <summary>
/// Channel numbers for SoundManager.PlayOnAudioSource(clip, channel). 5 is the obstacle channel
/// the leaves also use, so dirt sounds never cut off a jewel's or power-up's sound.
/// </summary>
public enum AudioChannel
{
	Dirt = 5
}
