/*
 * Shows the guild battle result screen from a server response event. Open checks the parameter,
 * slides the player's portrait in from the left, fades the background in, then hands the same
 * event to Refresh. Refresh reads up to four rewards and the score. The rewards then pop into the
 * grid one after another through delayed coroutines. GotoTownButton sends the settlement-done
 * message and moves to the loading window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Logic;
using DataTable;

/// <summary>
/// 公会战胜利窗口
/// </summary>
public class GuildBattleSingleWinWindow : tWindow
{
    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_bagttle_win_goto_town_button", new WindowEventFactory(this, "GotoTownButton"));
    }

    public override void Open(object param)
    {
        // 该窗口打开必须传参数
        if (!(param is tEvent))
        {
            LOG.logError("param error");
            return;
        }

        base.Open(param);

        GameCommon.SelfAdaptiveScale(GetSub("background_texture"));

        // 显示镜头
        SetWholeBodyTextureInfo();

        // 显示动画
        ShowTweenIntoScreenFromLeft();

        // Refresh gets the same event that base.Open received, so rewards and score always match
        // the opened response.
        Refresh(param);
    }

    public override bool Refresh(object param)
    {
        tEvent respEvt = param as tEvent;
        if (respEvt == null)
        {
            return false;
        }

        // 初始化奖励
        string typeKey = "RESOURCE_TYPE_";
        string idKey = "RESOURCE_ID_";
        string numKey = "RESOURCE_NUM_";
        List<ResourceData> list = new List<ResourceData>();
        for (int i = 1; i <= 4; ++i)
        {
            ResourceData resData = new ResourceData();
            resData.meType = (RESOURCE_TYPE)(int)respEvt[typeKey + i.ToString()];
            resData.mIndex = (int)respEvt[idKey + i.ToString()];
            resData.mNum = (int)respEvt[numKey + i.ToString()];
            if ((int)resData.meType > 0 && resData.mNum > 0)
            {
                list.Add(resData);
            }
        }

        UIGrid grid = GetComponent<UIGrid>("reward_grid");
        if (grid != null)
        {
            ShowAward(grid, list);
        }

        // 获得公会战积分
        int score = (int)respEvt.get("SCORE");
        ShowScore(score);

        return true;
    }

    /// <summary>
    /// Virtual so a subclass can change the score text; the loss window shown here keeps this
    /// version.
    /// </summary>
    protected virtual void ShowScore(int score )
    {
        SetText("score_info", string.Format(GameCommon.Translate("获得{0}公会战积分"), score));
    }

    private void ShowAward(UIGrid grid, List<ResourceData> itemList)
    {
        // MaxCount is set to the filtered count before GetChildList, and the loop indexes children
        // 0..size-1, so the grid must supply at least that many children.
        int size = itemList.Count;
        grid.MaxCount = size;

        List<Transform> list = grid.GetChildList();
        for (int i = 0; i < size; ++i)
        {
            GameObject obj = list[i].gameObject;
            ResourceData data = itemList[i];
            UICommon.SetResSprite(obj, "item_icon", data.meType, data.mIndex);
            GameObject btn = GameCommon.FindObject(obj, "small_tips_button");
            GameCommon.GetButtonData(btn).set("INDEX", data.mIndex);
            GameCommon.GetButtonData(btn).set("TYPE", (int)data.meType);
            UICommon.SetResFrameSprite(obj, "frame_icon", data.meType, data.mIndex, data.mNum);
            // With items built by Refresh, mNum is always positive here, so the count label is
            // always shown and filled.
            GameCommon.SetUIVisiable(obj, "num", data.mNum > 0);
            if (data.mNum > 0)
            {
                GameCommon.SetUIText(obj, "num", data.mNum.ToString());
            }
            // Each item is hidden first and revealed after 0.1 * i seconds: item 0 at once, item 1
            // after 0.1 s, item 3 after 0.3 s. The null check skips items destroyed before their
            // delay runs out.
            obj.SetActiveBetter(false);
            // 按顺序先后显示
            this.StartCoroutine(WaitForSeconds(delegate()
            {
                if (obj != null)
                {
                    obj.SetActiveBetter(true);
                    Anim(obj);
                }
            }, 0.1f * i));
        }
    }

    /// <summary>
    /// Plays the drop-in effect on one reward item. Its "anim" child rotates from -45 to 0 degrees
    /// on Z and moves from y=160 down to 0. Each tween only runs if it exists and has a positive
    /// duration.
    /// </summary>
    private void Anim(GameObject mObj)
    {
        GameCommon.SetUIVisiable(mObj, "noanim", false);

        // 旋转
        TweenRotation tr = GameCommon.FindComponent<TweenRotation>(mObj, "anim");
        if (tr != null && tr.duration > 0)
        {
            tr.from = new Vector3(0f, 0f, -45f);
            tr.to = Vector3.zero;
            tr.enabled = true;
            tr.ResetToBeginning();
            tr.PlayForward();
        }

        // 移动
        TweenPosition tp = GameCommon.FindComponent<TweenPosition>(mObj, "anim");
        if (tp != null && tp.duration > 0)
        {
            tp.from = new Vector3(0f, 160f, 0f);
            tp.to = Vector3.zero;
            // Clearing onFinished stops callbacks from piling up when the same item is animated
            // again on a later open. The finish callback then makes the "no_anim" child visible.
            tp.onFinished.Clear();
            tp.enabled = true;
            tp.ResetToBeginning();
            tp.PlayForward();
            tp.AddOnFinished(delegate() {
                GameCommon.SetUIVisiable(mObj, "no_anim", true);
            });
        }
    }

    /// <summary>
    /// Coroutine helper that runs the action once after waitTime seconds; a null action just ends
    /// the wait.
    /// </summary>
    private IEnumerator WaitForSeconds(Action action, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (action != null)
        {
            action();
        }
    }

    private void SetWholeBodyTextureInfo()
    {
        GameObject mObj = GetSub("whole_body_texture_info");
        string textureName = "js3_6";
        // Occupation 1 picks texture "js3_5"; every other occupation uses "js3_6".
        if ((int)CharacterGameData.Self.mRoleBaseData.mOccupation == 1)
        {
            textureName = "js3_5";
        }
        string texturePath = "Resources/UI/Texture/Settlement/" + textureName;
        Texture texture = GameCommon.LoadTexture(texturePath, LOAD_MODE.RESOURCE);
        if (texture == null)
        {
            LOG.logError("LoadTexture fail >>> " + texturePath);
            // If the load fails, both targets keep whatever texture they had before.
            return;
        }
        UITexture mUITex = GameCommon.FindComponent<UITexture>(mObj, "whole_body_texture");
        if (mUITex != null)
        {
            mUITex.mainTexture = texture;
        }
        GameObject mEffectObj = GameCommon.FindObject(mObj, "whole_body_texture_effect");
        Renderer mBgTex = GameCommon.FindComponent<Renderer>(mEffectObj, "kuang");
        if (mBgTex != null)
        {
            // The same portrait texture also goes on the "kuang" renderer inside the effect
            // object. Reading Renderer.material gives that renderer its own material instance, so
            // the shared material is left alone.
            mBgTex.material.mainTexture = texture;
        }
    }

    private void ShowTweenIntoScreenFromLeft()
    {
        GameObject mObj = GetSub("whole_body_texture_info");
        if (mObj != null)
        {
            GameObject mEffectObj = GameCommon.FindObject(mObj, "whole_body_texture_effect");
            if (mEffectObj != null)
            {
                // The effect stays hidden while the portrait slides in, and the onFinished
                // callback turns it back on.
                mEffectObj.SetActiveBetter(false);
            }
            
            // 设置 Tween
            TweenPosition tweenPos = mObj.GetComponent<TweenPosition>();
            if (tweenPos == null)
            {
                // The first open creates a 0.2 s tween from x=-800 to 0. Later opens reuse the
                // existing tween and only rewind it, keeping its earlier from/to values.
                tweenPos = TweenPosition.Begin(mObj, 0.2f, Vector3.zero);
                tweenPos.from = new Vector3(-800f, 0f, 0f);
            }
            else
            {
                tweenPos.ResetToBeginning();
            }

            tweenPos.onFinished.Clear();
            tweenPos.onFinished.Add(new EventDelegate(delegate() {
                if (mEffectObj != null)
                {
                    mEffectObj.SetActiveBetter(true);
                }
            }));
            tweenPos.PlayForward();
        }

        // 背景图片渐变
        mObj = GetSub("background_texture");
        if (mObj != null)
        {
            TweenAlpha tweenAlpha = mObj.GetComponent<TweenAlpha>();
            if (tweenAlpha == null)
            {
                // The background fades from alpha 0.2 to 1 over 0.2 s. It is created once and
                // rewound on later opens, like the portrait tween.
                tweenAlpha = TweenAlpha.Begin(mObj, 0.2f, 1f);
                tweenAlpha.from = 0.2f;
            }
            else
            {
                tweenAlpha.ResetToBeginning();
            }
            
            tweenAlpha.PlayForward();
        }
    }

    public void GotoTownButton(NiceData data)
    {
        // Tells the server the settlement is finished, with IS_RETURN set, before the town load
        // starts.
        tEvent resp = Net.StartEvent("CS_SceneSettlementDone");
        resp.set("IS_RETURN", true);
        resp.Start();

        // 跳转到城镇
        if (UI.OpenWindow("LoadingWindow") != null)
        {
            // The window closes only if LoadingWindow actually opened, so a failed open leaves the
            // result screen up.
            Close();
        }
    }
}
