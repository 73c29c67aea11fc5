/// <summary>
/// Two auto tween kinds for team requests, numbered from 0 in order.
/// </summary>
public enum eAutoTweenType
{
	eApplyTeam,
	eInviteTeam
}
