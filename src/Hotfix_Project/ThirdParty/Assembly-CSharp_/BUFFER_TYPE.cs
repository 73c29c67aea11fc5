/// <summary>
/// Six buffer types numbered zero to five, with eBuffAttribute as zero and so the default.
/// </summary>
public enum BUFFER_TYPE
{
	eBuffAttribute,
	eBuffAbnormalState,
	eBuffTrigger,
	eBuffDamageAlter,
	eBuffSkillAlter,
	eBuffChangeModel
}
