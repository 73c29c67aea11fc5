using Logic;
using shared;
using LuaInterface;
using GameStruct;


#region 获取角色基本信息
public class CS_RequestFirstGuideRoleData : CS_RequestRoleData
{
};
#endregion
