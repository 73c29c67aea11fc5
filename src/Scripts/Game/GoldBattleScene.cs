/*
 * A game scene that adds nothing to GameScene.
 */
using UnityEngine;
using Logic;

public class GoldBattleScene : GameScene
{
    public GoldBattleScene()
        : base()
    {
    }
}
