/*
 * Checks that the equipment in EQUIP_DATA suits the player's gender and occupation, then sends
 * CS_UseEquip with the item's ID and the calling window's name. A failed check shows a message and
 * returns false without sending anything.
 */
using UnityEngine;
using Logic;

//查看羽翼tips界面按钮事件
class Button_wear_equip_button : Logic.CEvent
{

    public Button_wear_equip_button()
    {
    }

    public override bool _DoEvent()
    {

        EquipData kEquipData = getObject("EQUIP_DATA") as EquipData;

        //判断性别
        int iGender = (int)(kEquipData.mConfigRecord["GENDER"]);
        // Gender 3 passes for any player; any other value must equal the player's own gender.
        if (iGender != 3 && iGender != CharacterGameData.Self.mRoleBaseData.mGender)
        {
            UI.ShowTopMessage(GameCommon.Translate("性别不符"));
            return false;
        }

        //判断职业
        int iOccupation = (int)kEquipData.mConfigRecord["OCCUPATION"];
        if (iOccupation != 4 && //4是通用
            iOccupation != CharacterGameData.Self.mRoleBaseData.mOccupation)
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_INVALID_OCCUPATION);
            return false;
        }

        // EQUIP is sent as the negation of isEquip: mUseSlot 0 sends EQUIP true, any other slot
        // sends false.
        bool isEquip = true;
        if(kEquipData.mUseSlot  == 0){
            isEquip = false;
        }

        tEvent kUseEquipEvent = Net.StartEvent("CS_UseEquip");
        kUseEquipEvent.set("EQUIP",!isEquip);
        kUseEquipEvent.set("DBID",kEquipData.mID);
        kUseEquipEvent.set("WINDOW_NAME",get("WINDOW_NAME").ToString());
        kUseEquipEvent.Start();

        return true;
    }

  


}
