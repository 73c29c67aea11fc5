// Stands in for NGUI's UIAnchor: the screen side an object keeps to; nothing is laid out on a screen here.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side { Center }

    public Side side = Side.Center;
}
