/*
 * A GameScene subtype that adds nothing beyond an empty constructor.
 */
using UnityEngine;
using Logic;
using DataTable;
//planet war
public class WorldWarScene : GameScene
{
    public WorldWarScene()
    {
    }
};
