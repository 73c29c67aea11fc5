// Stands in for NGUI's NGUIText: the text alignment a label uses.
public static class NGUIText
{
    public enum Alignment { Left, Center, Right }
}
