/// <summary>
/// Guild window pages numbered from 1: info, member, function, chat.
/// </summary>
public enum eGuildPage
{
	eInfo = 1,
	eMember,
	eFunction,
	eChat
}
