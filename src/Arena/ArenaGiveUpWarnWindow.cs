/*
 * Confirms giving up a defense: the arena_success_ok_button sends CS_RequestGiveUpDefense through
 * the window's event center and then closes the window. Opening plays the scale and fade tweens.
 */
using UnityEngine;

public class ArenaGiveUpWarnWindow : tWindow
{
	public ArenaGiveUpWarnWindow()
	{
	}

	public override void Init()
	{
		Logic.EventCenter.StaticRegister("Button_arena_success_ok_button", new WindowEventFactory(this, "OnGiveUp"));
	}
    
	public override void OnOpen()
	{
		PlayTweenScaleAnim(this.mWinPrefabName);
		PlayTweenAlphaAnim("black_background");
	}

	public void OnGiveUp(tNiceData p)
	{
		Logic.tEvent evt = GetEventCenter().StartDefaultEvent("CS_RequestGiveUpDefense");

		evt.Start();

		this.Close();

	}
}
