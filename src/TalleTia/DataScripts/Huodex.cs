
/// <summary>
/// ui显示的道具数据结构
/// - 数据根据HandBookItemType分为3类
/// - 英雄的id字段是标记使用的，如果是随机生成的英雄，则编号有记录规则，
/// - easy table 解析class定义,表格模式与粗略估计得出的需要提取的数据说明
/// </summary>
public struct HandBookItemUIModel
{
    /// <summary>
    /// 名字
    /// </summary>
    public string ItemName;
    /// <summary>
    /// 头衔
    /// </summary>//HandBookTable = 装备 ，HandBookHero= 英雄
    public QUALITY_TYPE QCHint;//装备道具 Quality 类型code HandBookItem英灵 = Nature;
    /// <summary>
    /// 是否为碎片道具
    /// </summary>//对应设定道具表type字段 == 16 
    public bool IsFramgment;
    /// <summary>
    /// 图标Altas 名
    /// </summary>//目前暂没规则,头像先放在HandBookHero表处理 
    public string IconUIAtlas;

    /// <summary>
    /// 图标Sprite名
    /// </summary>//目前暂没规则,头像先放在HandBookHero表处理 
    public string IconUIAtlasSprite;

    /// <summary>
    /// 套装id
    /// </summary>
    public int SuitId;
    /// <summary>
    /// 套装描述 HandBookTable表
    /// </summary>
    public string SuitName;

    /// <summary>
    /// handbooktable 表中的排序字段
    /// </summary>
    public int SortOrder;

    /// <summary>
    /// handbooktable 表 ID 字段
    /// </summary>
    public int Id;

    public HandBookItemUIModel(HandBookItemUIModel other)
    {
        ItemName = other.ItemName;
        QCHint = other.QCHint;
        IsFramgment = other.IsFramgment;
        IconUIAtlas = other.IconUIAtlas;
        IconUIAtlasSprite = other.IconUIAtlasSprite;
        SuitId = other.SuitId;
        SuitName = other.SuitName;
        SortOrder = other.SortOrder;
        Id = other.Id;
    }
}
