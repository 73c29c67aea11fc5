// Stands in for NGUI's UIAtlas and UISpriteData: an atlas and the sprites it lists.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
}

public class UISpriteData
{
    public string name;
}
