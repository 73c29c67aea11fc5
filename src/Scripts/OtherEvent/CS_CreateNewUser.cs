/*
 * Declares a subclass of CS_RequestRoleData that adds no members.
 */
using Logic;
using LuaInterface;


#region 获取角色基本信息
public class CS_RequestFirstGuideRoleData : CS_RequestRoleData
{
};
#endregion
