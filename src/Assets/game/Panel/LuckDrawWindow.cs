/*
 * Drives the lucky-draw panel, which has three slots: one paid in gold and two paid in diamonds.
 * When the panel opens it fetches lottery data from the server, stores it in CharacterGameData,
 * and then fills every slot's prices, free-draw state and guaranteed-reward counter. Each draw
 * button carries its slot and price as button data, and the click handlers read those values back.
 * A handler checks cost and free state, then sends CS_RequestLottery. RequestLuckDrawResult
 * applies the reply: it stores the new data, redraws that one slot and opens the single or
 * ten-draw result window.
 */
using System;
using System.Collections.Generic;
using DataTable;
using UnityEngine;
using Logic;

public class LuckDrawWindow : tWindow
{
    private static Action<bool> sDealCallBack = null;
    public LuckDrawWindow()
    {

    }

    /// <summary>
    /// Each string passed to WindowEventFactory matches the name of a public handler method further
    /// down. Both request types are registered here because OnOpen and the click handlers start
    /// them by name.
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_single_luck_draw_button", new WindowEventFactory(this, "SingleLuckDrawButton"));
        EventCenter.StaticRegister("Button_ten_luck_draw_button", new WindowEventFactory(this, "TenLuckDrawButton"));
        EventCenter.StaticRegister("Button_luck_draw_handbook_button", new WindowEventFactory(this, "LuckDrawHandbookButton"));

        Net.Register("CS_RequestLottery", new DefineFactory<NetRequest>());
        Net.Register("CS_RequestLotteryData", new DefineFactory<NetRequest>());
    }

    /// <summary>
    /// The close button is wired before the open animations start.
    /// </summary>
    public override void OnOpen()
    {
        CloseWinButton();

        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);

        // The reply arrives asynchronously, so the window can already be closed by then. The data
        // is still stored, but the UI is redrawn only while the window is open.
        NetRequest req = Net.StartEvent("CS_RequestLotteryData") as NetRequest;
        req.Start((resp) => {
            NiceTable first_data = resp.getTable("LOTTERY_DATA");
            CharacterGameData.Self.mRoleLuckDrawData.SetLuckDrawData(first_data);    
            if(IsOpen())
            {
               Refresh(null); 
            }  
        }); 
    }

    /// <summary>
    /// The close button first plays the scale animation in reverse and only closes the window when
    /// it finishes. mClickCloseCallBack runs at most once per assignment because it is cleared
    /// right after being invoked.
    /// </summary>
    private void CloseWinButton()
    {
        var close = GetComponent<UIButtonClose>("close_luck_draw_window_button");
        if(close != null)
        {
            close.mCloseHandle = () => {
                PlayTweenScaleAnim(mWinPrefabName, false, null, ()=>
                {
                    if(mClickCloseCallBack != null)
                    {
                        mClickCloseCallBack();
                        mClickCloseCallBack = null;
                    }
                    Close();
                });
            }; 
        }
    }

    /// <summary>
    /// Grid child i is slot i + 1, capped at three children. A slot with no LuckDrawData is left
    /// untouched. The SLOT and PRICE values written onto each button are exactly what
    /// SingleLuckDrawButton and TenLuckDrawButton read back, so a stale Refresh means the handlers
    /// use stale prices.
    /// </summary>
    public override bool Refresh(object param)
    {
        UIGrid uigrid = GetComponent<UIGrid>("grid");
        uigrid.MaxCount = 3;
        List<Transform> childs = uigrid.GetChildList();        
        for(int i = 0; i < childs.Count; i++)
        {
            int slot = i + 1;

            bool bGold = slot == 1;

            LuckDrawData data = CharacterGameData.Self.mRoleLuckDrawData.GetDataBySlot(slot);

            if(data == null)
            {
                continue;
            }
            
            GameObject item = childs[i].gameObject;                
            
            // Only the pet slot can be locked. The gold and equipment slots always keep the green
            // outline.
            bool bOpenFunction = true;
            int single_cost = 0;
            RESOURCE_TYPE costType = RESOURCE_TYPE.RESOURCE_DIAMOND;
            switch((eLuckDraw)slot)
            {
                case eLuckDraw.eGold:
                    single_cost = (int)DataCenter.mGlobalConfig.GetData("LOTTERY_GOLD_PRICE", "VALUE");
                    costType = RESOURCE_TYPE.RESOURCE_GOLD;
                    break;
                case eLuckDraw.eDiamondEquip:
                    single_cost = (int)DataCenter.mGlobalConfig.GetData("LOTTERY_EQUIP_PRICE", "VALUE");
                    break;
                case eLuckDraw.eDiamondPet:
                    single_cost = (int)DataCenter.mGlobalConfig.GetData("LOTTERY_PET_PRICE", "VALUE");
                    bOpenFunction = OpenFunction.FunctionIsOpen(eFunctionIndex.eLuckDrawPet);
                    break;
            }

            // The ten-draw price is ten single draws times the discount rate, truncated to an int.
            // For example, a single price of 100 gives 900, and a single price of 15 gives 135
            // (from 135.0).
            float lixax = single_cost * 10 * GetTenDiscountRate();
            int ten_cost = (int)lixax;

            UICommon.SetResSprite(item, "single_cost_icon", costType);
            GameCommon.SetUIText(item, "ten_cost_num", ten_cost.ToString());
            UICommon.SetResSprite(item, "ten_cost_icon", costType);

            eButtonLabelOutlineColor outlineColor = bOpenFunction? eButtonLabelOutlineColor.eGreen : eButtonLabelOutlineColor.eGray;
            
            GameObject bt = GameCommon.FindObject(item, "single_luck_draw_button");
            if(bt != null)
            {
                GameCommon.SetAllLabelText(bt, GameCommon.Translate("单抽"));
                GameCommon.GetButtonData(bt).set("SLOT", slot);
                GameCommon.GetButtonData(bt).set("PRICE", single_cost);
                UICommon.SetButtonInfo(bt, outlineColor);
            }

            bt = GameCommon.FindObject(item, "ten_luck_draw_button");
            if(bt != null)
            {
                GameCommon.SetAllLabelText(bt, GameCommon.Translate("十连抽"));
                GameCommon.GetButtonData(bt).set("SLOT", slot);
                GameCommon.GetButtonData(bt).set("PRICE", ten_cost);
                UICommon.SetButtonInfo(bt, outlineColor);
            }

            bt = GameCommon.FindObject(item, "luck_draw_handbook_button");
            if(bt != null)
            {
                GameCommon.GetButtonData(bt).set("SLOT", slot);
            }  

            RefreshLuckDrawInfo(slot);   
        }  

        return true;
    }

    /// <summary>
    /// Takes an object because it also serves as the countdown callback built below with the slot
    /// as its argument. Any argument that is not a boxed int is ignored.
    /// </summary>
    public void RefreshLuckDrawInfo(object param)
    {
        if(param.GetType() != typeof(int))
        {
            return;
        }

        int slot = (int)param;

        bool bGold = slot == 1;
        LuckDrawData data = CharacterGameData.Self.mRoleLuckDrawData.GetDataBySlot(slot);
        if(data == null)
        {
            return;
        }  
        
        
        UIGrid uigrid = GetComponent<UIGrid>("grid");
        List<Transform> childs = uigrid.GetChildList();
        // The slot is 1-based, so slot 3 needs at least three grid children and maps to childs[2].
        if(slot > childs.Count)
        {
            return;
        }   
            
        GameObject item = childs[slot - 1].gameObject;   
        if(item == null)
        {
            return;
        }
        int goldDaily = GetGoldDailyMaxCount();
        int overtime = data.GetOverTime();
        // A draw is free once server time has passed the slot's overtime. The gold slot must also
        // still have daily free uses left.
        bool bFree = CommonParam.NowServerTime() > overtime;
        if(bGold)
        {
            bFree = bFree && data.mDailyCount < goldDaily;
        }
        
        string strFreeText = string.Empty;
            
        // Both info blocks are hidden first, and only the one that fits the current state is shown
        // again below.
        GameCommon.SetUIVisiable(item, false, "time_info", "free_info");
        bool trueFalse = bFree;
        // On slot 3 the red point also requires the pet lottery function to be open. The free text
        // itself does not depend on that.
        if(slot == 3)
        {
            trueFalse = bFree && OpenFunction.FunctionIsOpen(eFunctionIndex.eLuckDrawPet);
        }
        GameCommon.SetUIVisiable(item, "red_point", trueFalse);
        if(bFree)
        {    
            if(bGold)
            {
                string strcolor = GameCommon.GetStrColorByRGB(115, 250, 30);
                // The remaining count is the daily maximum minus today's uses. For example, a
                // maximum of 5 with 2 used shows 3 out of 5.
                strFreeText = string.Format(GameCommon.Translate("今日免费{0}{1}/{2}[-]次"), strcolor, goldDaily - data.mDailyCount, goldDaily);
            }
            else
            {
                strFreeText = GameCommon.Translate("免费");
            }

        }            
        else if(bGold && data.mDailyCount >= goldDaily)
        {
            strFreeText = GameCommon.Translate("[ff0000]今日剩余免费次数0/5");
        }
        else
        {
            // When the draw is not yet free, a countdown to overtime is shown. When it expires it
            // calls this method again with the same slot, so the slot flips to its free state
            // without a full Refresh.
            GameCommon.SetUIVisiable(item, true, "time_info");
            GameCommon.SetUIText(item, "time_text", GameCommon.Translate("后    免费"));
            SetCountdownTime(item, "time_info", overtime, new CallBack(this, "RefreshLuckDrawInfo", slot));
        }

        if(strFreeText != string.Empty)
        {
            GameCommon.SetUIVisiable(item, true, "free_info");
            GameCommon.SetUIText(item, "free_info", strFreeText);
        }


        // The reward counter cycles every ten draws, and 9 - iRet draws remain before the
        // guaranteed one. For example, a total of 23 gives iRet 3, so 6 remain. When iRet is 9,
        // the text says the current draw is the guaranteed one instead.
        int iRet = data.mTotalCount % 10;

        string str_color = GameCommon.GetStrColorByRGB(255,30,95);       
        string str1 = str_color + (9 - iRet).ToString() + "[-]";

        // The gold slot and the diamond slots use different tints for the plain parts of the text.
        string str_color2 = bGold? GameCommon.GetStrColorByRGB(220,230,255) : GameCommon.GetStrColorByRGB(245,220,255);

        string content = string.Empty;
        switch((eLuckDraw)slot)
        {
            case eLuckDraw.eGold:
                if(iRet == 9)
                {
                    content = string.Format(GameCommon.Translate("{0}本次抽奖必出[-]{1}蓝装"), str_color2, UICommon.GetStrColorByQuality(QUALITY_TYPE.BLUE));
                }
                else
                {
                    content = string.Format(GameCommon.Translate("{0}再抽[-]{1}{2}次必出[-]{3}蓝装"), str_color2, str1, str_color2, UICommon.GetStrColorByQuality(QUALITY_TYPE.BLUE)); 
                }                
                break;
            case eLuckDraw.eDiamondEquip:
                if(iRet == 9)
                {
                    content = string.Format(GameCommon.Translate("{0}本次抽奖必出[-]{1}橙装"), str_color2, UICommon.GetStrColorByQuality(QUALITY_TYPE.ORANGE));
                }
                else
                {
                    content = string.Format(GameCommon.Translate("{0}再抽[-]{1}{2}次必出[-]{3}橙装"), str_color2, str1, str_color2, UICommon.GetStrColorByQuality(QUALITY_TYPE.ORANGE)); 
                }                
                break;
            case eLuckDraw.eDiamondPet:
                if(iRet == 9)
                {
                    content = string.Format(GameCommon.Translate("{0}本次抽奖必出[-]{1}宠物"), str_color2, UICommon.GetStrColorByQuality(QUALITY_TYPE.ORANGE));
                }
                else
                {
                    content = string.Format(GameCommon.Translate("{0}再抽[-]{1}{2}次必出[-]{3}宠物"), str_color2, str1, str_color2, UICommon.GetStrColorByQuality(QUALITY_TYPE.ORANGE)); 
                }                
                break;
        }
        GameCommon.SetUIText(item, "gain_des", content);
        int single_cost = 0;
        switch((eLuckDraw)slot)
        {
            case eLuckDraw.eGold:
                single_cost = (int)DataCenter.mGlobalConfig.GetData("LOTTERY_GOLD_PRICE", "VALUE");
                break;
            case eLuckDraw.eDiamondEquip:
                single_cost = (int)DataCenter.mGlobalConfig.GetData("LOTTERY_EQUIP_PRICE", "VALUE");
                break;
            case eLuckDraw.eDiamondPet:
                single_cost = (int)DataCenter.mGlobalConfig.GetData("LOTTERY_PET_PRICE", "VALUE");
                break;
        }
        // A free draw shows the free label in place of the single price.
        GameCommon.SetUIText(item, "single_cost_num", bFree? GameCommon.Translate("免费") : single_cost.ToString());
    }
    
    /// <summary>
    /// Reads the daily free-draw limit for the gold slot from the role's lucky-draw data.
    /// </summary>
    private int GetGoldDailyMaxCount()
    {
        return CharacterGameData.Self.mRoleLuckDrawData.GetGoldDailyMaxCount();
    }

    /// <summary>
    /// A fixed 10% discount that Refresh applies to the ten-draw price.
    /// </summary>
    private float GetTenDiscountRate()
    {
        return 0.9f;
    }

    /// <summary>
    /// Shared reply handler for both draw buttons. The slot is captured by the request closure, not
    /// read from the reply.
    /// </summary>
    public void RequestLuckDrawResult(Logic.tEvent respEvent, int slot)
    {
        if(respEvent == null)
        {
            return;
        }
        
        respEvent.Dump();

        // Any result other than ERROR_NONE only shows the error as a top message.
        ERROR_CODE ret = (ERROR_CODE)(int)respEvent.get("RESULT");                            
        if(ret == ERROR_CODE.ERROR_NONE)
        {
            NiceTable get_data = respEvent.getTable("LOTTERY_DATA");
            if(get_data != null)
            { 
                // Lottery data is stored before the window-open check, so counters stay current
                // even if the panel has already closed.
                CharacterGameData.Self.mRoleLuckDrawData.SetLuckDrawData(get_data); 
            }

            // Lets the main window update its lucky-draw icon from the new data.
            MainWindow mainWin = UI.GetWindow("MainWindow") as MainWindow;
            if(mainWin != null && mainWin.IsOpen())
            {
                mainWin.LuckDrawNewIcon(null);
            }

            if(!IsOpen())
            { return;}

            RefreshLuckDrawInfo(slot);

            NiceTable table = respEvent.getTable("RESULT_TABLE");

            if(table != null)
            {
                // A table with exactly one record opens the single-result window. Any other count
                // opens the multi-result window.
                bool single = (table.GetRecordCount() == 1);
                string openName = single ? "LuckDrawSingleResultWindow" : "LuckDrawResultWindow";
                var win = UI.GetWindow(openName);
                if(win != null)
                {
                    // An already open result window is closed first, so Open runs again with the
                    // new table and slot.
                    if(win.IsOpen())
                    {
                        win.Close();
                    } 
                    win.set("SLOT", slot);
                    win.Open(table);
                }                          
            }
        }
        else
        {
            UI.ShowTopMessage(ret);
        }
    }

    /// <summary>
    /// The pet slot first goes through the function-open check, which handles its own message and
    /// stops here if the function is locked.
    /// </summary>
    public void SingleLuckDrawButton(NiceData data)
    {
        int slot = (int)data.get("SLOT"); 
        if(slot == (int)eLuckDraw.eDiamondPet)
        {
            if(!OpenFunction.FunctionMessage(eFunctionIndex.eLuckDrawPet))
            {
                return;
            }
        }
        int cost_price = (int)data.get("PRICE");
        bool bGold = slot == (int)eLuckDraw.eGold;

        LuckDrawData luck_data = CharacterGameData.Self.mRoleLuckDrawData.GetDataBySlot(slot);
        if(luck_data == null)
        {return;}
        int goldDaily = GetGoldDailyMaxCount();
        int overtime = luck_data.GetOverTime();
        // Free state is recomputed from live data rather than trusted from the button, since the
        // countdown may have ended since the last redraw.
        bool bFree = CommonParam.NowServerTime() > overtime;
        if(bGold)
        {
            bFree = bFree && luck_data.mDailyCount < goldDaily;
        }
        // The cost check, and its shortage prompts, is skipped entirely when the draw is free.
        if(!bFree && !EnoughCost(bGold, cost_price))
        { return ;}
        
        // Closes any earlier single result so it does not stay stacked over the new draw.
        UI.CloseWindow("LuckDrawSingleResultWindow", true);

        int clickEffectID = (int)DataCenter.mGlobalConfig.GetData("OnceLuckyDraw", "VALUE");
        Sound.PlayAudioInMainCamera((int)clickEffectID, "_OnceLuckyDraw");

        NetRequest req = Net.StartEvent("CS_RequestLottery") as NetRequest;

        // The server is told whether this draw should use the free chance. INDEX is the slot and
        // 10_ROUND marks a ten-draw.
        req.set("FREE", bFree);
        req.set("INDEX", slot);
        req.set("10_ROUND", false);        

        req.Start((respEvt) => {
            RequestLuckDrawResult(respEvt, slot);         
        });  
    }

    /// <summary>
    /// Ten-draws never use the free chance, so the cost is always checked, using the discounted
    /// price stored on the button.
    /// </summary>
    public void TenLuckDrawButton(NiceData data)
    {
        int slot = (int)data.get("SLOT");   
        if(slot == (int)eLuckDraw.eDiamondPet)
        {
            if(!OpenFunction.FunctionMessage(eFunctionIndex.eLuckDrawPet))
            {
                return;
            }
        } 
        int cost_price = (int)data.get("PRICE");
        bool bGold = slot == (int)eLuckDraw.eGold;

        if(!EnoughCost(bGold, cost_price))
        { return;}

        int clickEffectID = (int)DataCenter.mGlobalConfig.GetData("TenLuckyDraw", "VALUE");
        Sound.PlayAudioInMainCamera((int)clickEffectID, "_TenLuckyDraw");

        NetRequest req = Net.StartEvent("CS_RequestLottery") as NetRequest;

        req.set("FREE", false);
        req.set("INDEX", slot);
        req.set("10_ROUND", true);        

        req.Start((respEvt) => {
            RequestLuckDrawResult(respEvt, slot);         
        }); 
    }

    /// <summary>
    /// Returns false when the player cannot pay. Before that, it either opens the gold acquisition
    /// window or shows the diamond shortage message, so callers only need to stop.
    /// </summary>
    bool EnoughCost(bool bGold, int costPrice)
    {                                                 
        if(bGold)
        { 
            if(!UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_GOLD, 0, costPrice, true))
            {
                GainWayWindow win = UI.GetWindow("GainWayWindow") as GainWayWindow;
                if(win != null)
                {
                    // When the acquisition window reports back, true reopens this lucky-draw
                    // window and false closes it.
                    win.mCallBack = (lhs) =>
                    {
                        if(lhs)
                        {
                            UI.OpenWindow("LuckDrawWindow");
                        }
                        else
                        {
                            UI.CloseWindow("LuckDrawWindow", true);
                        }
                    };

                    win.InitWindowPosition(Vector3.zero);
                    ResourceData data = new ResourceData();
                    data.meType = RESOURCE_TYPE.RESOURCE_GOLD;       
                    win.Open(data);
                }                         
                
                return false; 
            }
        }
        else if(!UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, costPrice, false))
        {
            UI.ShowUnenoughDiamondMessage();                       
            return false;  
        }

        return true;
    }

    /// <summary>
    /// The handbook window is told which lottery to show by casting the button's slot to eLuckDraw,
    /// then opened.
    /// </summary>
    public void LuckDrawHandbookButton(NiceData data)
    {
        int slot = (int)data.get("SLOT");
        eLuckDraw meLuckDraw = (eLuckDraw)slot;

        LuckDrawHandbookWindow win = UI.GetWindow("LuckDrawHandbookWindow") as LuckDrawHandbookWindow;   
        if(win != null)
        {
            win.meLuckDraw = meLuckDraw;
            win.Open(true);
        }
    }
}
