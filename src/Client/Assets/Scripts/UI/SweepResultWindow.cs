/*
 * Shows the result of a sweep: one animated row per sweep round listing up to five gains, plus a
 * pair of extra rewards. Open relabels the two repeat buttons, plays a sound and passes the
 * response event to Refresh. Refresh fills the extra rewards directly and starts a coroutine that
 * builds the rounds. Rows start off screen and slide into place one after another. When a target
 * resource was stored in the window data, its slot is marked in each round. If that target is an
 * equipment or pet fragment, the slot shows an owned/needed count as it stood at that round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;

public class SweepResultWindow : tWindow
{
    public override void Open(object param)
    {
        base.Open(param);

        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);

        //--【再扫一次】
        SetAllLabels(GetSub("sweep_again_button"), GameCommon.Translate("再扫一次"));
        //--【再扫五次】
        SetAllLabels(GetSub("sweeps_again_button"), GameCommon.Translate("再扫五次"));

        // The sound id comes from the global config, so the sound can change without code edits.
        PlaySound();

        Refresh(param);
    }

    public override void OnClose()
    {
        // Stops the row coroutine so it does not keep changing rows and starting tweens after the
        // window has closed.
        tWindowExtend.StopAllCoroutine(this);
    }

    public override bool Refresh(object param = null)
    {
        // The param must be the sweep response event. Anything else leaves the window unfilled and
        // returns false.
        tEvent respEvt = param as tEvent;
        if (respEvt == null)
            return false;

        // The rounds are built in a coroutine, while the extra rewards below are set at once in
        // the same frame.
        tWindowExtend.StartCoroutine(this, RefreshGainItem(respEvt));

        int sceneId = respEvt.get("CUR_SCENE");
        DataRecord sceneRecord = DataCenter.mSceneConfig.GetRecord(sceneId);
        // A missing scene record stops Refresh before the extra rewards are filled. The coroutine
        // has already started by then.
        if (sceneRecord == null)
        {
            LOG.logError("SceneConfig DataRecord is null >>> " + sceneId);
            return false;
        }

        // Only suffixes 1 and 2 are read, matching the extra_award_1 and extra_award_2 objects. A
        // missing object is skipped.
        for (int i = 1; i < 3; i++)
        {
            int type = respEvt.get("AW_TYPE_" + i);
            int index = respEvt.get("AW_INDEX_" + i);
            int num = respEvt.get("AW_NUM_" + i);
            GameObject itemObj = GetSub("extra_award_" + i);
            if (itemObj != null)
            {
                UICommon.SetResSprite(itemObj, "icon", type, index);
                GameCommon.SetUIText(itemObj, "count", num.ToString());
            }
        }
        SetText("extra_award_text", GameCommon.Translate("额外奖励:"));

        return true;
    }

    private IEnumerator RefreshGainItem(tEvent respEvt)
    {
        int targetType, targetIndex;
        // The target is consumed: once read, each key is reset to 0, so a later sweep without a
        // new target marks nothing.
        if (get("TARGET_TYPE", out targetType))
            set("TARGET_TYPE", 0);
        if (get("TARGET_INDEX", out targetIndex))
            set("TARGET_INDEX", 0);

        UIGrid timesGrid = GetComponent<UIGrid>("sweep_times_grid");

        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(timesGrid.gameObject);
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }

        int count = respEvt.get("COUNT");
        timesGrid.MaxCount = count;

        List<Transform> childTrans = timesGrid.GetChildList();

        float cellHeight = timesGrid.cellHeight;

        // Waits a frame so the grid's children from the MaxCount change exist and are laid out
        // before they are moved.
        yield return new WaitForEndOfFrame();

        foreach (Transform trans in childTrans)
        {
            Vector3 originPos = trans.localPosition;
            // Every row is pushed down to y = -500 so that the tweens at the end slide it up into
            // place.
            trans.localPosition = new Vector3(originPos.x, -500f, originPos.z);
        }

        int totalTargetCount = 0;
        // Keyed by round index. Rounds with no AWARD_i table get no entry, so the later loops skip
        // them.
        Dictionary<int, List<DataTable.DataRecord>> serverDataDic = new Dictionary<int, List<DataTable.DataRecord>>();
        for (int i = 0; i < count; i++)
        {
            DataTable.NiceTable table = respEvt.getTable("AWARD_" + i);
            if (table == null)
                continue;

            int itemCount = 0;
            List<DataTable.DataRecord> recordList = new List<DataTable.DataRecord>();
            foreach (DataTable.DataRecord record in table.GetAllRecord().Values)
            {
                // Only the first five records of a round are kept, which matches the five slots of
                // each gain grid. The same records feed the target total.
                if (itemCount >= 5)
                    continue;

                int type = record["RESOURCE_TYPE"];
                int index = record["RESOURCE_ID"];

                bool isTargetData = (type == targetType && index == targetIndex);
                if (isTargetData)
                {
                    //则添加之
                    int resourceCount = record["RESOURCE_COUNT"];
                    totalTargetCount += resourceCount;
                }

                recordList.Add(record);
                itemCount++;
            }

            serverDataDic.Add(i, recordList);
        }

        int haveGainCount = 0;
        // For each kept item, stores how much of the target is still to come after it. For
        // example, with 2 of the target in round 0 and 3 in round 1, the total is 5. Round 0's
        // target item stores 3 and round 1's stores 0.
        Dictionary<int, List<int>> surplusCountDic = new Dictionary<int, List<int>>();
        for (int couldsweepTimes = 0; couldsweepTimes < count; couldsweepTimes++)
        {
            if (!serverDataDic.ContainsKey(couldsweepTimes))
                continue;

            List<DataTable.DataRecord> list = serverDataDic[couldsweepTimes];
            List<int> surplusList = new List<int>();

            for (int i = 0; i < list.Count; i++)
            {
                DataTable.DataRecord record = list[i];

                int type = record["RESOURCE_TYPE"];
                int index = record["RESOURCE_ID"];

                bool isTargetData = (type == targetType && index == targetIndex);
                if (isTargetData)
                {
                    //则添加之
                    int resourceCount = record["RESOURCE_COUNT"];
                    haveGainCount += resourceCount;
                }

                surplusList.Add(totalTargetCount - haveGainCount);
            }

            surplusCountDic.Add(couldsweepTimes, surplusList);
        }

        for (int couldsweepTimes = 0; couldsweepTimes < count; couldsweepTimes++)
        {
            // Every row gets its round label, even one skipped below for having no data.
            GameObject timesObj = childTrans[couldsweepTimes].gameObject;

            string text = string.Format(GameCommon.Translate("第{0}轮"), couldsweepTimes + 1);
            GameCommon.SetUIText(timesObj, "sweep_times_text", text);

            if (!serverDataDic.ContainsKey(couldsweepTimes))
                continue;

            List<DataTable.DataRecord> recordList = serverDataDic[couldsweepTimes];
            int itemCount = recordList.Count;

            UIGrid gainGrid = GameCommon.FindComponent<UIGrid>(timesObj, "sweep_gain_grid");
            // Five slots are always created, and those past the round's item count have their info
            // hidden.
            gainGrid.MaxCount = 5;

            List<Transform> gainChildTrans = gainGrid.GetChildList();
            for (int j = 0; j < 5; j++)
            {
                GameObject gainItemObj = gainChildTrans[j].gameObject;
                bool isActive = j < itemCount;
                GameCommon.SetUIVisiable(gainItemObj, isActive, "info");

                if(!isActive)
                    continue;

                DataTable.DataRecord gainItemTable = recordList[j];
                int type = gainItemTable["RESOURCE_TYPE"];
                int index = gainItemTable["RESOURCE_ID"];
                int resourceCount = gainItemTable["RESOURCE_COUNT"];

                bool isTargetData = (type == targetType && index == targetIndex);
                GameCommon.SetUIVisiable(gainItemObj, isTargetData, "is_target_icon");

                GameObject buttonObj = GameCommon.FindObject(gainItemObj, "small_tips_button");
                UICommon.SetResSprite(buttonObj, "small_tips_button_icon", type, index);
                NiceData buttonData = buttonObj.GetComponent<UIButtonEvent>().mData;
                buttonData.set("TYPE", type);
                buttonData.set("INDEX", index);

                GameCommon.SetUIText(gainItemObj, "num", resourceCount.ToString());

                bool isVisibleNum = resourceCount > 1;
                //--额外显示（指碎片）
                if (isTargetData && type == (int)RESOURCE_TYPE.RESOURCE_ITEM)
                {
                    int itemType = (int)DataCenter.mItemConfig.GetData(index, "TYPE");
                    if (itemType == (int)ITEM_TYPE.ITEM_EQUIP_FRANGMENT || itemType == (int)ITEM_TYPE.ITEM_PET_FRANGMENT)
                    {
                        int haveCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(index);
                        int surplusCount = surplusCountDic[couldsweepTimes][j];
                        // The owned count minus the target still to come, so earlier rounds show a
                        // smaller count. With 10 owned and 3 still to come, round 0 shows 7.
                        haveCount -= surplusCount;

                        // Stays 1000 if no equipment composition row or pet data matches the
                        // fragment. The pet branch logs an error when no pet lists it as PATCH.
                        int needCount = 1000;
                        //--需要的碎片数量
                        if (itemType == (int)ITEM_TYPE.ITEM_EQUIP_FRANGMENT)
                        {
                            foreach (DataTable.DataRecord record in DataCenter.mEquipComposition.GetAllRecord().Values)
                            {
                                if ((int)record["ITEM_INDEX"] == index)
                                {
                                    needCount = record["ITEM_NUM"];
                                    break;
                                }
                            }
                        }
                        else
                        {
                            int petIndex = 0;
                            foreach (DataTable.DataRecord record in DataCenter.mPetConfig.GetAllRecord().Values)
                            {
                                if ((int)record["PATCH"] == index)
                                {
                                    petIndex = record["INDEX"];
                                    break;
                                }
                            }
                            if (petIndex != 0)
                            {
                                PetData data = CharacterGameData.Self.mRolePetData.GetPetDataByIndex(petIndex);
                                if (data != null)
                                    needCount = data.GetNeedFragmentCount();
                            }
                            else
                            {
                                LOG.logError("no PetData patch >>> " + index);
                            }
                        }

                        isVisibleNum = true;

                        // The colour prefix is added only once the count reaches the need, and in
                        // that case the compose effect is shown too.
                        string colorStr = haveCount < needCount ? string.Empty : GameCommon.GetStrColorByRGB(110, 210, 100);
                        string strCount = string.Format("{0}{1}/{2}", colorStr, haveCount, needCount);
                        GameCommon.SetUIText(gainItemObj, "num", strCount);
                        GameCommon.SetUIVisiable(gainItemObj, haveCount >= needCount, "can_compose_effect");
                    }
                }

                GameCommon.SetUIVisiable(gainItemObj, isVisibleNum, "num");
                UICommon.SetResFrameSprite(gainItemObj, "frame_icon", type, index, resourceCount);
            }

            yield return new WaitForSeconds(0.05f);

            // Rows start 0.05 s apart and each slides over 0.3 s to y = -cellHeight * index. With
            // a cellHeight of 100, round 2 ends at y = -200.
            TweenPosition.Begin(timesObj, 0.3f, new Vector3(0f, -cellHeight * couldsweepTimes, 0f));
        }
    }

    private void PlaySound()
    {
        int id = (int)DataCenter.mGlobalConfig.GetData("SaoDangSucceed", "VALUE");
        Sound.PlayAudioInMainCamera(id, "_SaoDangSucceed");
    }
}
