// Stands in for NGUI's UISprite: a sprite named in an atlas.
public class UISprite : UIBasicSprite
{
    // a view's outline names no atlas: its sprites are drawn from a blank one until the code sets theirs
    static readonly UIAtlas msBlankAtlas = new UIAtlas();

    public UIAtlas atlas = msBlankAtlas;
    public string spriteName;
}
