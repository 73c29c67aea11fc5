/*
 * Confirmation screen before a PVP fight. Open shows the chosen opponent from a PlayerInfo param
 * in "other_info" and the player's own data from PVPWindow.mMyPlayerData in "self_info". It then
 * slides both portraits in from the screen edges. Pressing start switches Update to a second pair
 * of movers that slide the portraits back out. When both movers finish, EnterPvp sends
 * CS_RequestStartPVP with the opponent's id and ranking, and OnResponsePVPStart shows any count or
 * error message.
 */
using UnityEngine;
using DataTable;
using Logic;

class PVPStartWindow : tWindow
{
    PlayerInfo mPlayerData = null;

    /// <summary>
    /// Slide-in movers used while mReverse is false.
    /// </summary>
    ValueOperate mLeftMove = new AddSpeedValue();
    ValueOperate mRightMove = new AddSpeedValue();

    /// <summary>
    /// Slide-out movers, started by OnClickStartPVP and used while mReverse is true.
    /// </summary>
    ValueOperate _mLeftMove = new AddSpeedValue();
    ValueOperate _mRightMove = new AddSpeedValue();

    /// <summary>
    /// Selects which mover pair Update drives. OnClose resets it so the next Open slides in again.
    /// </summary>
    bool mReverse = false;
    GameObject mLeftIcon = null;
    GameObject mRightIcon = null;
    public override void Init()
    {
        Net.Register("Button_pvp_start_button", new WindowEventFactory(this, "OnClickStartPVP"));

        // Responses to CS_RequestStartPVP are routed to OnResponsePVPStart.
        Net.Register("CS_RequestStartPVP", new WindowNetEventFactory(this, "OnResponsePVPStart", 0, true));
    }

    public override void Open(object param)
    {
        base.Open(param);

        // Without a PlayerInfo, the window stays open but is not filled and does not animate.
        mPlayerData = param as PlayerInfo;
        if (mPlayerData == null)
        {
            LOG.logError("No set player info data");
            return;
        }
        
        GameObject _self = GetSub("other_info");
        if (_self != null)
        {
            GameCommon.SetUIText(_self, "name", mPlayerData.name);
            GameCommon.SetUIText(_self, "level", "Lv." + mPlayerData.level.ToString());
            GameCommon.SetUIText(_self, "fighting_num", mPlayerData.fightPower.ToString());
            GameCommon.SetUIText(_self, "highest_rank", mPlayerData.maxRanking.ToString());
            GameCommon.SetUIText(_self, "occupation_name", UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)mPlayerData.occupation));
            int lv = 1;
            DataRecord rd = PVPScene.GetPVPLevelByRanking(mPlayerData.ranking,out lv);
            if (rd != null)
            {
                GameCommon.SetUISpriteEx(_self, "pvp_level_icon", (string)rd["RANK_ATLAS_NAME"], (string)rd["RANK_SPRITE_NAME"],false);
            }
        }

        GameObject _other = GetSub("self_info");
        if (_other != null)
        {
            GameCommon.SetUIText(_other, "name", PVPWindow.mMyPlayerData.name);
            GameCommon.SetUIText(_other, "level", "Lv." + PVPWindow.mMyPlayerData.level.ToString());
            GameCommon.SetUIText(_other, "fighting_num", PVPWindow.mMyPlayerData.fightPower.ToString());
            GameCommon.SetUIText(_other, "highest_rank", PVPWindow.mMyPlayerData.maxRanking.ToString());
            GameCommon.SetUIText(_other, "occupation_name", UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)PVPWindow.mMyPlayerData.occupation));
            int lv = 1;
            DataRecord rd = PVPScene.GetPVPLevelByRanking(PVPWindow.mMyPlayerData.ranking,out lv);
            if (rd != null)
            {
                GameCommon.SetUISpriteEx(_other, "pvp_level_icon", (string)rd["RANK_ATLAS_NAME"], (string)rd["RANK_SPRITE_NAME"],false);
            }
        }
        
        // The left portrait comes from the player's own character config, and the right one from
        // the CharBase record for the opponent's occupation.
        if (Character.Self.mConfigRecord != null)
            SetUISprite("left_player_icon", (string)Character.Self.mConfigRecord["PORTRAIT_ATLAS"], (string)Character.Self.mConfigRecord["PORTRAIT_ID"],true);
        DataRecord rollRecord = DataCenter.mCharBase.GetRecord((int)mPlayerData.occupation);
        if (rollRecord != null)
            SetUISprite("right_player_icon", (string)rollRecord["PORTRAIT_ATLAS"], (string)rollRecord["PORTRAIT_ID"],true);

        mLeftIcon = GetSub("left_player_icon");
        mRightIcon = GetSub("right_player_icon");

        // The left icon moves on x from -826 to -232 and the right from 826 to 229, each over 0.3
        // seconds.
        mLeftMove.Start(-826.0f, -232.0f, 0.3f);
        mRightMove.Start(826.0f, 229.0f, 0.3f);

        // Update writes to both icons without null checks, so it is started only when both exist.
        if (mLeftIcon != null && mRightIcon != null)
        {
            StartUpdate();
        }
	}

    /// <summary>
    /// Returns true while either active mover is still running. When both finish, the slide-in
    /// shows the effect and the slide-out calls EnterPvp. The y values stay fixed at 102 and 96.
    /// </summary>
    public override bool Update(float secondTime)
    {
        bool b = false;

        float l = 0;
        float r = 0;
        if (mReverse)
        {
            bool _b = false;
            _b = _mLeftMove.Update(secondTime, out l);
            bool _b0 = _mRightMove.Update(secondTime, out r);

            if (_b && _b0)
                EnterPvp();
            b = !_b || !_b0;
        }
        else
        {
            bool _b = false;
            _b = mLeftMove.Update(secondTime, out l);
            bool _b0 = mRightMove.Update(secondTime, out r);
            if (_b && _b0)
                VisibleEffect(true);
            b = !_b || !_b0;
        }

        mLeftIcon.transform.localPosition = new Vector3(l,102,0);
        mRightIcon.transform.localPosition = new Vector3(r, 96, 0);

        return b;
    }

    /// <summary>
    /// Runs the slide-in path in reverse. The fight request is sent only after the slide-out
    /// finishes, in Update.
    /// </summary>
    public void OnClickStartPVP(tNiceData d)
    {
        if (mPlayerData != null)
        {           
            mReverse = true;
            _mLeftMove.Start(-232.0f, -826.0f, 0.3f);
            _mRightMove.Start(229.0f, 826.0f , 0.3f);
            if (mLeftIcon != null && mRightIcon != null)
            {
                StartUpdate();
            }
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("先选择进攻玩家"));
        }
    }

    void EnterPvp()
    {
        tEvent evt = Net.StartEvent("CS_RequestStartPVP");
        evt.set("PLAYER_DBID", mPlayerData.id);
        evt.set("CHAR_RANKING", mPlayerData.ranking);
        evt.Start();
    }

    /// <summary>
    /// COUNT_ERROR is checked first; otherwise the ERROR text is shown only when the server sent
    /// one.
    /// </summary>
    public void OnResponsePVPStart(tEvent resp, tEvent request)
    {
        if ((bool)resp["COUNT_ERROR"])
        {
            UI.ShowTopMessage(GameCommon.Translate("PVP 可进入次数不够"));
        }
        else
        {
            string error = (string)resp["ERROR"];
            if (error != null)
            {
                UI.ShowTopMessage(error);
            }
        }
    }

    /// <summary>
    /// Hides the effect and resets the direction so a reopened window starts from the slide-in
    /// state.
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();

        VisibleEffect(false);

        mReverse = false;
    }

    void VisibleEffect(bool isVisible)
    {
        SetVisible("effect", isVisible);
    }
}
