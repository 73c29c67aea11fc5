/*
 * Empty window deriving from tWindow, with only a constructor.
 */
using Logic;
using UnityEngine;

// EliteStageInfoWindow
public class EliteStageInfoWindow : tWindow
{
    public EliteStageInfoWindow()
    {
    }
};
