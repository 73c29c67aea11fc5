public enum eGuildPage
{
	eInfo,
	eMember,
	eFunction,
	eChat
}
