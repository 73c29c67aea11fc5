/*
 * Maps button event names to handler classes through Logic.EventCenter so that a named click
 * builds the matching Logic.CEvent. Each handler's _DoEvent reads its inputs by key from the event
 * and opens or prepares a window. Actions that callers pass in run before the window is opened.
 * Init must run before any of these names is fired.
 */
using UnityEngine;
using System;

public class CommonButtonMethod
{
    public static void Init()
    {
        Logic.EventCenter.StaticRegister("Button_help_button", new Logic.DefineFactory<Button_help_button>());
        Logic.EventCenter.StaticRegister("Button_small_tips_button", new Logic.DefineFactory<Button_small_tips_button>());
        Logic.EventCenter.StaticRegister("Button_player_head_icon_button", new Logic.DefineFactory<Button_player_head_icon_button>());
        Logic.EventCenter.StaticRegister("Button_gain_way_button", new Logic.DefineFactory<Button_gain_way_button>());
        Logic.EventCenter.StaticRegister("Button_wear_equip_button", new Logic.DefineFactory<Button_wear_equip_button>());
        Logic.EventCenter.StaticRegister("Button_gain_way_guide_button", new Logic.DefineFactory<Button_gain_way_guide_button>());
        Logic.EventCenter.StaticRegister("Button_handbook_type_button", new Logic.DefineFactory<Button_handbook_type_button>());
        Logic.EventCenter.StaticRegister("Button_handbook_single_button", new Logic.DefineFactory<Button_handbook_single_button>());
        // The rank info button reuses the head icon handler, so it reads the same keys and opens
        // the same popup.
        Logic.EventCenter.StaticRegister("Button_rank_info_button", new Logic.DefineFactory<Button_player_head_icon_button>());
    }
}

class Button_help_button : Logic.CEvent
{
    public override bool _DoEvent()
    {
        var INDEX = (int)get("INDEX");
        // An index of zero is replaced with 1000, so a help button with no set index still opens
        // the help tip window.
        if(INDEX == 0)
            INDEX = 1000;
        
        UI.OpenWindow("HelpTipWindow", INDEX);
        return true;
    }
}

/// <summary>
/// Builds a PlayerBasicInfo from the event's values and opens the head click popup at the clicked
/// button's world position.
/// </summary>
class Button_player_head_icon_button : Logic.CEvent 
{
    public override bool _DoEvent()
    {
        GameObject clickGameObject = getObject("BUTTON") as GameObject;
        int profession = (int)get("PROFESSION");

        PlayerBasicInfo friendInfo = new PlayerBasicInfo();
        friendInfo.mID = (ulong)get("ID");
        friendInfo.mLevel = (int)get("LEVEL");
        friendInfo.mName = (string)get("PLAYER_NAME");
        friendInfo.mProfession = (CHAR_PROFESSION)profession;
        // Gender is not read from the event but derived from the profession.
        friendInfo.mGender = UICommon.GetGenderTypeByPrfession(friendInfo.mProfession);      
        friendInfo.mTeamID = (int)get("TEAM_ID");
        friendInfo.mOnLine = (bool)get("ON_LINE");
        friendInfo.mHead = (int)get("HEAD_INDEX");

        // The optional ACTION runs before the popup is opened.
        object action_obj = getObject("ACTION");
        if (action_obj != null)
        {
            var action = action_obj as System.Action;
            if (action != null)
                action();
        }

        tWindow window = UICommon.OpenClickHeadPopupListWindow(friendInfo, clickGameObject.transform.position);
        object close_call_back = getObject("CLOSE_ACTION");
        // The close action is attached only when one was given as a System.Action and the popup
        // window was returned.
        if (close_call_back != null)
        {
            var closeAction = close_call_back as System.Action;
            if (closeAction != null)
            {
                if (window != null)
                    window.mClickCloseCallBack = closeAction;            
            }
        }

        //强制检查玩家信息
        if (window != null)
        {
            bool is_force_check_info = (bool)get("FORCE_CHECK_INFO");
            window.set("FORCE_CHECK_INFO", is_force_check_info);
        }

        return true;
    }
}

class Button_gain_way_button : Logic.CEvent
{
    public override bool _DoEvent()
    {
        // The steps run in this order: ACTION, then fetch the window and attach CLOSE_CALL_BACK,
        // then ADD_ACTION, then open the window with DATA.
        var action = getObject("ACTION") as System.Action;
        if(action != null)
            action();

        var w = UI.GetWindow("GainWayWindow") as GainWayWindow;

        var cb = getObject("CLOSE_CALL_BACK") as System.Action;
        if (cb != null)
            w.mClickCloseCallBack = cb;

        var action2 = getObject("ADD_ACTION") as System.Action;
        if (action2 != null)
           action2();

        w.Open(getObject("DATA"));

        return true;
    }
}
