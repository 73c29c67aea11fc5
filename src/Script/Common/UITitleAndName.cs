/*
 * Builds and maintains the overhead UI for a scene actor: a name label under one shared NGUI
 * panel, plus child widgets for VIP level, world battle rank, title icons, a team tag, a name
 * logo, a progress slider and floating experience popups. Start must run first: it creates the
 * shared panel once, then the name label, and for Character owners an experience widget, then
 * calls StartUpdate and a first UpdatePosition. Each Update tick releases at most one queued
 * experience label and advances the slider. Experience labels cycle between a waiting queue and an
 * idle pool. _OnFinish calls Release, which destroys the label and widget and clears every cached
 * reference so a later Start builds fresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Logic;

public class UITitleAndName : CEvent
{
    /// <summary>
    /// Static, so every instance parents its label to the same "name_panel" object; the first Start
    /// that finds MainStart.mRootNode creates it, and Release never resets it.
    /// </summary>
    public static GameObject mNameParentObj = null;

	/// <summary>
	/// Last world position given to the name label, compared in UpdatePosition so the transform is
	/// written only when the target moves; reset to zero by Release.
	/// </summary>
	private Vector3 mCurPos	= Vector3.zero;
	/// <summary>
	/// World-space lift above the owner's root: 180 up for RoleObject, config X_AXIS/Y_AXIS
	/// otherwise, and collider top plus 40 while a non-skill slider is shown.
	/// </summary>
	private Vector3 mOffset = Vector3.zero;
	/// <summary>
	/// Prefix SetNameInfo puts in front of mName when the name holds no square brackets.
	/// </summary>
	public string mStrNameColor = string.Empty;
	public Color mOutLineColor = new Color(35/255f,35/255f,35/255f);
	public string mName         = string.Empty;
    private int mNameFontSize = 18;
    private UILabel mNameLabel  = null;
    private Font mNameFont      = null;
    private UILabel mVipLabel   = null;
    private UIFont mVipFont     = null;

	private ActiveObject mOwnerObj = null;
	private GameObject mNamePanel = null;

	/// <summary>
	/// Sprite name looked up in mAtlas; ShowNameLogo creates the logo only when this is non-empty.
	/// </summary>
	public string mNameLogo			    = string.Empty;
	private string mAtlas			    = "BattleAtlas";
	private string mTitleIconName       = "title_icon";
	private string mTeamTagName         = "team_tag";
	private string mAutpMovePathLogoName= "auto_move_logo";
	private string mFollowLogoName		= "follow_logo";
	private UISprite mNameLogoSprite	= null;
    /// <summary>
    /// Added before each title icon in SetTitlesInfo; at zero the icons touch.
    /// </summary>
    private int mSpace                  = 0; // 标题之间的间距

    private UISlider mSlider            = null;
    private bool mbLeftToRight          = true;
    /// <summary>
    /// Time.realtimeSinceStartup at the last ShowUISlide, so slider progress ignores time scale.
    /// </summary>
    private float mSliderStartTime      = 0;
    private float mDurationTime         = 0;
    private int mSkillNameSize          = 22; // 技能名字的字体

    private GameObject mTeamTagObj      = null;
    private int mTeamIndex              = 0;
	
	/// <summary>
	/// Idle pool: labels whose popup animation has ended, reused by AddExpLabe.
	/// </summary>
	private Queue<UILabel> mExpLabels	= new Queue<UILabel>();
	/// <summary>
	/// Labels made by ShowExpChanged that wait for Update to start their animation.
	/// </summary>
	private Queue<UILabel> mExpLableToShow = new Queue<UILabel>();
	public Color mExpLabelColor = new Color(240/255f,230/255f,245/255f);
	public Color mExpOutLineColor = new Color(105/255f,80/255f,110/255f);
	public int mExpOutLineWidth = 1;
	public int mExpFontSize = 28;
	/// <summary>
	/// Fixed 180 up from Start; unlike the name label, it goes through tWindow.WorldToUIPosition
	/// before being applied.
	/// </summary>
	private Vector3 mExpOffset = Vector3.zero;
	private UIWidget mExpWidge = null;
	private int mExpLabelId = 0;
	
	/// <summary>
	/// Time.time of the last popup started; Update keeps popups at least 0.06 s apart.
	/// </summary>
	private float lastExpShowTime = 0;

	private UISprite  mWorldBattleTitleSprite		= null;

    /// <summary>
    /// The name label goes to owner position plus mOffset in world space; the experience widget
    /// goes to the converted owner position plus mExpOffset. When the owner or its main object is
    /// gone, the label's GameObject is destroyed but mNameLabel is left for Release to clear.
    /// </summary>
    public void UpdatePosition()
	{
		if (mOwnerObj != null && mOwnerObj.mMainObject != null)
		{
			if (mNameLabel != null || mExpWidge != null)
			{
				Vector3 pos = mOwnerObj.mMainObject.transform.position;
				Vector3 tempPos = pos + mOffset;
				if (mCurPos != tempPos)
				{
					mCurPos = tempPos;
					if (mNameLabel != null)
					{
						mNameLabel.transform.position = mCurPos;
					}
				}
				
				tempPos = tWindow.WorldToUIPosition(pos + mExpOffset);
				if (mExpWidge != null)
				{
					mExpWidge.transform.position = tempPos;
				}
			}
		}
		else if (mNameLabel != null)
		{
			GameObject.Destroy(mNameLabel.gameObject);
		}
	}
	
    // 修改名字
    public void SetNameInfo()
    {
        // mName is changed in place, so a later call prefixes again only if the prefix has no
        // bracket. With prefix "[ff0000]" and name "Bob" the text becomes "[ff0000]Bob"; a second
        // call sees '[' and leaves it.
        if (mNameLabel != null)
        {
            // 强行给名字添加个颜色处理
            if (!mName.Contains("[") && !mName.Contains("]"))
                mName = mStrNameColor + mName;
            // end
            mNameLabel.text = mName;
        }
    }

    public void ShowVipLevel(int vipLevel)
    {
        // A level of zero or less only clears the text; the label and its background stay.
        if (vipLevel <= 0)
        {
            if (mVipLabel != null)
                mVipLabel.text = string.Empty;
            return;
        }

        if (mNameLabel == null)
            return;

        if (mVipLabel == null)
        {
            // Reuses a "vip_level" child found under the name label before creating one.
            mVipLabel = GameCommon.FindComponent<UILabel>(mNameLabel.gameObject, "vip_level");
        }

        if (mVipLabel == null)
        {
            InitVipFont();
            mVipLabel = NGUITools.AddChild<UILabel>(mNameLabel.gameObject);
            mVipLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
            mVipLabel.bitmapFont = mVipFont;
            mVipLabel.fontSize = mNameFontSize;
            mVipLabel.pivot = UIWidget.Pivot.Left;
            mVipLabel.name = "vip_level";
            mVipLabel.spacingX = -5; // 字符间距	
            // Starts just right of the name, as the pivot is Left: for a name 80 wide, x = 40 + 15
            // = 55.
            mVipLabel.transform.localPosition = new Vector3(mNameLabel.width * 0.5f + 15, 2, 0);
            // VIP背景
            UISprite vipBg = GameCommon.FindComponent<UISprite>(mVipLabel.gameObject, "vip_bg");
            if (vipBg == null)
            {
                vipBg = NGUITools.AddChild<UISprite>(mVipLabel.gameObject);
                vipBg.name = "vip_bg";
                // One below the label's depth so the background draws behind the text.
                vipBg.depth = mVipLabel.depth - 1;
                vipBg.pivot = UIWidget.Pivot.Left;
                GameCommon.SetSprite(vipBg.gameObject, "ReuseCommonAtlas", "zc3_vd", true);
            }
        }

        if (mVipLabel != null)
        {
            mVipLabel.text = string.Format("V{0}", vipLevel);
            UISprite vipBg = GameCommon.FindComponent<UISprite>(mVipLabel.gameObject, "vip_bg");
            if (vipBg != null)
            {
                // Both pivots are Left, so this centres the background on the text: a background
                // 60 wide behind a label 30 wide gets x = -15, sticking out 15 on each side.
                vipBg.transform.localPosition = new Vector3(-(vipBg.width - mVipLabel.width) * 0.5f, 0, 0);
            }
        }
    }

    void InitNameFont()
    {
        if (mNameFont == null)
		{
			// Loaded once per instance and shared by the name, team tag, skill name and experience
			// labels.
			mNameFont = Resources.Load("Fonts/FZCYJT") as Font;
		}
    }

    void InitVipFont()
    {
        if (mVipFont == null)
            mVipFont = PaoTextValuePool.GetUIFont("UI/Font/_VIPFont");
    }

    // 初始化偏移值
    void InitOffset(ActiveObject obj)
    {
        if (obj == null)
            return;

        // RoleObject uses a fixed lift; other owners read the lift from their config record.
        if (obj is RoleObject)
        {
            mOffset = new Vector3(0, 180, 0);
        }
        else
        {
            int xAxis = (int)obj.mConfigRecord["X_AXIS"];
            int yAxis = (int)obj.mConfigRecord["Y_AXIS"];
            mOffset = new Vector3(xAxis, yAxis, 0);
        }
    }

	// 开始即将显示名字
	public void Start(ActiveObject obj)
	{
        InitNameFont();
        InitOffset(obj);
        mExpOffset = new Vector3(0, 180, 0);
      
		mOwnerObj = obj;
			
		// 名字附着节点
		if (mNameParentObj == null)
		{
			GameObject node = MainStart.mRootNode;
			if (node == null)
			{
				return;
			}
			mNameParentObj = new GameObject("name_panel");
			mNameParentObj.transform.parent = node.transform;
			mNameParentObj.transform.localPosition = Vector3.zero;
			mNameParentObj.transform.localScale = Vector3.one;
			mNameParentObj.transform.localRotation = Quaternion.identity;
			mNameParentObj.layer = 0;
			
			UIPanel panel = mNameParentObj.AddComponent<UIPanel>();
			// One panel with a high sorting order holds every name label, so they sort together.
			panel.sortingOrder = 3000;
		}
		
        mNamePanel = mNameParentObj;
        mNameLabel = NGUITools.AddChild<UILabel>(mNameParentObj);
        mNameLabel.name = "name_" + mOwnerObj.mID + "_" + mOwnerObj.mDBID;
        // 缩放以适应角色身体的跳动
        Vector3 panelScale = mNameParentObj.transform.localScale;
        // Inverse of the panel's scale keeps the label's world size fixed: a panel scale of
        // (2,2,1) gives the label (0.5,0.5,1).
        mNameLabel.gameObject.transform.localScale = new Vector3(1.0f / panelScale.x, 1.0f / panelScale.y, 1.0f / panelScale.z);
        mNameLabel.fontSize = mNameFontSize;
        mNameLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        mNameLabel.keepCrispWhenShrunk = UILabel.Crispness.Never;
        mNameLabel.trueTypeFont = mNameFont;
        // Called only now, because SetNameInfo writes to the label created above.
        SetNameInfo();
        mNameLabel.effectStyle = UILabel.Effect.Outline;
        mNameLabel.effectDistance = Vector2.one;
        mNameLabel.effectColor = mOutLineColor;
    
        // Only Character owners get the experience widget; for others AddExpLabe returns null and
        // ShowExpChanged does nothing.
        if(obj is Character)
		{
			mExpWidge = NGUITools.AddChild<UIWidget>(mNameParentObj);
		}

        // Titles and the logo come after font and size are set, since their positions use the
        // label's width and height.
        SetTitlesInfo();
		ShowNameLogo(true);

		StartUpdate();
		UpdatePosition();
	}

    // 显示称号
    public void SetTitlesInfo()
    {
        RoleObject roleObject = mOwnerObj as RoleObject;

		if (roleObject != null && roleObject.mWorldBattleStar > 0)
		{
			if(mWorldBattleTitleSprite == null)
			{
				mWorldBattleTitleSprite = NGUITools.AddChild<UISprite>(mNameLabel.gameObject);
			}
			int currentLevelStar = 0;
			int titleLevel = WorldBattleWindow.ToWorldBattleLevel(roleObject.mWorldBattleStar, out currentLevelStar);		
			if(titleLevel > 0)
			{
				mWorldBattleTitleSprite.enabled = true;
				GameCommon.SetSprite(mWorldBattleTitleSprite.gameObject, "CrossServerWarAtlas", string.Format("dw3_{0}", titleLevel), true);				
				mWorldBattleTitleSprite.pivot = UIWidget.Pivot.Right;
				mWorldBattleTitleSprite.gameObject.transform.localScale = new Vector3 (0.35f, 0.35f, 1f);
				mWorldBattleTitleSprite.gameObject.transform.localPosition = new Vector3(-mNameLabel.localSize.x * 0.5f, 0, 0);
			}
			else
			{
				mWorldBattleTitleSprite.enabled = false;
			}
		}
		else if (mWorldBattleTitleSprite != null)
		{
			mWorldBattleTitleSprite.enabled = false;
		}

        if (roleObject == null || roleObject.mTitleData == null)
            return;

        // 目前只提供城里显示称号
        if (!(GameScene.Self is TownScene))
            return;

        // Passing true also finds inactive descendants; the label's own transform is in the array
        // too, but only nodes named mTitleIconName are kept.
        Transform[] childTransforms = mNameLabel.transform.GetComponentsInChildren<Transform>(true);
        // 查找定位点，自动寻径
        GameObject autoMove = GameCommon.FindObject(mNameLabel.gameObject, mAutpMovePathLogoName);
        GameObject followLogo = GameCommon.FindObject(mNameLabel.gameObject, mFollowLogoName);
        // 隐藏称号节点
        List<Transform> titleIconNodes = new List<Transform>();
        foreach (Transform child in childTransforms)
        {
            if (child.name == mTitleIconName)
            {
                child.gameObject.SetActiveBetter(false);
                titleIconNodes.Add(child);
            }
        }
        
        // 新增或激活新的称号节点
        List<TitleData> titleList = roleObject.mTitleData.GetUsingTitleList();
        if (titleList != null && titleList.Count > 0)
        {
            int count = titleIconNodes.Count;
            // At most five titles are stacked, however many are in use.
            int length = Mathf.Min(titleList.Count, 5);
            // Stacking: curY starts at half the name height. Per icon it adds mSpace, centres the
            // icon at curY + h*0.4/2, then adds h*0.4. With name height 24, mSpace 0 and icon
            // height 100, centres land at 32 and 72.
            float curY = mNameLabel.height / 2;
            float scaleFactor = 0.4f;
            for (int index = 0; index < length; index++)
            {
                TitleData data = titleList[index];
                UISprite sprite = null;
                // Reuse follows the hierarchy order GetComponentsInChildren returned; only indexes
                // past the existing nodes create new sprites.
                if (count <= index)
                {
                    sprite = NGUITools.AddChild<UISprite>(mNameLabel.gameObject);
                }
                else
                {
                    sprite = titleIconNodes[index].GetComponent<UISprite>();
                }
                
                // A "title_icon" node without a UISprite is skipped and takes no vertical space.
                if (sprite == null)
                    continue;

                sprite.gameObject.SetActiveBetter(true);
                sprite.name = mTitleIconName;
                string atlasConf = (string)DataCenter.mPlayerTitle.GetData(data.mIndex, "ATLAS");
                string spriteConf = (string)DataCenter.mPlayerTitle.GetData(data.mIndex, "SPRITE_NAME");
                GameCommon.SetSprite(sprite.gameObject, atlasConf, spriteConf, true);  
                sprite.transform.localScale = Vector3.one * scaleFactor;
                curY += mSpace;                
                sprite.transform.localPosition = new Vector3(0, curY + sprite.height * scaleFactor / 2, 0);
                curY += sprite.height * scaleFactor;
            }
        }
        
        // Runs after the icons are placed, because the team tag and logos are set above the
        // highest active child.
        ShowTeamTagPosition();
        ShowSpineLogoPosition(mAutpMovePathLogoName);
        ShowSpineLogoPosition(mFollowLogoName);
    }

    /// <summary>
    /// posY is the largest localPosition.y among active direct children other than the logo,
    /// floored at 0; the logo goes font size higher at x = -10. With a title centred at 72 it lands
    /// at 90. It uses centres, not tops.
    /// </summary>
    private void ShowSpineLogoPosition(string logoName)
    {
        if (mNameLabel == null)
            return;

        GameObject logo = GameCommon.FindObject(mNameLabel.gameObject, logoName);
        if (logo == null)
            return;

        float posY = 0f;
        foreach (Transform tf in mNameLabel.gameObject.transform)
        {
            if (tf.gameObject.activeSelf)
            {
                if (tf.localPosition.y > posY && tf != logo.transform)
                {
                    posY = tf.localPosition.y;
                }
            }
        }
        logo.transform.localPosition = new Vector3(-10, posY + mNameFontSize, 0);

    }

	/// <summary>
	/// Created once on the first call that has a label and a non-empty mNameLogo; later calls only
	/// toggle it.
	/// </summary>
	public void ShowNameLogo(bool visible)
	{
		if (mNameLogoSprite == null && mNameLabel != null && !string.IsNullOrEmpty(mNameLogo))
		{
			// 创建
			mNameLogoSprite = NGUITools.AddChild<UISprite>(mNameLabel.gameObject);
			GameCommon.SetSprite(mNameLogoSprite.gameObject, this.mAtlas, this.mNameLogo, true);
			mNameLogoSprite.transform.localScale = Vector3.one;
			int width = mNameLabel.width;
			width += mNameLogoSprite.width;
			// Places the logo left of the name with integer halving: label 80 plus logo 30 gives
			// 110, so x = -55 - 5 = -60.
			mNameLogoSprite.transform.localPosition = new Vector3(-(width / 2) - 5, 0, 0);
		}
		
		if (mNameLogoSprite != null)
		{
			mNameLogoSprite.gameObject.SetActiveBetter(visible);
		}
	}
	
    /// <summary>
    /// 初始化点击玩家出现的组队提示信息
    /// </summary>
    /// <param name="teamIndex">Team 表中的 ID 值</param>
    /// <param name="atlas"></param>
    /// <param name="spriteName"></param>
    public void InitTeamTag(int teamIndex, string atlas, string spriteName)
    {
        // 目前只提供城里显示
        if (!(GameScene.Self is TownScene))
            return;

        if (mTeamIndex == teamIndex)
            return;

        mTeamIndex = teamIndex;
        bool visible = mTeamIndex > 0;
        if (visible)
        {
            DataTable.DataRecord temp = DataCenter.mTeamConfig.GetRecord(mTeamIndex);
            if (temp != null)
            {
                int tag = (int)temp["TYPE_1"];
                string teamDes = GameCommon.Translate("主线");
                // TYPE_1 values 10 and 11 show the translated fixed text; others show the record's
                // TYPE_DES.
                if (tag != 10 && tag != 11)
                {
                    teamDes = (string)temp["TYPE_DES"];
                }

                UISprite tagSprite = null;
                UILabel tagLabel = null;
                string labelName = "team_tag_label";
                // 创建
                if (mTeamTagObj == null)
                {
                    tagSprite = NGUITools.AddChild<UISprite>(mNameLabel.gameObject);
                    tagSprite.name = mTeamTagName;
                    mTeamTagObj = tagSprite.gameObject;
                    GameCommon.SetSprite(tagSprite.gameObject, atlas, spriteName, false);
                    tagSprite.MakePixelPerfect();
                    tagSprite.pivot = UIWidget.Pivot.Left;
                    tagSprite.type = UIBasicSprite.Type.Sliced;

                    tagLabel = NGUITools.AddChild<UILabel>(mTeamTagObj);
                    tagLabel.name = labelName;
                    tagLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
                    tagLabel.trueTypeFont = mNameFont;
                    tagLabel.pivot = UIWidget.Pivot.Left;
                    tagLabel.transform.localPosition = new Vector3(45, 0, 0);
                    tagLabel.color = Color.white;
                    tagLabel.effectDistance = Vector2.one;
                    tagLabel.effectColor = new Color(100 / 255f, 45 / 255f, 130 / 255f);
                    tagLabel.depth = tagSprite.depth + 1;
                }

                if (tagSprite == null)
                {
                    tagSprite = mTeamTagObj.GetComponent<UISprite>();
                }

                if (tagLabel == null)
                {
                    tagLabel = GameCommon.FindComponent<UILabel>(mTeamTagObj, labelName);
                }


                tagLabel.text = teamDes;
                // The background is sized to the text plus 60, leaving room for the label's 45
                // offset.
                tagSprite.width = tagLabel.width + 60;
                // Always left hidden; VisibleTeamTag decides when it shows.
                mTeamTagObj.SetActiveBetter(false);
            }
            else
            {
				LOG.logError("Teamconfig DataRecord in null >>> " + (mTeamIndex).ToString());
            }            
        }
    }

    /// <summary>
    /// 设置组队提示信息是否显示
    /// </summary>
    /// <param name="bVisible">是否显示</param>
    /// <param name="updatePos">是否更新位置 组队信息跟队伍标题要一起更显位置, 才能确保显示正确</param>
    public void VisibleTeamTag(bool bVisible, bool updatePos = false)
    {
        // 目前只提供城里显示
        if (!(GameScene.Self is TownScene)) 
            return;

        if (mTeamTagObj != null)
        {
            mTeamTagObj.SetActiveBetter(bVisible);
        }

        // Repeats the placement that ends SetTitlesInfo, because the team tag and logo positions
        // depend on which children are active.
        if (updatePos)
        {
            ShowTeamTagPosition();
            ShowSpineLogoPosition(mAutpMovePathLogoName);
            ShowSpineLogoPosition(mFollowLogoName);
        }
    }

    /// <summary>
    /// The tag's bottom sits on the top of the highest active title icon, found among direct
    /// children above y 0. With no icon it sits at half the font size, 9. Example: an icon at y 32,
    /// height 100, scale 0.4 gives posY 52; a tag 30 high goes to y 67.
    /// </summary>
    private void ShowTeamTagPosition()
    {
        if (mNameLabel == null || mTeamTagObj == null)
            return;

        float posY = 0;
        Transform titleTF = null;
        foreach (Transform tf in mNameLabel.gameObject.transform)
        {
            if (tf.gameObject.activeSelf)
            {
                if (tf.localPosition.y > posY && tf.name == mTitleIconName && tf != mTeamTagObj.transform)
                {
                    posY = tf.localPosition.y;
                    titleTF = tf;
                }
            }
        }

        if (titleTF != null)
        {
            UIWidget widget = titleTF.GetComponent<UIWidget>();
            if (widget != null)
            {
                posY += widget.height *  titleTF.localScale.y / 2;
            }
        }
        else
        { 
            posY = this.mNameFontSize / 2f;
        }
        
        // 组队信息

        UISprite teamTag = mTeamTagObj.GetComponent<UISprite>();
        // With a Left pivot, x = -width/2 centres the tag over the name.
        mTeamTagObj.transform.localPosition = new Vector3(-teamTag.width / 2, posY + teamTag.height / 2, 0);
    }

    // 设置是否可见
	public void SetVisible(bool visible)
	{
		if (mNameLabel != null)
		{
			mNameLabel.gameObject.SetActiveBetter(visible);
		}
		
		if(mExpWidge != null)
		{
			mExpWidge.gameObject.SetActiveBetter(visible);
		}
	}
	
	/// <summary>
	/// The label is queued, not shown; Update releases one per 0.06 s, so several gains in one
	/// frame appear in turn.
	/// </summary>
	public void ShowExpChanged(int changedExp)
	{
		UILabel label = AddExpLabe();
		if (label != null)
		{
			label.text = GameCommon.Translate("经验+") + changedExp;
			mExpLableToShow.Enqueue(label);
		}
	}

    /// <summary>
    /// 显示滑动条
    /// </summary>
    /// <param name="obj">显示滑动条的对象</param>
    /// <param name="durationTime">滑动时间</param>
    /// <param name="bLeftToRight">从左往右还是从右往左</param>
    /// <param name="skillRecord">技能记录，NULL为小怪的,最后做完事件完成后 再调用VisibleUISlide(false)隐藏</param>
    /// 
    public void ShowUISlide(ActiveObject obj, float durationTime, bool bLeftToRight, DataTable.DataRecord skillRecord)
    {
        // 比较存在性
        if (obj == null || obj.mMainObject == null)
            return;

        if (mNameLabel == null)
        {
            mName = string.Empty;
            Start(obj);
        }
         
        mDurationTime = durationTime;
        mbLeftToRight = bLeftToRight;
        mSliderStartTime = Time.realtimeSinceStartup;

        // 判断技能是否为空
        bool bIsSkill = skillRecord != null;

        // 初始化滑动条
        if (mSlider == null)
        {
            mSlider = NGUITools.AddChild<UISlider>(mNameLabel.gameObject);
            mSlider.transform.localPosition = new Vector3(0, 30, 0);

            UISprite bgSprite = NGUITools.AddChild<UISprite>(mSlider.gameObject);
            UISprite fgSprite = NGUITools.AddChild<UISprite>(mSlider.gameObject);
            // 使用Sliced类型图片
            string spriteName = string.Empty;
            if (bgSprite != null)
            {
                spriteName = bIsSkill ? "zd3_pt_21" : "zd3_pt_18";
                GameCommon.SetSprite(bgSprite.gameObject, mAtlas, spriteName, false);
                bgSprite.type = UIBasicSprite.Type.Sliced;
                bgSprite.width = bIsSkill ? 215 : 130;
                bgSprite.height = bIsSkill ? 47 : 16;
                bgSprite.depth = 0;
                mSlider.backgroundWidget = bgSprite;
            }

            if (fgSprite != null)
            {
                spriteName = bIsSkill ? "zd3_pt_22" : "zd3_pt_19";
                GameCommon.SetSprite(fgSprite.gameObject, mAtlas, spriteName, false);
                fgSprite.type = UIBasicSprite.Type.Sliced;
                fgSprite.width = bIsSkill ? 166 : 115;
                fgSprite.height = 7;
                fgSprite.depth = 1;
                fgSprite.transform.localPosition = new Vector3(bIsSkill ? 16 : 0, 0, 0);
                mSlider.foregroundWidget = fgSprite;
            }

            if (bIsSkill)
            {
                UISprite monster = NGUITools.AddChild<UISprite>(mSlider.gameObject);
                spriteName = "zd3_pt_23";
                GameCommon.SetSprite(monster.gameObject, mAtlas, spriteName, true);
                monster.depth = 2;
                mSlider.thumb = monster.transform;
            }
        }
        else
        {
            VisibleUISlide(true);
        }
            
        // Starts empty for left-to-right, full for right-to-left; Update then moves it toward the
        // other end.
        mSlider.value = bLeftToRight ? 0 : 1;
        
        // 技能名字
        UILabel skillNameLabel = mSlider.gameObject.GetComponentInChildren<UILabel>();
        if (skillNameLabel == null)
        {
            skillNameLabel = NGUITools.AddChild<UILabel>(mSlider.gameObject);
            skillNameLabel.trueTypeFont = mNameFont;
            skillNameLabel.fontSize = mSkillNameSize;
            skillNameLabel.color = new Color(45 / 255f, 220 / 255f, 250 / 255f);
            skillNameLabel.effectStyle = UILabel.Effect.Outline;
            skillNameLabel.effectDistance = Vector2.one;
            skillNameLabel.effectColor = Color.black;
            skillNameLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
            skillNameLabel.transform.localPosition = new Vector3(0, 20, 0);
        }
        
        if (bIsSkill)
        {
            string skillName = (string)skillRecord["NAME"];
            skillNameLabel.text = skillName;
        }
        else
        {
            // Without a skill, the lift becomes the top of the first enabled 2D collider plus 40,
            // so the bar clears the body; VisibleUISlide(false) restores it through InitOffset.
            skillNameLabel.text = string.Empty;
            // 计算碰撞体
            Collider2D col = null;
            Collider2D[] colliders = obj.mMainObject.GetComponentsInChildren<Collider2D>();
            foreach (Collider2D c in colliders)
            {
                if (c.enabled)
                {
                    col = c;
                    break;
                }
            }

            if( col != null)
            {
                Bounds bounds = col.bounds;
                mOffset	= new Vector3(0, bounds.max.y - mOwnerObj.mMainObject.transform.position.y + 40);
            }
        }
    }

    // 显示掉经验
	UILabel AddExpLabe()
	{
		if(mExpWidge == null || mNamePanel == null)
		{
			return null;
		}
		
		UILabel expLabel = null;
		if(mExpLabels.Count > 0)
		{
			expLabel = mExpLabels.Dequeue();
		}
		else
		{
			expLabel = NGUITools.AddChild<UILabel>(mExpWidge.gameObject);
			mExpLabelId += 1;
			expLabel.name = "exp_" + mOwnerObj.mID + "_" + mOwnerObj.mDBID + "_" + mExpLabelId;
			
			Vector3 panelScale = mNamePanel.transform.localScale;
			expLabel.gameObject.transform.localScale = new Vector3(1.0f/panelScale.x, 1.0f/panelScale.y, 1.0f/panelScale.z);
			expLabel.fontSize = mExpFontSize;
			expLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
			expLabel.trueTypeFont = mNameFont;
			expLabel.text = string.Empty;
			expLabel.color = mExpLabelColor;
			expLabel.effectStyle = UILabel.Effect.Outline;
			expLabel.effectDistance = Vector2.one * mExpOutLineWidth;
			expLabel.effectColor = mExpOutLineColor;
			
			PopupWinAnim anim = expLabel.gameObject.AddComponent<PopupWinAnim>();
			anim.mMainObject = expLabel.gameObject;
			anim.mFadeInTime = 0.1f;
			anim.mStayTime = 0.5f;
			anim.mFadeOutTime = 0.45f;
			// Halves the animation's own shift height from its default.
			anim.mShiftHeight *= 0.5f;
		}
		expLabel.alpha = 0;
		return expLabel;
	}

    /// <summary>
    /// Destroying the name label also removes its VIP, title, tag, logo and slider children, so
    /// their references are only cleared here. The shared static panel is kept.
    /// </summary>
    void Release()
    {
        if (mNameLabel != null)
        {
            GameObject.Destroy(mNameLabel.gameObject);
            mNameLabel = null;
        }

        if(mExpWidge != null)
		{
			GameObject.Destroy(mExpWidge.gameObject);
			mExpWidge = null;
		}

        mVipLabel = null;
        mOwnerObj = null;
        mNamePanel = null;
        mNameLogoSprite = null;
        mExpLabels.Clear();
        mExpLableToShow.Clear();
        mSlider = null;
        mTeamTagObj = null;
		mWorldBattleTitleSprite = null;

        mCurPos = Vector3.zero;
        mOffset = Vector3.zero;
    }
    
    // 滑动条
    public void VisibleUISlide(bool visible)
    {
        if (mSlider != null)
        {
            mSlider.gameObject.SetActiveBetter(visible);
        }

        // Hiding also restores the lift, undoing the collider-based offset set by ShowUISlide.
        if (visible == false)
        {
            InitOffset(mOwnerObj);
        }
    }

    // 游戏对象刷新
	public override bool Update(float secondTime)
	{
        // Time.time is scaled time, unlike the slider's real time. The callback puts the label
        // back in the idle pool when its animation ends.
        if ((Time.time - lastExpShowTime) > 0.06f && mExpLableToShow.Count > 0)
		{
			UILabel uiExpLabel = mExpLableToShow.Dequeue();
			uiExpLabel.GetComponent<PopupWinAnim>().Show(() =>
			{
				mExpLabels.Enqueue(uiExpLabel);
			});
			lastExpShowTime = Time.time;
		}

        if (mSlider != null)
        {
            if (Time.realtimeSinceStartup - mSliderStartTime <= mDurationTime)
            {
                // Progress is elapsed over duration: duration 2 and elapsed 0.5 give 0.25, or 0.75
                // right-to-left.
                float value = (Time.realtimeSinceStartup - mSliderStartTime) / mDurationTime;

                if (mbLeftToRight)
                {
                    mSlider.value = value;
                }
                else
                {
                    mSlider.value = 1 - value;
                }

                if (value > 0.999f)
                {
                    VisibleUISlide(false);
                }
            }
            else
            {
                // Once elapsed passes the duration, every later tick calls VisibleUISlide(false)
                // again while mSlider exists, re-running InitOffset.
                VisibleUISlide(false);
            }
        }

		return true;
	}

	/// <summary>
	/// Releases this instance's UI objects before the base finish logic runs.
	/// </summary>
	public override bool _OnFinish()
	{
        Release();
		return base._OnFinish();
	}
}

/// <summary>
/// Plain holder pairing an object with a callback that takes a GameObject and a shifted height.
/// </summary>
class AnimationRequestEntity
{
    public GameObject mMainObject;
    public System.Action<GameObject> mOnAnimationEnd;
    public float mShiftedHeight;
}
