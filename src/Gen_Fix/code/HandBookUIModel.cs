/// <summary>
/// 图鉴界面显示的图鉴数据: 名字和图标
/// </summary>
public struct HandBookUIModel
{
    public string HandBookName;

    public string IconUIAtlas;

    public string IconUIAtlasSprite;
}
