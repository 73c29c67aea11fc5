/*
 * Lays out the records of a draw-result table in the first ten slots of a grid, one at a time and
 * 0.2 seconds apart, using a coroutine. When a pet or an equip with quality level 20 or more comes
 * up, the coroutine opens a single-result popup and then stops all coroutines. Closing that popup
 * starts the coroutine again with bShowAgain, which skips every record up to mShowStartPos and
 * carries on from the next one. Closing the window stays disabled until the tenth slot is handled.
 * OnClose resets the shared state.
 */
using System.Collections;
using System.Collections.Generic;
using DataTable;
using Logic;
using UnityEngine;

public class LuckDrawResultWindow : tWindow
{
    /// <summary>
    /// Index of the last record that opened a popup; resumed runs skip every record at or before
    /// it. Refresh sets it to -1 so record 0 is shown.
    /// </summary>
    private int mShowStartPos = 0;
    private DataTable.NiceTable mTable = null;
    /// <summary>
    /// Set once a drawn pet was not already owned. It mutes the per-slot sound for later slots and
    /// triggers a pet refresh from the server when all ten slots are done.
    /// </summary>
    private bool mbGainPet = false;

    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);

        Refresh(param);
    }

    public override void OnClose()
    {
        mbGainPet = false;
        mShowStartPos = 0;
        mTable = null;

        this.StopAllCoroutine();
    }

    public override bool Refresh(object param)
    {
        // A null param makes this return false without starting the coroutine.
        mTable = (NiceTable)param;
        if (mTable == null) { return false; }
        mShowStartPos = -1;
        // Both the close button and the background click-close stay off while the results play in.
        ActivationCloseFunc(false);
        this.StartCoroutine(RefreshGainResult());
        return true;
    }

    IEnumerator RefreshGainResult(bool bShowAgain = false)
    {
        UIGrid grid = GetComponent<UIGrid>("grid");
        // Only the first run clears the slots; a resumed run keeps the slots it has already
        // filled.
        if (!bShowAgain)
        {
            grid.MaxCount = 10;
        }
        List<Transform> childTrans = grid.GetChildList();
        if (!bShowAgain)
        {
            foreach (Transform trans in childTrans)
            {
                GameCommon.SetUIVisiable(trans.gameObject, false, "small_tips_button");
                GameCommon.SetUIVisiable(trans.gameObject, true, "empty");
            }
        }
        int pos = 0;
        foreach (DataTable.DataRecord record in mTable.GetAllRecord().Values)
        {
            // Example: a popup at record 3 sets mShowStartPos to 3, so on resume records 0 to 3
            // are skipped and record 4 is shown next.
            if(pos <= mShowStartPos) 
            {
                ++pos;
                continue;
            }
            // On the first run record 0 appears without a delay. On a resumed run mShowStartPos is
            // at least 0, so every record waits 0.2 seconds.
            if(pos > mShowStartPos && pos >= 1)
            {
                yield return new WaitForSeconds(0.2f);
            }
            GameObject obj = childTrans[pos].gameObject;

            int type = (int)record["RESOURCE_TYPE"];
            int index = (int)record["RESOURCE_ID"];
            int count = (int)record["RESOURCE_COUNT"];

            GameCommon.SetUIVisiable(obj, true, "small_tips_button");
            GameCommon.SetUIVisiable(obj, false, "empty");

            bool bShowPet = false;
            if (type == (int)RESOURCE_TYPE.RESOURCE_PET) 
            {
                PetData petData = CharacterGameData.Self.mRolePetData.GetPetDataByIndex(index);
                // A pet with no data is logged and skipped, but it still counts toward the ten
                // slots.
                if (petData == null)
                {
                    LOG.logError("petData is null >>> " + index.ToString());
                    ++pos;
                    if (pos >= 10)
                    {
                        ActivationCloseFunc(true);
                        if (mbGainPet) { CharacterGameData.Self.mRolePetData.RefreshPetDataFromServer(); }
                        break;
                    }
                    continue;
                }
                // This guard lets each record open its popup only once, even when the loop passes
                // it again.
                if (mShowStartPos < pos)
                {
                    mShowStartPos = pos;
                    bShowPet = true;
                    tWindow w = UI.GetWindow("LuckDrawSingleResultWindow");
                    if (w != null)
                    {
                        w.set("SLOT", 0);
                        w.set("TYPE", type);
                        w.set("INDEX", index);
                        w.set("COUNT", count);
                        w.mClickCloseCallBack = () =>
                        {
                            this.StartCoroutine(RefreshGainResult(true));
                        };
                        w.Open(true);
                    }
                    int luckDrawGetPetID = (int)DataCenter.mGlobalConfig.GetData("LuckyDrawGetPet", "VALUE");
                    Sound.PlayAudioInMainCamera(luckDrawGetPetID, "_LuckyDrawGetPet");
                }
                // An already-owned pet turns into its PATCH item, with the amount read from
                // PET_STAR_<count>; for example, count 3 reads PET_STAR_3. A pet that is not owned
                // is marked as owned here, so a duplicate later in the same draw is converted.
                if (petData.mbHave)
                {
                    type = (int)RESOURCE_TYPE.RESOURCE_ITEM;
                    index = (int)DataCenter.mPetConfig.GetData(petData.mIndex, "PATCH");
                    count = (int)DataCenter.mGlobalConfig.GetData("PET_STAR_" + count.ToString(), "VALUE");
                }
                else
                {
                    petData.mbHave = true;
                    mbGainPet = true;
                }
            }

            bool isOrangeEquip = false;
            if (type == (int)RESOURCE_TYPE.RESOURCE_EQUIP)
            {
                if (DataCenter.mEquipConfig.GetData(index, "QUALITY_LEVEL").Int() >= 20 && mShowStartPos < pos)
                {
                    mShowStartPos = pos;
                    isOrangeEquip = true;
                    tWindow w = UI.GetWindow("LuckDrawSingleResultWindow");
                    if (w != null)
                    {
                        w.set("SLOT", 0);
                        w.set("TYPE", type);
                        w.set("INDEX", index);
                        w.set("COUNT", 1);
                        w.mClickCloseCallBack = () =>
                        {
                            this.StartCoroutine(RefreshGainResult(true));
                        };
                        w.Open(true);
                    }
                    int luckDrawGetOrangeID = (int)DataCenter.mGlobalConfig.GetData("LuckyDrawGetOrange", "VALUE");
                    Sound.PlayAudioInMainCamera(luckDrawGetOrangeID, "_LuckyDrawGetOrange");
                }
            }

            GameObject buttonObj = GameCommon.FindObject(obj, "small_tips_button");
            GameCommon.GetButtonData(buttonObj).set("TYPE", type);
            GameCommon.GetButtonData(buttonObj).set("INDEX", index);

            bool bIsPet = type == (int)RESOURCE_TYPE.RESOURCE_PET;
            // Example: pet index 12 gives icon resource 1201.
            int iconIndex = bIsPet ? index * 100 + 1 : index;// 宠物的ID*100为资源ID
            UICommon.SetResSprite(buttonObj, "icon", type, iconIndex);
            GameCommon.SetUIText(buttonObj, "num", (count <= 1 || bIsPet) ? string.Empty : count.ToString());

            if(bIsPet)
            {
                // For pets, a count above 2 gives quality 7 for the frame and name; otherwise 6.
                int pzip = count > 2 ? 7 : 6;
                UICommon.SetResFrameSpriteWithQuality(buttonObj, "frame_icon", pzip, false);
                UICommon.SetLabelWithQuality(buttonObj, "name", UICommon.GetResourceName(type, index), pzip);
            }
            else
            {
                UICommon.SetResFrameSprite(buttonObj, "frame_icon", type, iconIndex, count);
                UILabel name = GameCommon.FindComponent<UILabel>(obj, "name");
                UICommon.SetResName(name, type, iconIndex);
            }
            // The ordinary draw sound is skipped once a new pet has been gained or when this slot
            // is an orange equip, since those play their own sounds.
            if (!mbGainPet && !isOrangeEquip)
            {
                int tenLuckyDrawID = (int)DataCenter.mGlobalConfig.GetData("TenLuckyDraw", "VALUE");
                Sound.PlayAudioInMainCamera(tenLuckyDrawID, "_TenLuckyDrawResult");
            }
            if (bShowPet)
            {
                // The coroutine waits one frame and then stops itself before pos is incremented.
                // The popup's close callback resumes from the record after mShowStartPos.
                yield return 0;
                this.StopAllCoroutine();
            }
            if (isOrangeEquip)
            {
                yield return 0;
                this.StopAllCoroutine();
            }
            ++pos;
            // After the tenth slot, closing is turned back on and any newly gained pets are
            // refreshed from the server.
            if (pos >= 10)
            {
                ActivationCloseFunc(true);
                if (mbGainPet) { CharacterGameData.Self.mRolePetData.RefreshPetDataFromServer(); }
                break;
            }
        }
    }

    private void ActivationCloseFunc(bool enabled)
    {
        // Turns on or off both the close button's visibility and the click-to-close on the black
        // background.
        SetVisible(enabled, "close_button");
        UIButtonClose closeFunc = GetComponent<UIButtonClose>("black_background");
        closeFunc.enabled = enabled;
    }
}
