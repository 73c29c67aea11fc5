/// <summary>
/// Volume kinds for SoundManager.GetVolume; the only kind is eEventMusic.
/// </summary>
public enum eVolumeType
{
	eEventMusic
}
