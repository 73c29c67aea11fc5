/*
 * Shows one lottery result. When the SLOT value read through get is 0, the item comes from stored
 * TYPE, INDEX and COUNT values and only a centered confirm button appears. Otherwise it comes from
 * the table passed in, a sound plays, and a repeat-draw button shows the slot's price. Pets get a
 * pet object, a star row and an ownership message; other items get an icon button with tips data.
 */
using Logic;
using UnityEngine;

public class LuckDrawSingleResultWindow : tWindow
{
    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);

        // Refresh runs with the same param after the base open and the tween animations have
        // started.
        Refresh(param);
    }

    public override void OnClose()
    {
        ClearPetObject();

        if (mClickCloseCallBack != null)
        {
            mClickCloseCallBack();
            // Cleared after invoking, so each assigned callback runs at most once.
            mClickCloseCallBack = null;
        }
    }

    public override bool Refresh(object param)
    {
        int livingSlot = (int)get("SLOT");
        bool bGetOne = (livingSlot == 0);
        int type = 0;
        int index = 0;
        int count = 1;
        if(!bGetOne)
        {
            DataTable.NiceTable table = (DataTable.NiceTable)param;
            if (table == null)
            {
                return false;
            }
            // Each record overwrites the values, so when there are several records the last one
            // enumerated is shown.
            foreach (DataTable.DataRecord record in table.GetAllRecord().Values)
            {
                type = (int)record["RESOURCE_TYPE"];
                index = (int)record["RESOURCE_ID"];
                count = (int)record["RESOURCE_COUNT"];
            }
            int onceLuckyDrawID = (int)DataCenter.mGlobalConfig.GetData("OnceLuckyDraw", "VALUE");
            Sound.PlayAudioInMainCamera(onceLuckyDrawID, "_OnceLuckyDrawResult");
        }
        else
        {
            type = (int)get("TYPE");
            index = (int)get("INDEX");
            count = (int)get("COUNT");
        }
        // Type stays 0 when the table has no records, and a stored TYPE of 0 is treated the same
        // way.
        if (type == 0)
        {
            LOG.logError("tabel is null");
            return false;
        }
        GameObject obj = GetSub("single_result");
        obj.SetActiveBetter(true);
        UILabel gainDes = GameCommon.FindComponent<UILabel>(obj, "gain_des");
        // Both optional elements start hidden and are re-enabled below only for pets.
        if (gainDes != null) { gainDes.gameObject.SetActiveBetter(false); }
        GameObject petPoint = GameCommon.FindObject(obj, "pet_point");
        if (petPoint != null) { petPoint.SetActiveBetter(false); }
        bool bPet = false;
        if(type == (int)RESOURCE_TYPE.RESOURCE_PET)
        {
            PetData petData = CharacterGameData.Self.mRolePetData.GetPetDataByIndex(index);
            if (petData == null)
            {
                LOG.logError("petData is null >>> " + index.ToString());
                return false;
            }
            // Checked before mbHave is set further down, so only a pet owned before this draw
            // shows the conversion message.
            if(petData.mbHave && gainDes != null)
            {
                gainDes.gameObject.SetActiveBetter(true);
                int pieceCount = (int)DataCenter.mGlobalConfig.GetData("PET_STAR_" + count.ToString(), "VALUE");
                gainDes.text = string.Format(GameCommon.Translate("已拥有该宠物,自动转化成碎片{0}个"),
                              pieceCount);
            }
            bPet = true;
            if(petPoint != null)
            {
                petPoint.SetActiveBetter(true);
                ClearPetObject();
                // The object id -570 is the same one ClearPetObject looks up, so any previous pet
                // object is removed before a new one is created.
                PetObject petObj = UICommon.CreatUIPetObject(index, 1, -570, petPoint, 0);
                UIGrid startGrid = GameCommon.FindComponent<UIGrid>(obj, "star_grid");
                startGrid.MaxCount = petData.mStar;
                float width = startGrid.GetChildList()[0].GetComponentInChildren<UISprite>().width / 2;
                Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(startGrid.transform);
                // Shifts the star row left by its half-width minus half a star sprite. For
                // example, extents.x 60 and sprite width 40 give x = -40, and a single star stays
                // at 0.
                startGrid.transform.localPosition = new Vector3(petData.mStar == 1 ? 0 : -(bounds.extents.x - width), 0, 0);
            }
            if (!bGetOne)
            {
                // Marks the pet as owned locally only for slot draws, then asks for a refresh of
                // the pet data.
                petData.mbHave = true;
                CharacterGameData.Self.mRolePetData.RefreshPetDataFromServer();
            }
        }
        UILabel name = GameCommon.FindComponent<UILabel>(obj, "name");
        UICommon.SetResName(name, type, index);
        GameObject tipsButtonObj = GameCommon.FindObject(obj, "small_tips_button");
        tipsButtonObj.SetActiveBetter(!bPet);
        if(!bPet)
        {
            GameCommon.GetButtonData(tipsButtonObj).set("TYPE", type);
            GameCommon.GetButtonData(tipsButtonObj).set("INDEX", index);
            UICommon.SetResFrameSprite(tipsButtonObj, "frame_icon", type, index, count);
            UICommon.SetResSprite(tipsButtonObj, "icon", type, index);
            GameCommon.SetUIText(tipsButtonObj, "num", count <= 1 ? string.Empty : count.ToString());
        }
        tipsButtonObj = GetSub("single_luck_draw_button");
        tipsButtonObj.SetActiveBetter(!bGetOne);
        if (!bGetOne)
        {
            GameCommon.SetAllLabelText(tipsButtonObj, GameCommon.Translate("再来一次"));
            int price = 0;
            RESOURCE_TYPE costIcon = RESOURCE_TYPE.RESOURCE_DIAMOND;
            // The slot value doubles as the draw kind; a kind outside the three cases keeps a
            // price of 0 and the diamond icon.
            eLuckDraw eType = (eLuckDraw)livingSlot;
            switch (eType)
            {
                case eLuckDraw.eGold:
                    price = (int)DataCenter.mGlobalConfig.GetData("LOTTERY_GOLD_PRICE", "VALUE");
                    costIcon = RESOURCE_TYPE.RESOURCE_GOLD;
                    break;
                case eLuckDraw.eDiamondEquip:
                    price = (int)DataCenter.mGlobalConfig.GetData("LOTTERY_EQUIP_PRICE", "VALUE");
                    break;
                case eLuckDraw.eDiamondPet:
                    price = (int)DataCenter.mGlobalConfig.GetData("LOTTERY_PET_PRICE", "VALUE");
                    break;
            }
            UICommon.SetResSprite(tipsButtonObj, "cost_icon", costIcon, 0);
            GameCommon.SetUIText(tipsButtonObj, "cost_num", price.ToString());
            GameCommon.GetButtonData(tipsButtonObj).set("SLOT", livingSlot);
            // The repeat button stores the slot and price in its button data so its click handler
            // can read them.
            GameCommon.GetButtonData(tipsButtonObj).set("PRICE", price);
        }
        GameObject closeButton = GetSub("close_button");
        Vector3 pos = closeButton.transform.localPosition;
        // On its own, the close button is centered; beside the repeat button it mirrors that
        // button's x. For example, a repeat button at 150 puts the close button at -150.
        closeButton.transform.localPosition = new Vector3(bGetOne ? 0 : -tipsButtonObj.transform.localPosition.x, pos.y, pos.z);
        GameCommon.SetAllLabelText(closeButton, GameCommon.Translate("确定"));
        return true;
    }

    private void ClearPetObject()
    {
        // Looks up the pet object by the fixed id used in Refresh, then removes it from the
        // manager before destroying it.
        PetObject petObj = ObjectManager.Self.GetObject(-570) as PetObject;
        if(petObj != null)
        {
            ObjectManager.Self.RemoveObject(petObj.mID);
            petObj.OnDestroy();
        }
    }
}
