// Stands in for NGUI's UIToggle: a checkbox keeping whether it is checked.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public bool value;
}
