/*
 * Lets the player choose or replace the enchantment attribute on one piece of equipment. Refresh
 * reads up to six attribute IDs for the equipment type from the slot table. It draws them on a
 * ring of icons with a rotating pointer at the current one and lists them in a selectable grid
 * with the diamond cost. The chosen attribute ID and the cost travel through button data: item
 * buttons write the ID onto the OK button, and the OK handler reads both back. Confirming sends an
 * attach request for a first enchantment or an alter request otherwise. On success it updates the
 * stored equipment data, closes the window, and notifies RoleCultivateWindow.
 */
using System.Collections.Generic;
using UnityEngine;
using DataTable;

public class ChangeEnchantmentWindow : tWindow
{
    /// <summary>
    /// Equipment shown while open, and the grid item whose select sprite was last turned on by a
    /// click. OnClose clears both.
    /// </summary>
    private EquipData mCurData;
    private GameObject mSelectObj;

    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_enchantment_single_attr_button", new WindowEventFactory(this, "EnchantmentSingleAttrButton"));
        Logic.EventCenter.StaticRegister("Button_enchantment_ok_button", new WindowEventFactory(this, "EnchantmentOkButton"));
    }

    public override void Open(object param)
    {
        // A non-EquipData param is logged and the window is not opened at all. Refresh casts param
        // directly and relies on this check.
        if (param.GetType() != typeof(EquipData))
        {
            LOG.logError("param.GetType must EquipData");
            return;
        }

        base.Open(param);

        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        Refresh(param);
    }

    public override void OnClose()
    {
        // Request callbacks in EnchantmentOkButton may run after this clears mCurData. That is why
        // they use the equipment ID and attribute ID captured in locals, not this field.
        this.mCurData = null;
        this.mSelectObj = null;
    }

    public override bool Refresh(object param)
    {
        mCurData = (EquipData)param;
        UICommon.SetResSprite(mGameObjUI, "icon", RESOURCE_TYPE.RESOURCE_EQUIP, mCurData.mIndex);
        UICommon.SetResFrameSprite(mGameObjUI, "frame_icon", RESOURCE_TYPE.RESOURCE_EQUIP, mCurData.mIndex);

        List<DataRecord> attrRecords = new List<DataRecord>();
        // The slot row is looked up by the equipment's mType. Its columns ATTM_1 to ATTM_6 hold
        // attribute IDs, where 0 means an empty slot.
        DataRecord slotRecord = DataCenter.mAttachMagicSlots.GetRecord(mCurData.mType);      //附魔装备类型表
        if (slotRecord != null)
        {
            int selectIndex = 0;
            List<int> attrIDs = new List<int>();
            GameObject iconRoot = GetSub("equip_attr_icon_grid");
            // Slot i reads column "ATTM_i" and the child named i under the icon grid. A zero ID
            // hides that icon, and an ID with no AttachMagics row is logged and skipped. Either
            // way it is left out of attrRecords.
            for (int i = 1; i < 7; i++)
            {
                GameObject iconObj = GameCommon.FindObject(iconRoot, i.ToString());
                int attrID = (int)slotRecord["ATTM_" + i.ToString()];
                iconObj.SetActiveBetter(attrID != 0);
                if (attrID == 0)
                    continue;

                DataRecord attrRecord = GetAttachMagicRecord(attrID);
                if (attrRecord == null)
                {
                    LOG.logError("AttachMagics DataRecord is null");
                    continue;
                }

                attrRecords.Add(attrRecord);
                GameCommon.SetUISprite(iconObj, "icon", (string)attrRecord["ATLAS"], (string)attrRecord["DARK_ICON"]);

                //当前附魔ID高亮
                bool isHighlight = mCurData.mEnchantmentID == attrID;
                // selectIndex keeps the 1-based slot of the current enchantment. If the same ID
                // sat in two slots, the later slot would win.
                GameCommon.SetUIVisiable(iconObj, "light_icon", isHighlight);
                if (isHighlight)
                {
                    GameCommon.SetUISprite(iconObj, "light_icon", (string)attrRecord["ATLAS"], (string)attrRecord["LIGHT_ICON"]);
                    selectIndex = i;
                }
            }

            //附魔指针
            GameObject pointerObj = GetSub("pointer");
            // Each slot is 60 degrees apart, so the pointer angle is -60 × (slot - 1). Slot 1
            // gives 0 and slot 4 gives -180. The pointer is hidden when no slot holds the current
            // ID.
            pointerObj.SetActiveBetter(selectIndex != 0);
            if (selectIndex != 0)
            {
                pointerObj.transform.localEulerAngles = new Vector3(0, 0, -60 * (selectIndex - 1));
            }
        }
        else
        {
            Debug.LogError("AttachMagicSlots DataRecord is null >>> " + mCurData.mType);
        }
        SetVisible("change_title", (mCurData.mEnchantmentID > 0));
        SetVisible("title", (mCurData.mEnchantmentID <= 0));

        // The grid holds one item per attribute that was found, in slot order. Item i shows
        // attrRecords[i], and the name and description are prefixed with the record's NAME_COLOR
        // string.
        int count = attrRecords.Count;
        UIGrid attrGrid = this.GetComponent<UIGrid>("grid");
        attrGrid.MaxCount = count; 
        List<Transform> objList = attrGrid.GetChildList();
        for (int i = 0; i < count; i++)
        {
            GameObject obj = objList[i].gameObject;
            DataRecord record = attrRecords[i];
            GameCommon.SetUISprite(obj, "icon", (string)record["ATLAS"], (string)record["LIGHT_ICON"]);
            string nameColor = (string)record["NAME_COLOR"];
            GameCommon.SetUIText(obj, "attr_name", nameColor + (string)record["ATTM_NAME"]);
            GameCommon.SetUIText(obj, "attr_des", nameColor + (string)record["DES"]);

            int attrID = (int)record["ATTM_ID"];
            bool isSelect = mCurData.mEnchantmentID == attrID;
            UISprite selectSp = GameCommon.FindComponent<UISprite>(obj, "select_sprite");
            UICommon.SetUISpriteGrayState(selectSp, isSelect);
            selectSp.gameObject.SetActiveBetter(isSelect);
            // Each item's button carries its attribute ID and its own GameObject.
            // EnchantmentSingleAttrButton uses the object to move the select sprite and the ID to
            // set up the OK button.
            GameCommon.GetButtonData(obj, "enchantment_single_attr_button").set("ID", attrID);
            GameCommon.GetButtonData(obj, "enchantment_single_attr_button").set("PARENT", obj);
        }

        //花费
        int cost = 0;
        // An equipment piece that already has an enchantment pays the change price, and an
        // unenchanted one pays the first-time price. Both come from the global config "VALUE"
        // column.
        if (mCurData.mEnchantmentID > 0)
        {   //重新附魔
            cost = (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_CHANGE_COST", "VALUE");
        }
        else
        {   //第一次附魔
            cost = (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_ORIGINAL_COST", "VALUE");
        }
        bool enough = UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, cost);
        UILabel costLabel = this.GetComponent<UILabel>("cost_num");
        if (costLabel != null)
        {
            // The cost is drawn in RGB (255, 210, 60) when the diamonds suffice and in the
            // "[ff0000]" tag colour otherwise. The check here has no fourth argument, unlike the
            // one made on confirm.
            string color = enough ? GameCommon.GetStrColorByRGB(255, 210, 60) : "[ff0000]";
            costLabel.text = color + cost.ToString();
        }

        GameObject okButton = GetSub("enchantment_ok_button");
        // The OK button starts with the current enchantment ID. EnchantmentOkButton rejects that
        // ID, as well as any ID of 0 or less, so pressing OK before choosing another attribute
        // only shows the "choose an attribute first" message.
        GameCommon.GetButtonData(okButton).set("ID", mCurData.mEnchantmentID);
        GameCommon.GetButtonData(okButton).set("COST", cost);
        return true;
    }

    private DataRecord GetAttachMagicRecord(int id)
    {
        // Linear scan of all AttachMagics rows for a matching ATTM_ID. It returns the first match,
        // or null if none matches.
        foreach (DataRecord record in DataCenter.mAttachMagics.GetAllRecord().Values)
        {
            if ((int)record["ATTM_ID"] == id)
            {
                return record;
            }
        }
        return null;
    }

    private void ShowSelectInfo(GameObject obj)
    {
        // Hides the sprite on the previously clicked item before showing it on the new one. A null
        // obj only hides and keeps the old reference.
        if (mSelectObj != null)
        {
            GameCommon.SetUIVisiable(mSelectObj, false, "select_sprite");
        }
        if (obj != null)
        {
            mSelectObj = obj;
            GameCommon.SetUIVisiable(mSelectObj, true, "select_sprite");
        }
    }

    public void EnchantmentSingleAttrButton(NiceData data)
    {
        int id = (int)data.get("ID");
        // Clicking the current attribute or an ID of 0 or less changes nothing. Any other ID is
        // written to the OK button's data, while the COST stored by Refresh stays as it was.
        if (id <= 0 || id == mCurData.mEnchantmentID)
            return;

        GameObject parentObj = data.getObject("PARENT") as GameObject;
        this.ShowSelectInfo(parentObj);
        SetButtonData("enchantment_ok_button", "ID", id);
    }

    public void EnchantmentOkButton(NiceData data)
    {
        int id = (int)data.get("ID");
        // Both the ID and the cost come from the OK button's data rather than from fields. The
        // diamond check is repeated with the extra true argument, and the handler returns when it
        // fails.
        if (id <= 0 || id == mCurData.mEnchantmentID)
        {
            UI.ShowTopMessage(GameCommon.Translate("请先选择一种属性"));
            return;
        }
        int cost = (int)data.get("COST");
        bool enough = UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, cost, true);
        if (!enough)
            return;

        if (mCurData.mEnchantmentID > 0)
        {   //附魔属性更换
            // The equipment ID is captured in a local before the request. The callback then works
            // even if OnClose has already cleared mCurData.
            int equipID = mCurData.mID;
            NetRequest req = Net.StartEvent("CS_EquipAttachMagicAlter") as NetRequest;
            req.set("EQUIP_ID", equipID);
            req.set("ATTM_ID", id);
            req.Start((resp) =>
            {
                // A RESULT of 1 means success. Any other value is cast to ERROR_CODE and shown. On
                // success the stored copy is looked up again by ID before mEnchantmentID is set.
                int result = (int)resp["RESULT"];
                if (result == 1)
                {
                    EquipData equipData = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(equipID);
                    if (equipData != null)
                    {
                        equipData.mEnchantmentID = id;
                    }
                    UI.ShowTopMessage(GameCommon.Translate("附魔属性更换成功"));

                    if (this.IsOpen())
                    {
                        PlayTweenScaleAnim(mWinPrefabName, false, null, delegate()
                        {
                            Close();
                        });
                    }

                    // RoleCultivateWindow is told about the change only if it is open, whether or
                    // not this window was still open to close.
                    RoleCultivateWindow winObj = UI.GetWindow("RoleCultivateWindow") as RoleCultivateWindow;
                    if (winObj != null && winObj.IsOpen())
                    {
                        winObj.EnchantmentChangeSuccess(equipID);
                    }
                }
                else
                {
                    UI.ShowTopMessage((ERROR_CODE)result);
                }
            });
        }
        else
        {   //附魔
            // Same flow as the alter branch, but sends "CS_EquipAttachMagic" for an equipment
            // piece with no enchantment yet.
            int equipID = mCurData.mID;
            NetRequest req = Net.StartEvent("CS_EquipAttachMagic") as NetRequest;
            req.set("EQUIP_ID", equipID);
            req.set("ATTM_ID", id);
            req.Start((resp) =>
            {
                int result = (int)resp["RESULT"];
                if (result == 1)
                {
                    EquipData equipData = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(equipID);
                    if (equipData != null)
                    {
                        equipData.mEnchantmentID = id;
                    }
                    UI.ShowTopMessage(GameCommon.Translate("附魔属性选择成功"));

                    if (this.IsOpen())
                    {
                        PlayTweenScaleAnim(mWinPrefabName, false, null, delegate()
                        {
                            Close();
                        });
                    }

                    RoleCultivateWindow winObj = UI.GetWindow("RoleCultivateWindow") as RoleCultivateWindow;
                    if (winObj != null && winObj.IsOpen())
                    {
                        winObj.EnchantmentChangeSuccess(equipID);
                    }
                }
                else
                {
                    UI.ShowTopMessage((ERROR_CODE)result);
                }
            });
        }
    }
}
