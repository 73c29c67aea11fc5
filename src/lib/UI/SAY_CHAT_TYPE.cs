/// <summary>
/// Where a spoken line comes from: a monster's saying or a role's chat.
/// </summary>
public enum SAY_CHAT_TYPE
{
	eMonsterSay,
	eRoleChat
}
