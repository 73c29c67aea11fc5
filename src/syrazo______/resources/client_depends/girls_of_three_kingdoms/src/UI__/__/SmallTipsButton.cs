/*
 * An empty subclass of UIButtonEvent; it adds no behaviour of its own.
 */
using UnityEngine;
using Logic;

public class SmallTipsButton : UIButtonEvent
{
    public SmallTipsButton()
    {
    }
}
