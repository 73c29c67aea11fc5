/*
 * Shows the world boss damage ranking. On open it requests the list at once and registers
 * RequestDamageList with EventCenter for refreshing. Each reply is checked against the window
 * still being open. ShowDamageList then sorts the entries, fills in the player's own percentage
 * and up to seven grid rows, and sizes the background to the row count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WorldBossDamageListWindow : tWindow
{
    public override void OnOpen()
    {
        RequestDamageList(null);
        // The callback is referenced by its name string, so renaming RequestDamageList breaks this
        // registration.
        Logic.EventCenter.WaitUpdate(this, "RequestDamageList", null, 10f);
    }

    public bool RequestDamageList(object obj)
    {
        if (!IsOpen())
        {
            return false;
        }
        CS_RequestDamageList msg = Net.Start("CS_RequestDamageList") as CS_RequestDamageList;
        // Seven matches the row cap applied in ShowDamageList.
        msg.set("MAX_NUM", 7);
        msg.Start(delegate(Logic.tEvent resp)
        {
            // The reply can arrive after the window has closed, so the open check is repeated
            // here.
            if (!IsOpen())
            {
                return;
            }
            ERROR_CODE mResult = (ERROR_CODE)((int)resp.get("RESULT"));
            if (mResult == ERROR_CODE.ERROR_NONE)
            {
                ShowDamageList(resp);
            }
            else
            {
                UI.ShowTopMessage(mResult);
            }
        });
        return true;
    }

    void ShowDamageList(Logic.tEvent resp)
    {
        List<DamageInfo> damageList = new List<DamageInfo>();
        DataTable.NiceTable table = resp.getTable("DAMAGE_LIST");
        DataTable.DataRecord tmpRec;
        foreach (DataTable.DataRecord rec in table.GetAllRecord().Values)
        {
            tmpRec = rec;
            DamageInfo di = new DamageInfo();
            di.mDBID = (int)tmpRec["ID"];
            di.mLevel = (int)tmpRec["LEVEL"];
            di.mName = (string)tmpRec["NAME"];
            di.mOccupation = (int)tmpRec["OCCUPATION"];
            di.mHP = (int)tmpRec["HP"];
            damageList.Add(di);
        }
        // Sorting with UICommon.SordWorldBossDamageList happens before the top entries are taken.
        damageList.Sort(UICommon.SordWorldBossDamageList);

        int rankNum = Math.Min(damageList.Count, 7);

        // If SELF_HP is absent, the player's share stays 0.
        ulong selfHp = 0;
        if (resp.get("SELF_HP", out selfHp))
        {
            selfHp = (ulong)resp.get("SELF_HP");
        }
        float maxHp = (float)resp.get("MAX_HP");
        float temp = ((float)selfHp / maxHp) * 100;
        temp = Mathf.Clamp(temp, 0, 100);
        int tempInt = (int)temp;
        // Whole values print bare and others with two decimals: 250 of 1000 gives 25, and 1 of 3
        // gives 33.33.
        string percetage = tempInt == temp ? temp.ToString() : temp.ToString("f2");
        SetText("self_damage_info", string.Format(GameCommon.Translate("您共造成{0}%的伤害"), percetage));

        UIGrid grid = GetComponent<UIGrid>("damage_list");
        grid.MaxCount = rankNum;
        // Indexing below assumes the grid holds at least rankNum children once MaxCount is set.
        List<Transform> gridChildren = grid.GetChildList();

        for (int i = 0; i < rankNum; i++)
        {
            GameObject child = gridChildren[i].gameObject;
            DamageInfo damage = damageList[i];
            int rank = i + 1;
            // Ranks 1 to 3 show a ranking icon sprite and the first colour pair; later ranks show
            // text such as "4." and the second pair.
            bool isTop3 = rank < 4;
            string spriteName = "P3_phd_qs_1";
            if (rank == 2)
                spriteName = "P3_phd_qs_2";
            else if (rank == 3)
                spriteName = "P3_phd_qs_3";
            GameCommon.SetUIVisiable(child, !isTop3, "ranking_num");
            GameCommon.SetUIVisiable(child, isTop3, "ranking_icon");
            if (isTop3)
            {
                GameCommon.FindComponent<UISprite>(child, "ranking_icon").spriteName = spriteName;
            }
            else
            {
                GameCommon.SetUIText(child, "ranking_num", string.Format("{0}.", rank));
            }

            Color labelcolor = isTop3 ? new Color(0x7D / 255f, 0xF0 / 255f, 0x14 / 255f==1? 0x7D / 255f : 0x14 / 255f, 0xFF / 255f) : new Color(0xFF / 255f, 0xF0 / 255f, 0xFA / 255f, 0xFF / 255f);
            Color outlinecolor = isTop3 ? new Color(0x19 / 255f, 0x32 / 255f, 0x00 / 255f, 0xFF / 255f) : new Color(0x28 / 255f, 0x28 / 255f, 0x28 / 255f, 0xFF / 255f);

            UILabel tmpLabel = GameCommon.FindComponent<UILabel>(child, "name");
            tmpLabel.color = labelcolor;
            tmpLabel.effectStyle = UILabel.Effect.Outline;
            tmpLabel.effectColor = outlinecolor;
            tmpLabel.text = damage.mName;

            // Row percentages use the same whole-or-two-decimal formatting as the self value and
            // are not clamped to 100.
            temp = ((float)damage.mHP / maxHp) * 100;
            tempInt = (int)temp;
            percetage = tempInt == temp ? temp.ToString() : temp.ToString("f2");
            percetage += "%";

            tmpLabel = GameCommon.FindComponent<UILabel>(child, "damage_percent");
            tmpLabel.color = labelcolor;
            tmpLabel.effectStyle = UILabel.Effect.Outline;
            tmpLabel.effectColor = outlinecolor;
            tmpLabel.text = percetage;
        }

        UISprite bg = GetComponent<UISprite>("damage_bg");
        // The extra 50 units pad the grid: seven rows of 40-unit cells give 330.
        bg.height = (int)(grid.cellHeight * rankNum + 50f);
    }
}
