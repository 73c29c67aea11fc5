/// <summary>
/// 图鉴里的一组道具: 名字, 图标, 是否按套装分组显示
/// </summary>
public struct HandBookItemGroupModel
{
    public string GroupName;

    public string IconUIAtlas;

    public string IconUIAtlasSprite;

    public bool UsingSuit;
}
