// Stands in for NGUI's UIDrawCall: the mesh object a panel would draw with; nothing is drawn.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
}
