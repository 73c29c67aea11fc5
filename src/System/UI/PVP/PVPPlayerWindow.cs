/*
 * Shows up to four PVP opponents taken from a response's PLAYER_DATA buffer. Refresh rewinds and
 * keeps the buffer, clamps COUNT to four and shows that many "player_N" slots. SetPlayInfo then
 * reads one record per slot in order, fills each slot's labels and builds a RoleObject model that
 * Update ticks every frame. When OnChangeOnce has asked for a new list, the next Refresh runs a
 * timed animation instead and fills the slots at its end. Clicking a slot opens PVPStartWindow
 * with the PlayerInfo stored on that slot's button.
 */
using UnityEngine;
using DataTable;
using Logic;

class PVPPlayerWindow : tWindow
{
    /// <summary>
    /// Index i matches the "player_i" slot. SetPlayInfo creates the models and destroys any
    /// previous one before replacing it.
    /// </summary>
    protected RoleObject[] mPlayerList = new RoleObject[4];
    /// <summary>
    /// Set by OnChangeOnce and read and cleared by the next Refresh, so only a player-requested
    /// change plays the animation.
    /// </summary>
    bool mNeedAnim = false;
    /// <summary>
    /// Number of visible slots, capped at four by Refresh; every per-slot loop runs up to this
    /// count.
    /// </summary>
    int mCount = 0;
    
    /// <summary>
    /// Read forward by SetPlayInfo, one record per slot. It depends on Refresh having seeked the
    /// buffer to 0 before the read starts.
    /// </summary>
    DataBuffer mReData = null;

	public override void Init()
    {
        // All four slot buttons share one handler, because OnSelectPlayer reads the INFO stored in
        // the clicked button's own data rather than a slot index.
        EventCenter.StaticRegister("Button_player_0", new WindowEventFactory(this, "OnSelectPlayer"));
        EventCenter.StaticRegister("Button_player_1", new WindowEventFactory(this, "OnSelectPlayer"));
        EventCenter.StaticRegister("Button_player_2", new WindowEventFactory(this, "OnSelectPlayer"));
        EventCenter.StaticRegister("Button_player_3", new WindowEventFactory(this, "OnSelectPlayer"));

        EventCenter.StaticRegister("Button_pvp_change_button", new WindowEventFactory(this, "OnChangeOnce"));
    }
    
    /// <summary>
    /// The param is expected to be a tEvent (PVPWindow passes the CS_RequestPVPPlayer response).
    /// Any other type becomes null, and Refresh does nothing.
    /// </summary>
    public override void Open(object param)
	{
		base.Open (param);      
        Refresh(param as tEvent);
        
        StartUpdate();
	}

    public override void OnClose()
    {
        StopUpdate();
    }

    /// <summary>
    /// Returns true so the window keeps updating the role models until OnClose calls StopUpdate.
    /// </summary>
    public override bool Update(float secondTime)
    { 
        for(int i = 0; i < mPlayerList.Length; i++)
		{
			if(mPlayerList[i] != null)
			{
				mPlayerList[i].Update(secondTime);
			}
		}

        return true;
    }

    public void Refresh(tEvent resp)
    {
        if (resp == null) return;

        DataBuffer data = resp.getObject("PLAYER_DATA") as DataBuffer;
        if (data == null) return;
        
        // The buffer is rewound before it is kept, because SetPlayInfo reads the records in slot
        // order from the current position.
        data.seek(0);
        mReData = data;

        // For example, COUNT 6 logs an error and shows four slots, while COUNT 2 shows player_0
        // and player_1 and hides player_2 and player_3.
        int count = (int)resp["COUNT"];
        if (count > 4)
        {
            LOG.logError("error : server respone field value wrong");
            count = 4;
        }
        mCount = count; 

        for (int i = 0; i < 4;i++ )
        {
            string match = string.Format("player_{0}",i);
            if(i < mCount)
            {
                SetVisible(match, true); 
            }
            else
            {
                SetVisible(match, false);
            }
        }
        
        // With the animation, SetPlayInfo runs 1.5 seconds later through WaitAction; without it,
        // the slots are filled immediately.
        if (mNeedAnim)
        {
            _PlayAnim();
        }
        else
        {
            SetPlayInfo(null);
        }
        mNeedAnim = false;
    }

    /// <summary>
    /// Timeline: at 0s the slide-in tween and 0032 effect start, at 0.5s the tween reverses with
    /// the 0033 effect, at 1.1s 0034 appears, at 1.3s the change button is enabled again, and at
    /// 1.5s the player data is filled.
    /// </summary>
    void _PlayAnim()
    {
        EnableButton(false);

        PlayerAnim_0032();
        EventCenter.WaitAction(this, "PlayerAnim_disperse", null, 0.5f);
        EventCenter.WaitAction(this, "PlayerAnim_0034", null, 1.1f);
        EventCenter.WaitAction(this, "SetPlayInfo", null, 1.5f);
        EventCenter.WaitAction(this, "EnableButton", (bool)true, 1.3f);
    }

    /// <summary>
    /// Hides each slot's info and model point so the old opponent is not seen during the animation.
    /// A tween that is still enabled is not restarted.
    /// </summary>
    void PlayerAnim_0032()
    {
        for (int i = 0; i < mCount; i++ )
        {
            GameObject comp = GetSub("player_" + i);
            if(comp == null)
            {
                LOG.logError("No find PLAYER_" + i);
                continue;
            }
            GameCommon.SetUIVisiable(comp, "info_content", false);
            GameCommon.SetUIVisiable(comp, "role_point", false);

            GameCommon.SetUIVisiable(comp,"UI_jiemian_0032",true);
            TweenPosition tween = comp.GetComponent<TweenPosition>();
            if (tween != null && !tween.enabled)
            {
                tween.enabled = true;
                tween.PlayForward();
            }
        }
    }

    /// <summary>
    /// Plays the same TweenPosition backward and swaps the 0032 effect for 0033. As before, a tween
    /// that is still enabled is left alone.
    /// </summary>
    public void PlayerAnim_disperse(object param)
    {
        for (int i = 0; i < mCount; i++)
        {
            GameObject comp = GetSub("player_" + i);
            if (comp == null)
            {
                LOG.logError("No find PLAYER_" + i);
                continue;
            }

            TweenPosition tween = comp.GetComponent<TweenPosition>();
            if (tween != null && !tween.enabled)
            {
                tween.enabled = true;
                tween.PlayReverse(); 
            }
            GameCommon.SetUIVisiable(comp, "UI_jiemian_0032", false);
            GameCommon.SetUIVisiable(comp, "UI_jiemian_0033", true);
        }
    }
    public void PlayerAnim_0034(object param)
    {
        for (int i = 0; i < mCount; i++)
        {
            GameObject comp = GetSub("player_" + i);
            if (comp == null)
            {
                LOG.logError("No find PLAYER_" + i);
                continue;
            }
            GameCommon.SetUIVisiable(comp, "UI_jiemian_0034", true);
        }
    }
    /// <summary>
    /// The IsOpen check matters because this can arrive through a delayed WaitAction after the
    /// window has already closed.
    /// </summary>
    public void SetPlayInfo(object param)
    {
        if (!IsOpen()) return;

        ObjectFactory factory = ObjectManager.GetObjectFactory(OBJECT_TYPE.eROLE);
        for (int i = 0; i < mCount; i++)
        {
            GameObject comp = GetSub("player_" + i);
            if (comp == null)
            {
                LOG.logError("No find PLAYER_" + i);
                continue;
            }

            // A new PlayerInfo is made for each slot and stored on that slot's button, so each
            // button carries its own opponent.
            PlayerInfo info = new PlayerInfo();

            // The fields are read in this fixed order from the shared buffer. The && chain stops
            // at the first failed read, and that slot is then hidden. Later slots keep reading
            // from wherever the buffer stopped.
            if ( mReData.read(out info.id)
                && mReData.readString(out info.name)
                && mReData.read(out info.gender)
                && mReData.read(out info.level)
                && mReData.read(out info.fightPower)
                && mReData.read(out info.ranking)
                && mReData.read(out info.occupation)
                && mReData.read(out info.maxRanking)
                && mReData.readIntArray(out info.equipList))
            {
                GameCommon.SetUIVisiable(comp, "info_content",true);
                GameCommon.SetUIVisiable(comp, "UI_jiemian_0033", false);
                GameCommon.SetUIVisiable(comp, "UI_jiemian_0034", false);

                tNiceData tree = GameCommon.GetButtonData(comp);
                if (tree != null)
                {
                    tree.set("INFO", info);
                }
                // 当前等级
                int lv = 0;
                // Picks the rank icon from the opponent's ranking; when no config row matches, the
                // error is logged and the icon is left unchanged.
                DataRecord rd = PVPScene.GetPVPLevelByRanking(info.ranking,out lv);
                if (rd != null)
                {
                    GameCommon.SetUISprite(comp,"pvp_level_icon", (string)rd["RANK_ATLAS_NAME"],(string)rd["RANK_SPRITE_NAME"]);
                }
                else
                {
                    LOG.logError("PVP config error > PVPRankingConfig.csv");
                }

                GameCommon.SetUIText(comp, "name", info.name);
                GameCommon.SetUIText(comp, "level", string.Format("Lv.{0}", info.level));
                GameCommon.SetUIText(comp, "fighting_num", info.fightPower.ToString());                
                GameCommon.SetUIText(comp, "rank_num", info.ranking.ToString());

                // The old model is destroyed before it is replaced, so refreshing the list does
                // not leave stale models under role_point.
                if (mPlayerList[i] != null)
                {
                    mPlayerList[i].Destroy();
                    mPlayerList[i].OnDestroy();
                }
                mPlayerList[i] = factory.NewObject() as RoleObject; 
                mPlayerList[i].SetFactory(factory);

                RoleObject roleObj = mPlayerList[i];
                // A gender of 1 maps to CHAR_GENDER value 1, and any other value maps to 2.
                roleObj.mCharGender = (CHAR_GENDER)(info.gender == 1 ? 1 : 2);
                roleObj.Init(info.occupation,(int)POSE_TYPE.eNORMAL);
                roleObj.SetVisible(true);
                roleObj.ShowShadow(false);
                roleObj.PlayAnim(CommonParam.IdleAnimName, true);
                roleObj.PlayExpression(100, 0);
                roleObj.SetLayer(CommonParam.UILayer);

                // The model is placed under role_point when it exists, set 90 units below its
                // origin and scaled by 100 to fit UI units.
                GameObject rolePoint = GameCommon.FindObject(comp, "role_point");
                if (rolePoint != null)
                    roleObj.mMainObject.transform.parent = rolePoint.transform; 
                roleObj.mMainObject.transform.localPosition = new Vector3(0, -90, 0);
                roleObj.mMainObject.transform.localScale = Vector3.one * 100.0f;

                GameObjectExt.SetActiveBetter(rolePoint, true);

                // Gives the "dragon" mesh a sorting order of 10 when the model has one.
                MeshRenderer sr = GameCommon.FindComponent<MeshRenderer>(roleObj.mMainObject, "dragon");
                if (sr != null)
                    sr.sortingOrder = 10;

                // Only equipment whose config has non-zero CHANGE_INDEX and CHANGE_PART changes
                // the model. Each such item registers its TYPE and starts a part change with that
                // type's show priority. Missing config records are logged and skipped.
                if (info.equipList != null)
                {
                    foreach (int equipId in info.equipList)
                    {
                        DataRecord equipRecord = DataCenter.mEquipConfig.GetRecord(equipId);
                        if (equipRecord != null)
                        {
                            int _changeIndex = (int)equipRecord["CHANGE_INDEX"];
                            int _partIndex = (int)equipRecord["CHANGE_PART"];

                            if (_changeIndex != 0 && _partIndex != 0)
                            {
                                int type = (int)equipRecord["TYPE"];

                                roleObj.AddUseEquip(type,equipId);
                                roleObj.AddOrRemoveChangeModelPartData(_partIndex, UICommon.GetEquipShowPriority(type), _changeIndex);
                                roleObj.StartChangeModelPart(_partIndex);
                            }
                        }
                        else
                        {
                            LOG.logError("EquipConfig DataRecord is null >>>" + equipId);
                        }
                    }
                }
            }
            else
            {
                LOG.logError("Read player info data fail");
                GameObjectExt.SetActiveBetter(comp, false);
            }
        }
    }

    /// <summary>
    /// 挑战按钮在玩家资料生成时不可点击,换一个按钮不可点击
    /// </summary>
    /// <param name="param">true or false</param>
    public void EnableButton(object param)
    {
        // The param must be a boxed bool; _PlayAnim passes true through WaitAction. False disables
        // the change button's collider, grays its background and gives both labels gray text with
        // no effect. True restores the outline and shadow with white text.
        bool enable = (bool)param;

        BoxCollider2D comp = GetComponent<BoxCollider2D>("pvp_change_button");
        if (comp != null)
        {
            comp.enabled = enable;
        }
        UISprite backgroundSprite = GetComponent<UISprite>("background");
        if(backgroundSprite !=null)
        {
            UICommon.SetUISpriteGrayState(backgroundSprite, !enable);
        }
        if (enable)
        {
            UILabel label_0 = GetComponent<UILabel>("label_outline");
            if (label_0 != null)
            {
                label_0.effectStyle = UILabel.Effect.Outline;
                label_0.effectColor = new Color(0.6470588f, 0.372549f, 0.07843138f, 1);
                label_0.color = Color.white;
            }

            UILabel label_1 = GetComponent<UILabel>("label_shadow");
            if (label_1 != null)
            {
                label_1.effectStyle = UILabel.Effect.Shadow;
                label_1.effectColor = new Color(0, 0, 0, 1);
                label_1.color = Color.white;
            }
        }
        else
        {
            UILabel label_0 = GetComponent<UILabel>("label_outline");
            if (label_0 != null)
            {
                label_0.effectStyle = UILabel.Effect.None;
                label_0.color = new Color(0.4901961f, 0.4901961f, 0.4901961f, 1);
            }

            UILabel label_1 = GetComponent<UILabel>("label_shadow");
            if (label_1 != null)
            {
                label_1.effectStyle = UILabel.Effect.None;
                label_1.color = new Color(0.4901961f, 0.4901961f, 0.4901961f, 1);
            }
        }
    }

    /// <summary>
    /// Opens the start window with the PlayerInfo that SetPlayInfo stored on the clicked slot's
    /// button.
    /// </summary>
    public void OnSelectPlayer(tNiceData p)
    {
        UI.OpenWindow("PVPStartWindow", p.getObject("INFO"));
    }

    /// <summary>
    /// The static pending-request field blocks a second request while one is in flight.
    /// PVPWindow.OnResponsePVPPlayer clears it and reopens this window with the response, and that
    /// Refresh then sees mNeedAnim and animates.
    /// </summary>
    public void OnChangeOnce(object p)
    {
        if (PVPWindow.msRequestFindPlayerEvent == null)
        {
            mNeedAnim = true;

            tEvent evt = EventCenter.Self.StartDefaultEvent("CS_RequestPVPPlayer");
            evt.Start();
            PVPWindow.msRequestFindPlayerEvent = evt;
        }
    }
}
