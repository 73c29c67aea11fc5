// Stands in for NGUI's UISprite: a sprite named in an atlas.
public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;
}
