/*
 * Shows the player's character after an occupation transfer: on open it plays a scale tween and
 * rebuilds the view from the current role data. Occupation and transfer level form one key. That
 * key picks the role model, the name sprite from the transfer table, and the attack, defence and
 * health figures from the character base table. If either table lacks the key, the error is logged
 * and the rest of the view stays unfilled.
 */
using System.Collections.Generic;
using UnityEngine;

public class OccupationTransferSuccessWindow : tWindow
{
    public OccupationTransferSuccessWindow() 
    { 
    }

    public override void Init()
    {
        base.Init();

        // The close button's event reaches OnCloseSmallWindow by its name as a string, so renaming
        // that method breaks closing.
        Logic.EventCenter.StaticRegister("Button_close_occupation_transfer_success_window", new WindowEventFactory(this, "OnCloseSmallWindow"));		// 关闭界面
    }

    public override void OnOpen()
    {
        PlayTweenScaleAnim(mWinPrefabName, true, null, null);
        Refresh(null);
    }

    #region 刷新界面
    public override bool Refresh(object param)
    {
        int occLevel = CharacterGameData.Self.mRoleBaseData.mOccupationLevel;
        int occ = CharacterGameData.Self.mRoleBaseData.mOccupation;
        // For example, occupation 3 at level 2 gives 302; the same key is looked up in both tables
        // below.
        int roleKey = occ * 100 + occLevel;     // key值 = 职业 * 100 + 进阶次数
        int rot = -540;
        GameObject pointObj = GetSub("role_point");
        UIPanel panel = NGUITools.FindInParents<UIPanel>(pointObj);
        // The model draws three sorting orders above its enclosing panel, and the rotation shifts
        // by level, so level 2 gives -542.
        RoleObject uiRole = UICommon.CreatUIRoleObject(roleKey, rot - occLevel, (RoleObject)Character.Self, pointObj, panel.sortingOrder + 3);
        uiRole.mMainObject.transform.localScale = Vector3.one * 120f;

        DataTable.DataRecord record = DataCenter.mOccupationTransfer.GetRecord(roleKey);
        if (record == null)
        {
            LOG.logError("OccupationTransfer DataRecord is null >>>" + roleKey);
            return false;
        }
        UISprite sprName = GetComponent<UISprite>("name_icon");
        if (sprName != null)
        {
            GameCommon.SetSprite(sprName.gameObject, (string) record["NAME_ATLAS"], (string) record["NAME_ICON"], false);
            sprName.MakePixelPerfect();
        }

        DataTable.DataRecord charRecord = DataCenter.mCharBase.GetRecord(roleKey);
        if (charRecord == null)
        {
            LOG.logError("CharBase DataRecord is null >>>" + roleKey);
            return false;
        }

        List<string> attrNames = new List<string>() {GameCommon.Translate("攻击"), GameCommon.Translate("防御"), GameCommon.Translate("生命")};
        List<int> attrValues = new List<int>() {(int) charRecord["ATT"], (int) charRecord["DEF"], (int) charRecord["MAX_HP"]};
        UIGrid grid = GetComponent<UIGrid>("attr_grid");
        // The grid is sized to the three attributes before its children are read, since the loop
        // indexes them by attribute position.
        grid.MaxCount = attrNames.Count;
        List<Transform> childs = grid.GetChildList();
        for (int i = 0; i < attrNames.Count; i++)
        {
            GameObject childObj = childs[i].gameObject;
            GameCommon.SetUIText(childObj, "attr_name", attrNames[i]);
            // An attack of 150 displays as "+150".
            GameCommon.SetUIText(childObj, "attr_num", (attrValues[i] >= 0 ? "+" : "-") + attrValues[i]);
        }
        
        return true;
    }
    #endregion

    // 关闭该窗口
    public void OnCloseSmallWindow(NiceData btnData)
    {
        Close();
    }
}
