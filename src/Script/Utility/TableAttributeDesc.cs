using System.Collections.Generic;

using Utility;

/// <summary>
/// 功能: 辅助项目访问道具,怪物,角色或者其他数据表的属性描述信息
/// </summary>
public static class AttributeDescription
{
    //DescriptionStr用来搜索表中的key的，用于显示
    public static string[] DescriptionStr = new string[] {	string.Empty
															, GameCommon.Translate("攻击")              //1
															, GameCommon.Translate("防御")              //2
															, GameCommon.Translate("最大生命")             //3
															, GameCommon.Translate("暴击率")              //4
															, GameCommon.Translate("命中率")              //5
															, GameCommon.Translate("闪避率")              //6
															,GameCommon.Translate( "无视防御攻击")            //7
															,GameCommon.Translate( "暴击伤害百分比")           //8
															,GameCommon.Translate( "攻击穿透")             //9
															,GameCommon.Translate( "攻击距离")           //10

															,GameCommon.Translate( "移动速度")              //11
															,GameCommon.Translate( "攻击速度")              //12
															,GameCommon.Translate( "伤害减免")              //13
															,GameCommon.Translate( "伤害减免百分比")          //14
															,GameCommon.Translate( "伤害增强")           //15
															,GameCommon.Translate( "伤害增强百分比")          //16
															,GameCommon.Translate( "跳跃力")            //17
															,GameCommon.Translate( "暴击抵抗")          //18
															,GameCommon.Translate( "硬直")            //19
															,GameCommon.Translate( "火属性攻击")        //20

															,GameCommon.Translate( "冰属性攻击")        //21
															,GameCommon.Translate( "光属性攻击")        //22
															,GameCommon.Translate( "暗属性攻击")        //23
															,GameCommon.Translate( "火属性抗性")        //24
															,GameCommon.Translate( "冰属性抗性")        //25
															,GameCommon.Translate( "光属性抗性")        //26
															,GameCommon.Translate( "暗属性抗性")        //27
															};

    //注册属性与单位的描述
    public static Dictionary<int, string> DescriptionSuffix = new Dictionary<int, string>
	{
		{4, "%"},            //暴击率
		{5, "%"},            //命中率
		{6, "%"},            //闪避率
		{8, "%"},            //暴击伤害百分比
		{14, "%"},           //伤害减免百分比
		{16, "%"},           //伤害增强百分比
	};
}
