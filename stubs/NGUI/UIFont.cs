// Stands in for NGUI's UIFont: a bitmap font a label can use.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
