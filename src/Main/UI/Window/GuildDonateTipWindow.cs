/*
 * Confirms a fragment request chosen in GuildDonateSelectWindow. Refresh reads ITEM_INDEX,
 * EQUIP_INDEX and PET_INDEX, which are set before opening, then shows the request limit from
 * global config, the fragment icon and how many fragments are owned. For equipment it also opens
 * an equipment or fashion tips window beside it, remembered in mFrangmentTipsWindow so OnClose can
 * close it. The OK button checks the role's FRAGMENT_ASK_QUOTA and, if any remains, sends the
 * request for mItemIndex.
 */
using UnityEngine;
using Logic;
using DataTable;


public class GuildDonateTipWindow : tWindow
{
    /// <summary>
    /// Name of the side window opened for equipment; it stays empty for pets, so OnClose has
    /// nothing to close then.
    /// </summary>
    private string mFrangmentTipsWindow = string.Empty;
    private int mItemIndex;

    public override void Init()
    {
        EventCenter.StaticRegister("Button_donate_tip_ok_button", new WindowEventFactory(this, "DonateTipOkButton"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background", true, null, null);
        PlayTweenScaleAnim(mWinPrefabName, true, null, null);
        // The position is reset because ShowEquipInfoByFrangment shifts this window right when it
        // opens a side window.
        mGameObjUI.transform.localPosition = Vector3.zero;

        Refresh(null);
    }

    public override bool Refresh(object param)
    {
        mItemIndex = (int)get("ITEM_INDEX");
        int equipIndex = (int)get("EQUIP_INDEX");
        int petIndex = (int)get("PET_INDEX");

        // The default of 1 is kept when the equipment record is missing.
        int maxCount = 1;
        if (equipIndex > 0)
        {
            DataRecord record = DataCenter.mEquipConfig.GetRecord(equipIndex);
            if (record != null)
            {
                int qua = (int)record["QUALITY"];
                int type = (int)record["TYPE"];
                // Weapons use the weapon limits and everything else uses the defense limits;
                // ORANGE quality takes the _1 key and any other quality takes the _2 key.
                if (type == (int)EQUIP_LOCATION.EQUIP_WEAPON)
                {
                    if (qua == (int)QUALITY_TYPE.ORANGE)
                    {
                        maxCount = (int)DataCenter.mGlobalConfig.GetData("GUILD_REQUEST_COUNT_WEAPON_1", "VALUE");
                    }
                    else
                    {
                        maxCount = (int)DataCenter.mGlobalConfig.GetData("GUILD_REQUEST_COUNT_WEAPON_2", "VALUE");
                    }
                }
                else
                {
                    if (qua == (int)QUALITY_TYPE.ORANGE)
                    {
                        maxCount = (int)DataCenter.mGlobalConfig.GetData("GUILD_REQUEST_COUNT_DEFENSE_1", "VALUE");
                    }
                    else
                    {
                        maxCount = (int)DataCenter.mGlobalConfig.GetData("GUILD_REQUEST_COUNT_DEFENSE_2", "VALUE");
                    }
                }
            }

            ShowEquipInfoByFrangment();
        }
        else
        {
            maxCount = (int)DataCenter.mGlobalConfig.GetData("GUILD_REQUEST_COUNT_PET", "VALUE");
        }
        // The same positive-EQUIP_INDEX test as above picks the equipment or pet wording and the
        // source of the needed count.
        bool isEquip = equipIndex > 0;
        string str = string.Format(GameCommon.Translate("本次{0}碎片请求有效时间至次日凌晨4点最多可获得碎片{1}个"), isEquip ? GameCommon.Translate("装备") : GameCommon.Translate("宠物"), maxCount);
        SetText("text", str);

        UICommon.SetResSprite(mGameObjUI, "icon", RESOURCE_TYPE.RESOURCE_ITEM, mItemIndex);
        UICommon.SetResFrameSprite(mGameObjUI, "frame_icon", RESOURCE_TYPE.RESOURCE_ITEM, mItemIndex, -1);

        int count = CharacterGameData.Self.mRoleItemData.GetItemCountByID(mItemIndex);
        int totalCount = 0;
        if (isEquip)
        {
            totalCount = (int)DataCenter.mEquipComposition.GetData(equipIndex, "ITEM_NUM");
            UICommon.SetResName(mGameObjUI, "name", RESOURCE_TYPE.RESOURCE_EQUIP, equipIndex);
        }
        else
        {
            PetData petData = CharacterGameData.Self.mRolePetData.GetPetDataByIndex(petIndex);
            totalCount = petData.GetNeedFragmentCount();
            UICommon.SetResName(mGameObjUI, "name", RESOURCE_TYPE.RESOURCE_PET, petIndex);
        }
        SetText("num_info", string.Format(GameCommon.Translate("已拥有: {0}/{1}"), count, totalCount));
        return true;
    }

    public override void OnClose()
    {
        if (!string.IsNullOrEmpty(mFrangmentTipsWindow))
        {
            UI.CloseWindow(mFrangmentTipsWindow, true);
            mFrangmentTipsWindow = string.Empty;
        }
        mItemIndex = 0;
    }

    private void ShowEquipInfoByFrangment()
    {
        // Finds the composition record by fragment item index rather than by EQUIP_INDEX, and the
        // first match wins.
        DataRecord record = GetComposeRecord();
        if (record == null)
        {
            return;
        }
        int index = (int)record["EQUIP_INDEX"];
        EquipData data = InitEquipDataByIndex(index);

        mFrangmentTipsWindow = "FrangmentEquipTipsWindow";
        // Jewelry is shown in the fashion tips window, and every other equipment type in the
        // equipment tips window.
        if (data.IsThisType(eEquipType.eJewelry))
        {
            mFrangmentTipsWindow = "FrangmentFashionTipsWindow";
        }

        tWindow win = UI.OpenWindow(mFrangmentTipsWindow, data);
        // Places the tips window left at -100 and this window right at 180 so both are visible
        // side by side.
        win.mGameObjUI.transform.localPosition = new Vector3(-100, 0, 0);
        mGameObjUI.transform.localPosition = new Vector3(180, 0, 0);
    }

    private DataRecord GetComposeRecord()
    {
        foreach (var kvp in DataCenter.mEquipComposition.GetAllRecord())
        {
            if ((int)kvp.Value["ITEM_INDEX"] == mItemIndex)
            {
                return kvp.Value;
            }
        }
        LOG.logError("EquipComposition DataRecord is null >>> " + mItemIndex.ToString());
        return null;
    }

    private EquipData InitEquipDataByIndex(int index)
    {
        EquipData data = new EquipData(index);
        return data;
    }

    //碎片请求
    public void DonateTipOkButton(NiceData data)
    {
        //先判断今日捐赠请求次数
        if (CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.FRAGMENT_ASK_QUOTA) <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("今日捐赠请求次数已用完,请明天再来"));
        }
        else
        {
            // This window starts its closing tween right after sending. The callback repeats the
            // close only if the window is still open, then updates an open fragment window and
            // closes the select window.
            RoleGuildData.RequestAskFragment(mItemIndex, (ERROR_CODE error, tEvent rsp) =>
            {
                if (IsOpen())
                {
                    PlayTweenScaleAnim(mWinPrefabName, false,null,new EventDelegate.Callback(() => 
                    {
                        Close();
                    }));
                }
                GuildDonateFrangmentWindow win = UI.GetWindow("GuildDonateFrangmentWindow") as GuildDonateFrangmentWindow;
                if (win != null && win.IsOpen())
                {
                    win.AddSelfDonateRequest();
                }
                //关闭装备选择界面或者宠物选择界面
                UI.CloseWindow("GuildDonateSelectWindow", true);
            });
            PlayTweenScaleAnim(mWinPrefabName, false, null, new EventDelegate.Callback(() =>
            {
                Close();
            }));
        }
    }
}
