/// <summary>
/// Four join types numbered zero to three, with eOpenWindow as zero and so the default value.
/// </summary>
public enum ACTIVETY_JOIN_TYPE
{
	eOpenWindow,
	eMoveNpc,
	eJustShow,
	eDirectFunc
}
