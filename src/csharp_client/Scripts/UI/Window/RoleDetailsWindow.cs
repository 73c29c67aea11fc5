/*
 * Handles server replies for putting gems into and taking gems out of an equipment item. On
 * success, each handler updates the cached gem list of that item and reports the result to the
 * cultivation window. Both handlers take the outcome from the reply, but take the equipment id,
 * slot and gem id from their own request fields, so those must be set before sending. The details
 * window builds ordered label/value maps from an attribute array and copies them row by row into
 * two grids.
 */
using System.Collections.Generic;
using UnityEngine;

internal class CS_EquipmentInsetGem : tNetEvent
{
    public CS_EquipmentInsetGem()
    {
    }

    /// <summary>
    /// A failed result only shows a top message and leaves the cached equipment untouched.
    /// </summary>
    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        var result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            var id = (int)this.get("EQUIP_DBID");
            var equip = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(id);
            if (equip != null)
            {
                var slot = (int)this.get("SLOT");
                var gem_id = (int)this.get("GEM_ID");
                // SLOT is one-based: slot 1 writes mGemIDlist[0], and slot 3 writes index 2.
                equip.mGemIDlist[slot - 1] = gem_id;
            }

            // The window is notified after success even when the equipment id is not in the local
            // cache.
            UI.RunActive("RoleCultivateWindow", "GemInsetResult", true);
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}


internal class CS_EquipmentUnloadGem : tNetEvent
{
    public CS_EquipmentUnloadGem()
    {
    }

    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        var result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            var slot = (int)this.get("SLOT");
            var id = (int)this.get("EQUIP_DBID");
            var equip = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(id);
            // A positive SLOT clears that one-based entry, a negative SLOT clears every socket,
            // and zero clears nothing but still reports the result.
            if (slot > 0)
            {
                equip.mGemIDlist[slot - 1] = 0;
            }
            if (slot < 0)
            {
                for (var i = 0; i < equip.mGemIDlist.Count; i++)
                {
                    var gemId = equip.mGemIDlist[i];
                    // Entries already zero or negative are skipped, so only sockets holding a gem
                    // are reset.
                    if (gemId > 0)
                    {
                        equip.mGemIDlist[i] = 0;
                    }
                }
            }

            UI.RunActive("RoleCultivateWindow", "GemUnloadResult", true);
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}


//-------------------------------
// 人物详情窗口
//-------------------------------
public class RoleDetailsWindow : tWindow
{
    public RoleDetailsWindow()
    {
    }

    public override void Open(object param)
    {
        base.Open(param);

        {
            // 界面弹出特效

            PlayTweenAlphaAnim("black_background", true);
            PlayTweenScaleAnim(mWinPrefabName, true);
        }

        // Any other parameter type leaves the window showing only its opening animation, with no
        // attribute data.
        if (param.GetType() == typeof(BaseAttributeData))
        {
            var mData = param as BaseAttributeData;

            var att_attr = new Dictionary<string, string>();
            // The mBaseAttr indexes are fixed per attribute and not sequential; the array needs at
            // least 28 entries because index 27 is the highest read.
            att_attr.Add(GameCommon.Translate("攻击"), mData.mBaseAttr[1].ToString());
            att_attr.Add(GameCommon.Translate("无视防御攻击"), mData.mBaseAttr[7].ToString());
            // Percentage values get a "%" suffix by concatenation, so a value of 15 shows as
            // "15%".
            att_attr.Add(GameCommon.Translate("命中率"), mData.mBaseAttr[5] + "%");
            att_attr.Add(GameCommon.Translate("暴击率"), mData.mBaseAttr[4] + "%");
            att_attr.Add(GameCommon.Translate("暴击伤害"), mData.mBaseAttr[8] + "%");
            // Blank spacer rows need distinct keys because Dictionary.Add throws on a duplicate
            // key, hence string.Empty here, " " later, and "  " in the defence table.
            att_attr.Add(string.Empty, string.Empty);

            att_attr.Add(GameCommon.Translate("伤害增强"), mData.mBaseAttr[16] + "%");
            att_attr.Add(GameCommon.Translate("攻击速度"), mData.mBaseAttr[12].ToString());
            att_attr.Add(GameCommon.Translate("防御穿透"), mData.mBaseAttr[9] + "%");
            att_attr.Add(GameCommon.Translate("移动速度"), mData.mBaseAttr[11].ToString());
            att_attr.Add(" ", string.Empty);

            att_attr.Add(GameCommon.Translate("火属性攻击"), mData.mBaseAttr[20].ToString());
            att_attr.Add(GameCommon.Translate("冰属性攻击"), mData.mBaseAttr[21].ToString());
            att_attr.Add(GameCommon.Translate("电属性攻击"), mData.mBaseAttr[22].ToString());
            att_attr.Add(GameCommon.Translate("暗属性攻击"), mData.mBaseAttr[23].ToString());

            var def_attr = new Dictionary<string, string>();
            def_attr.Add(GameCommon.Translate("生命"), mData.mBaseAttr[3].ToString());
            def_attr.Add(GameCommon.Translate("防御"), mData.mBaseAttr[2].ToString());
            def_attr.Add(GameCommon.Translate("闪避率"), mData.mBaseAttr[6] + "%");
            def_attr.Add(GameCommon.Translate("暴击抵抗"), mData.mBaseAttr[18] + "%");
            def_attr.Add(string.Empty, string.Empty);

            def_attr.Add(" ", string.Empty);
            def_attr.Add(GameCommon.Translate("伤害减免百分比"), mData.mBaseAttr[14] + "%");
            def_attr.Add(GameCommon.Translate("伤害减免固定值"), mData.mBaseAttr[13].ToString());
            def_attr.Add(GameCommon.Translate("硬直"), mData.mBaseAttr[19].ToString());
            def_attr.Add(GameCommon.Translate("跳跃高度"), mData.mBaseAttr[17].ToString());
            def_attr.Add("  ", string.Empty);

            def_attr.Add(GameCommon.Translate("火属性防御"), mData.mBaseAttr[24].ToString());
            def_attr.Add(GameCommon.Translate("冰属性防御"), mData.mBaseAttr[25].ToString());
            def_attr.Add(GameCommon.Translate("电属性防御"), mData.mBaseAttr[26].ToString());
            def_attr.Add(GameCommon.Translate("暗属性防御"), mData.mBaseAttr[27].ToString());

            SetText("att_text", GameCommon.Translate("攻击属性"));
            SetText("def_text", GameCommon.Translate("防御属性"));

            var att_grid = this.GetComponent<UIGrid>("att_grid");
            // MaxCount is set to the entry count before the children are read, and the loop
            // indexes the child list with its own counter, so the grid must hold at least as many
            // children as there are entries.
            att_grid.MaxCount = att_attr.Count;
            var att_grid_item_list = att_grid.GetChildList();
            int localCount = 0;
            foreach (var item in att_attr)
            {
                var attr_item = att_grid_item_list[localCount].gameObject;
                // The row's own UILabel takes the attribute name, and its "num" element takes the
                // value.
                var key = attr_item.GetComponent<UILabel>();
                key.text = item.Key;
                GameCommon.SetUIText(attr_item, "num", item.Value);
                localCount++;
            }

            var def_grid = this.GetComponent<UIGrid>("def_grid");
            // Filled the same way as the attack grid, with a separate counter starting at zero.
            def_grid.MaxCount = def_attr.Count;
            var def_grid_item_list = def_grid.GetChildList();
            int localCount2 = 0;
            foreach (var item in def_attr)
            {
                var attr_item = def_grid_item_list[localCount2].gameObject;
                var key = attr_item.GetComponent<UILabel>();
                key.text = item.Key;
                GameCommon.SetUIText(attr_item, "num", item.Value);
                localCount2++;
            }
        }
    }
}
