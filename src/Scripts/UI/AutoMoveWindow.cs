/*
 * Window subclass with an empty constructor that adds no behaviour of its own to tWindow.
 */
using UnityEngine; 

public class AutoMoveWindow : tWindow
{
    public AutoMoveWindow()
    {
       
    }
}
