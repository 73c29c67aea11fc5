/*
 * Links one bag slot's equipment data to its UI node and toggles that node's onekey_effect child:
 * SetInfo hides it, and OneKeySellAnim shows it for one second through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 表示Player背包中的一个物品格子。
/// </summary>
public class EquipSlot
{
    //装备绑定的信息
    public EquipData mData;
    //绑定到此格子的结点
    public GameObject mObj;

    public EquipSlot()
    {

    }

    public void SetInfo()
    {
        GameCommon.SetUIVisiable(mObj, "onekey_effect", false);
    }

    public void OneKeySellAnim()
    {
        mObj.StartCoroutine(OneKeySellAnima());
    }

    IEnumerator OneKeySellAnima()
    {
        GameCommon.SetUIVisiable(mObj, "onekey_effect", true);
        // The effect is hidden again after one second of scaled game time.
        yield return new WaitForSeconds(1.0f);
        GameCommon.SetUIVisiable(mObj, "onekey_effect", false);
    }

    public void Selected()
    {
    }

    public void UnSelected()
    {
    }
}
