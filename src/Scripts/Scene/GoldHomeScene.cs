/*
 * A scene whose UI init only closes all windows and never calls base.InitUI.
 */
using UnityEngine;

using Logic;

public class GoldHomeScene : GameScene
{
    public GoldHomeScene()
        : base()
    { }

    public override void InitUI()
    {
        UI.CloseAllWindow();
    }
}
