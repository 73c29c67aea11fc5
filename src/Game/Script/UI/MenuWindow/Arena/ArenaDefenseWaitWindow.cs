/*
 * Shows the arena defense waiting screen: a 60-second countdown drawn as a burning rope, five
 * flame slots and arena details. Init links the server's restart notice and the give-up button,
 * and OnOpen clears the flames, requests arena info and starts the countdown. A 0.1-second
 * repeating update then moves the rope until time runs out. New flames light up in stages through
 * delayed callbacks that check IsOpen, because the window may close first. ArenaMainWindow.msFlame
 * keeps the last flame count shown, and ResetFlame compares against it to decide whether a flame
 * is animated.
 */
using UnityEngine;
using Logic;
using DataTable;

public class ArenaDefenseWaitWindow : tWindow
{

	public override void Init()
	{
        Net.Register("SC_NotifyArenaRestartWaitDefense", new WindowEventFactory(this, "OnNetRestartWaitDefense"));
        EventCenter.StaticRegister("Button_give_up_defense_button", new WindowEventFactory(this, "OnGiveUpDefense"));
	}

    public override void Open(object param)
    {
        // mGameObjUI is null only before the first base.Open, so the rope start position is read
        // once per UI instance.
        bool firstOpen = mGameObjUI == null;
        base.Open(param);
        if (firstOpen)
        {
            GameObject whiteRope = GetSub("rope_Foreground");
            if (whiteRope != null)
            {
                // The negated X of the foreground rope is the fire's X at full time, and
                // SetRopeFirePos scales it down to 0. For example, a rope at x = -200 gives a fire
                // start of 200, and 100 at half time.
                mRopeFirePosX = -whiteRope.transform.localPosition.x;
            }            
        }
    }

    public override void OnOpen()
    {
        // Every slot from 1 to 5 starts with both states hidden until ResetFlame shows some of
        // them.
        for (int i = 1; i <= 5; ++i)
        {
            GameObject flame = GetSub("flame_" + i.ToString());
            if (flame != null)
            {
                GameCommon.SetUIVisiable(flame, "light", false);
                GameCommon.SetUIVisiable(flame, "effect", false);
            }
        }

        SetVisible("flame_goto_fire", false);
        SetVisible("arena_start_time", false);

        // The argument is ignored; the bool(object) signature matches the form used by the event
        // callbacks.
        UpdateRequestInfo(null); 
        StartWait();

        SetText("arena_code", ArenaScene.msArenaID.ToString());
    }

    public override void OnClose()
    {
        base.OnClose();

        // Stopping both events keeps their callbacks from running on a closed window.
        if (mUpdateRequestInfoEvent != null)
        {
            mUpdateRequestInfoEvent.Finish();
            mUpdateRequestInfoEvent = null;
        }

        if (mUpdateWaitEvent != null)
        {
            mUpdateWaitEvent.Finish();
        }

        StopUpdate();
    }

    public bool UpdateRequestInfo(object p)
    {
        tEvent ev = Net.Start("CD_RequestArenaInfo");
        ev.Start();
        return true;
    }

    public void OnGiveUpDefense(tNiceData p)
    {        
        UI.OpenWindow("ArenaGiveUpWarnWindow");
    }

    public void OnNetRestartWaitDefense(tNiceData msgEvt)
    {      
        StartWait();
        // bRopeFinish is true here, so a newly gained flame flies in from the rope fire.
        ResetFlame((int)msgEvt["FLAME_COUNT"],true);
    }

    public void ResetFlame(int flameCount,bool bRopeFinish = false)
    {
        ArenaDefenseScene scene = GameScene.Self as ArenaDefenseScene;
        if (scene != null) {
            scene.ResetSceneFlame(flameCount);
        }
        SetText("count_des", flameCount.ToString() + "/5");
        // If the count rose past the stored one, the last flame is left out so it can be animated.
        // For example, msFlame = 2 and flameCount = 3 gives endIndex 2: slots 1 and 2 show the
        // effect and slot 3 is animated.
        int endIndex = (flameCount > ArenaMainWindow.msFlame) ? (flameCount - 1) : flameCount;
        for (int i = 1; i <= endIndex; ++i)
        {
            GameObject flame = GetSub("flame_" + i.ToString());
            if (flame != null)
            {
                GameCommon.SetUIVisiable(flame, "light", false);
                GameCommon.SetUIVisiable(flame, "effect", true);
            }
        }

        // This is true only when the count grew past msFlame.
        if (endIndex < flameCount)
        {
            if (bRopeFinish)
            {
                GameObject fireMove = GetSub("flame_goto_fire");
                if (fireMove != null)
                {
                    // The fire sprite resets to its local origin, then tweens over 1.2 s to the
                    // target slot's world position.
                    fireMove.transform.localPosition = Vector3.zero;
                    GameObject targetFlame = GetSub("flame_" + flameCount.ToString());
                    if (targetFlame != null)
                    {
                        fireMove.SetActive(true);
                        float waitTime = 1.2f;
                        TweenPosition tweenMove = TweenPosition.Begin(fireMove, waitTime, targetFlame.transform.position, true);
                        // The delay matches the tween time, so the slot lights as the fire
                        // arrives.
                        EventCenter.WaitAction(this, "OnStartLightFlame", flameCount, waitTime);
                    }
                }
            }
            else
            {
                // Without the rope, the slot shows its light at once and switches to the effect
                // after 0.8 s.
                GameObject target = GetSub("flame_" + flameCount.ToString());
                if (target != null)
                {
                    GameCommon.SetUIVisiable(target, "light", true);
                    GameCommon.SetUIVisiable(target, "effect", false);
                }
                EventCenter.WaitAction(this, "OnLightFlame", flameCount, 0.8f);
            }
        }
        // Stored so that the next ResetFlame can tell whether a flame was added.
        ArenaMainWindow.msFlame = flameCount;

    }

    public bool OnStartLightFlame(object p)
    {
        // The callback fires 1.2 s later, so the window may already be closed.
        if (IsOpen())
        {
            SetVisible("flame_goto_fire", false);
            int flameCount = (int)p;
            GameObject target = GetSub("flame_" + flameCount.ToString());
            if (target != null)
            {
                GameCommon.SetUIVisiable(target, "light", true);
                GameCommon.SetUIVisiable(target, "effect", false);
            }
            EventCenter.WaitAction(this, "OnLightFlame", flameCount, 0.8f);         
        }
        return true;
    }

    public bool OnLightFlame(object p)
    {
        if (!IsOpen())
            return true;

        // The "light" state is brief: after 0.8 s each lit slot settles to its "effect" state.
        GameObject target = GetSub("flame_" + ((int)p).ToString());
        if (target != null)
        {
            GameCommon.SetUIVisiable(target, "light", false);
            GameCommon.SetUIVisiable(target, "effect", true);
        }
        return true;
    }

    public void OnNetResponseArenaInfo(tEvent respEvt, tEvent requestEvt)
    {
        bool bStart = (bool)respEvt["STARTED"];
        GameObject arenaInfo = GetSub("arena_info");
        if (arenaInfo != null)
        {
            GameCommon.SetUIText(arenaInfo, "level", (string)respEvt["ARENA_LEVEL"] + GameCommon.Translate("阶"));
            GameCommon.SetUIText(arenaInfo, "count", (string)respEvt["ARENA_COUNT"]);
            GameCommon.SetUIText(arenaInfo, "last_count", (string)respEvt["LAST_COUNT"]);

            string minlevel = (string)respEvt["MIN_LEVEL"];
            string maxlevel = (string)respEvt["MAX_LEVEL"];
            GameCommon.SetUIText(arenaInfo, "level_limit", string.Format("Lv{0}~Lv{1}", minlevel, maxlevel));
            // The close notice is shown only while the arena has not started.
            GameCommon.SetUIVisiable(arenaInfo, "close_des", !bStart);

            SetOverTime(arenaInfo, "start_time", (int)respEvt["LAST_TIME"]);
        }     
    }
    
    public void StartWait()
    {
        SetVisible("center_defense_info", true);
        // Finishing any earlier countdown keeps just one update driving the rope.
        if (mUpdateWaitEvent != null)
        {
            mUpdateWaitEvent.Finish();
        }
        // The deadline is the current time plus 60 s, the same span used to scale the rope.
        mStartWaitTime = EventCenter.Self.mTimeEventManager.GetNowTime() + 60;
        mUpdateWaitEvent = EventCenter.WaitUpdate(this, "UpdateWaitDownTime", null, 0.1f);
        SetText("count_down", "60");
        SetVisible("flame_goto_fire", false);

        StopWaitTime();

        SetRopeFirePos(1.0f);
    }

    public bool UpdateWaitDownTime(object p)
    {
        // For example, 30.7 s left shows "30" and a rope rate of about 0.51.
        float left = mStartWaitTime - EventCenter.Self.mTimeEventManager.GetNowTime();
        if (left < 0)
        {
            left = 0;
        }
        SetText("count_down", ((int)left).ToString());
        SetRopeFirePos(left/60.0f);

        // Returns false once the deadline is reached, with the label at 0 and the rope empty.
        return left > 0f;
    }

    private void SetRopeFirePos(float posRate)
    {
        UISlider slider = GetComponentInChildren<UISlider>("rope");
        if (slider != null)
        {
            slider.value = posRate;
        }

        // The slider value and the fire's X both scale by the same rate, so the fire stays at the
        // rope's end.
        float newPosX = mRopeFirePosX * posRate;
        GameObject ropeFire = GetSub("rope_fire");
        if (ropeFire != null)
        {
            Vector3 originPos = ropeFire.transform.localPosition;
            ropeFire.transform.localPosition = new Vector3(newPosX, originPos.y, originPos.z);
        }
    }

    float mRopeFirePosX = 0f;

    Logic.tEvent mUpdateRequestInfoEvent;
    Logic.tEvent mUpdateWaitEvent;

    float mStartWaitTime = 0;
}
