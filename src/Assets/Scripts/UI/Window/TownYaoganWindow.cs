/*
 * Window type with no behaviour of its own beyond tWindow.
 */
using UnityEngine;

public class TownYaoganWindow : tWindow
{
    public TownYaoganWindow()
    {

    }
}
