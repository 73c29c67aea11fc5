/*
 * Defines the base class for objects in the battle system, holding their config rows, HP, camp,
 * position, AI node, effects and model hierarchy. The constructor creates an empty root
 * GameObject, and SetFactory must come before Init, because Init and GetObjectType call into
 * mFactory. Init loads the config row, fills HP, builds the model under the root (InitLevel, then
 * CreateMainObject, InitClearModel, CreateModel and _CreatePart), then applies scale and light
 * color through SetMainObject and creates the HP bar. HP changes go through ChangeHp, which marks
 * death once and calls OnDead. Dispose runs OnDestroy and then destroys the root, and many virtual
 * members are left as hooks that do nothing or return fixed defaults here.
 */
using UnityEngine;

///------------------------------------------------------
/// <summary>
/// 战斗系统的游戏对象基类   
/// </summary>
public class BaseObject : System.IDisposable
{
	/// <summary>
	/// Read each time a BaseObject is constructed to size mAttackStage, so changing it affects only
	/// objects created afterwards.
	/// </summary>
	public static int msAttackStageNum = 3;
	public static float msHpBarWidth = 0.9f;
	public static float msHpBarHeight = 0.1f;
	/// <summary>
	/// Passed to SetLightColor by OnInitModelObject whenever a root model is set; the base
	/// SetLightColor does nothing with it.
	/// </summary>
	public static Color mModelAddColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);

	public int mConfigIndex;
	public ObjectFactory mFactory;
	public DataTable.DataRecord mConfigRecord;
	public DataTable.DataRecord mLevelRecord;
	public GameObject mMainObject;
	public AINode mAINode;
	public ObjectAI mCurrentAI;
	/// <summary>
	/// Finished by OnDestroy and by InitClearModel; only InitClearModel also clears the reference.
	/// </summary>
	public Logic.tEvent mFadeInOrOutEvent;
	public ObjectEvent mOutlineEvt;
	public int mAreaID;
	public bool mbVisible;
	public bool mbAIStoping;
	/// <summary>
	/// Set by ChangeHp, Die and OnDestroy; once true, ChangeHp and Die stop changing HP.
	/// </summary>
	public bool mDied;
	/// <summary>
	/// Only a flag set by Destroy and read through NeedDestroy; the GameObject is released by
	/// Dispose.
	/// </summary>
	public bool mNeedDestroy;
	public bool mbIsCriticalStrike;
	public bool mbIsStrickenCriticalStrike;
	public bool mbSuperArmor;
	public EObjectState mState;
	public ProgressBar mShowHpBar;
	/// <summary>
	/// Written by SetCurrentEnemy and cleared in OnDestroy.
	/// </summary>
	protected BaseObject mEnemy;
	public int mTempTotalDamage;
	public string mName;
	public bool mIsInSilentMode;
	/// <summary>
	/// Logical position returned by GetPosition; InitPosition, InitPos and SetPosition keep it in
	/// step with the root transform, but moving the transform directly does not update it.
	/// </summary>
	protected Vector3 mPosition;
	public int mID = -1;
	public int mCamp = -1;
	public int mServerID = -1;
	public int mMaxHp = 1;
	public int mHp = 1;
	public float mConfigMoveSpeedX = 400f;
	public float mConfigMoveSpeedY = 300f;
	public int mLevel = 1;
	public float mAttack = 1f;
	/// <summary>
	/// Length is msAttackStageNum as it was when this instance was constructed.
	/// </summary>
	public AttackState[] mAttackStage = new AttackState[msAttackStageNum];
	public int mDBID = -1;
	public ModelScale mModelScale = new ModelScale();
	/// <summary>
	/// Holds only effects created by AttachEffect; ClearEffect finishes and empties them, while
	/// effects from PlayEffect are not tracked here.
	/// </summary>
	private System.Collections.Generic.List<BaseEffect> mEffectList = new System.Collections.Generic.List<BaseEffect>();
	/// <summary>
	/// One reusable hit-effect event per effect index, created lazily by ApplyHitEffect.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, Logic.tEvent> mHitEffectList = new System.Collections.Generic.Dictionary<int, Logic.tEvent>();

	/// <summary>
	/// The root exists from construction onwards, which CreateMainObject(int) and InitClearModel
	/// depend on, since both return early when it is missing.
	/// </summary>
	public BaseObject()
	{
		mMainObject = new GameObject("_role_");
		GameCommon.Attach(MainStart.msSceneNode, mMainObject);
	}

	public OBJECT_TYPE GetObjectType()
	{
		// Needs SetFactory to have been called first, otherwise mFactory is null here.
		return mFactory.GetObjectType();
	}

	/// <summary>
	/// 获得配置表中的数值
	/// </summary>
	public Data GetConfig(string keyIndex, bool bMustConfig = true)
	{
		// Looks in the object's config row first and falls back to the level row, so a key present
		// in both returns the config row's value; when neither has it, Data.NULL is returned and
		// an error is logged only if bMustConfig and CommonParam.LogToFile are both set.
		if (mConfigRecord == null)
		{
			LOG.logError("Object config is null > " + GetObjectType().ToString());
			return Data.NULL;
		}

		Data retData = mConfigRecord.get(keyIndex);
		if (retData.mObj != null)
		{
			return retData;
		}
		if (mLevelRecord != null)
		{
			retData = mLevelRecord.get(keyIndex);
			if (retData.mObj != null)
			{
				return retData;
			}
		}
		
		if (bMustConfig && CommonParam.LogToFile)
		{
			LOG.logError("no exist config > " + keyIndex);
		}
		return Data.NULL;
	}

	public void Log(LOG_LEVEL level, string info)
	{
		Logic.EventCenter.Log(level, info);
	}

	public void SetFactory(ObjectFactory fact)
	{
		mFactory = fact;
	}

	/// <summary>
	/// 根据配置表id进行初始化
	/// </summary>
	public virtual bool Init(int configIndex, int level)
	{
		// Returns false when the factory has no row for this index and level, leaving the rest of
		// the object uninitialised apart from mConfigIndex.
		mConfigIndex = configIndex;
		mConfigRecord = mFactory.GetConfig(mConfigIndex, level);
		if (mConfigRecord == null)
		{
			LOG.logError("Object config no exist >" + (configIndex).ToString() + ", level>" + level.ToString());
			return false;
		}
		
		mbSuperArmor = (bool)mConfigRecord["SUPERARMOR"];

		// HP is filled from GetMaxHp before InitLevel builds the model; in the base class that is
		// mMaxHp, which starts at 1.
		SetAttributeByLevel();
		InitLevel(level);
		// Re-sets the existing root so OnInitModelObject applies SCALE and the light color after
		// the model parts are created, since CreateMainObject(int) does not call SetMainObject
		// itself.
		SetMainObject(mMainObject);

		CreateHpBar();
		mName = (string)mConfigRecord["NAME"];
		return true;
	}

	/// <summary>
	/// 初始化等级
	/// </summary>
	public virtual bool InitLevel(int level)
	{
		// Stores the level, and rebuilds the model only when the row's MODEL index is above zero.
		mLevel = level;
		if (mConfigRecord != null && (int)mConfigRecord["MODEL"] > 0)
		{
			CreateMainObject((int)mConfigRecord.getData("MODEL"));
		}
		return true;
	}

	/// <summary>
	/// 设置id
	/// </summary>
	public void SetID(int id)
	{
		mID = id;
	}

	/// <summary>
	/// 获取ID
	/// </summary>
	public int GetID()
	{
		return mID;
	}

	/// <summary>
	/// 设置阵营ID
	/// </summary>
	public void SetCamp(int campID)
	{
		mCamp = campID;
	}

	/// <summary>
	/// 获取阵营ID
	/// </summary>
	public int GetCamp()
	{
		return mCamp;
	}

	/// <summary>
	/// 是否与对象处于同一阵营
	/// </summary>
	public virtual bool IsSameCamp(BaseObject other)
	{
		// A null object is never treated as being in the same camp.
		if (other == null)
		{
			return false;
		}
		return mCamp == other.GetCamp();
	}

	/// <summary>
	/// 设置区域id
	/// </summary>
	public void SetArea(int areaID)
	{
		mAreaID = areaID;
	}

	/// <summary>
	/// 销毁
	/// </summary>
	public virtual void Destroy()
	{
		// Only marks the object; nothing is released until Dispose.
		mNeedDestroy = true;
	}

	public bool NeedDestroy()
	{
		return mNeedDestroy;
	}

	public virtual bool NeedDeadBeat()
	{ 
		return true;
	}

	public virtual bool NeedApplyHitStiff()
	{
		return true;
	}

	/// <summary>
	/// Runs OnDestroy while the root still exists so overrides can clean up its children, then
	/// destroys the root and drops the reference; a second call still runs OnDestroy but skips the
	/// destroy.
	/// </summary>
	public void Dispose()
	{
		OnDestroy();
		if (mMainObject != null)
		{
			GameObject.Destroy(mMainObject);
		}
		mMainObject = null;
	}

    // 销毁前调用
    public virtual void OnDestroy()
    { 
		// Stops the AI through mAINode; without a node this does nothing.
		StopAI();
		mEnemy = null;
		// 结束标记的事件
		if (mFadeInOrOutEvent != null)
		{
			mFadeInOrOutEvent.Finish();
		}

        if (mShowHpBar != null)
        {
            mShowHpBar.Destroy();
			mShowHpBar = null;
        }
        #region 当会场景中的时候把对象删除
		// Children are destroyed here, and the root itself is destroyed by Dispose.
		if (mMainObject != null)
		{
			foreach(Transform child in mMainObject.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		// Marks the object dead without calling OnDead, so IsDead reports true after teardown.
		mDied = true;
        ClearEffect();
		#endregion
	}

	public bool IsDead()
	{
		return mDied;
	}

	/// <summary>
	/// Stops the AI only when the current AI reports that it must finish on death; otherwise it
	/// keeps running in the DEAD state.
	/// </summary>
	public virtual void OnDead()
	{
		mState = EObjectState.DEAD;
		if (mCurrentAI != null)
		{
			if (mCurrentAI.NeedFinishOnDead())
			{
				StopAI();
			}
		}
	}

	public virtual float GetHitFlyHpRate()
	{
		return 0.0f;
	}

	public virtual void RecordHitFlyHp(int hp)
	{}

	/// <summary>
	/// Reuses a finished pooled text with the same font and hint when one exists; otherwise it
	/// starts a new UI_PaoPaoText event and registers it with the pool, and shows nothing if the
	/// event cannot be created.
	/// </summary>
	public void ShowPaoPao(string strInfo, PAOTEXT_TYPE showFont, PAOTEXT_HINT hint = PAOTEXT_HINT.HINT_NONE)
	{
		UI_PaoPaoText pText = PaoTextPool.FindFinishText(showFont, hint);
		if (pText == null)
		{
            UI_PaoPaoText text = Logic.EventCenter.Self.StartEvent("UI_PaoPaoText") as UI_PaoPaoText;
			if (text != null)
			{
				text.Start(this, hint, strInfo, showFont);
				PaoTextPool.OnCreateText(text, showFont,hint);
			}
		}
		else
		{
			pText.SetFinished(false);
			pText.ResetStart(this, hint, strInfo);
		}
	}

	/// <summary>
	/// 应用伤害
	/// </summary>
	public virtual void ApplyDamage(int damage)
	{
		// The value is added to mHp as a signed delta by ChangeHp, so it lowers HP only when it is
		// negative.
		ChangeHp(damage);
	}

	/// <summary>
	/// 显示血
	/// </summary>
	public virtual void ShowHp()
	{
		if(mShowHpBar != null)
		{
			mShowHpBar.SetValue(GetHp(), GetMaxHp());
		}
	}

	/// <summary>
	/// 播出表情动作
	/// </summary>
	public virtual ulong PlayExpression(int nExpressionIndex, int priority = 0)
	{
		return 0;
	}

	/// <summary>
	/// 停止表情动作
	/// </summary>
	public virtual void StopExpression(ulong expressionID)
	{
	}

	/// <summary>
	/// 播放一个技能特效
	/// </summary>
	/// <param name="effectIndex">技能特效id</param>
	/// <param name="targetObject">击打对象</param>
	public virtual BaseEffect PlayEffect(int effectIndex, BaseObject targetObject = null)
	{
		// Any exception from CreateEffect is swallowed and null is returned; the effect is not
		// added to mEffectList.
		try
		{
    		return BaseEffect.CreateEffect(this, targetObject, effectIndex);
		}
		catch{
			return null;
		}
	}

	/// <summary>
	/// 给对象添加一个特效
	/// </summary>
	public virtual BaseEffect AttachEffect(int effectIndex)
	{
		// Unlike PlayEffect, this does not catch exceptions; a created effect is kept so
		// ClearEffect can finish it later.
		BaseEffect effect = BaseEffect.CreateEffect(this, null, effectIndex);
		if (effect != null)
		{
			mEffectList.Add(effect);
		}
		return effect;
	}

	/// <summary>
	/// Null entries are skipped, and the list is emptied afterwards whether or not any effects were
	/// present.
	/// </summary>
	public virtual void ClearEffect()
	{ 
		foreach (BaseEffect effect in mEffectList)
		{
			if (effect != null)
			{
				effect.Finish();
			}
		}
		mEffectList.Clear();
	}

	/// <summary>
	/// 释放技能
	/// </summary>
	public virtual Skill FreeDoSkill(int skillIndex, BaseObject target, int skillLevel)
	{
		// The skill's TYPE column names the event to start, and the skill runs through the global
		// EventCenter rather than mAINode, so it does not replace the current AI; it is finished
		// and null is returned if Init fails.
		DataTable.DataRecord skillRecord = DataCenter.mSkillConfigTable.GetRecord(skillIndex);
		if(skillRecord == null)
			return null;
		string skillType = (string)skillRecord.getData("TYPE");
		Skill skill = Logic.EventCenter.Self.StartEvent(skillType) as Skill;
		if (skill != null)
		{
			skill.mIsFreeSkill = true;
			if (skill.Init(this, target, skillIndex, skillLevel))
			{
				return skill;
			}
			skill.Finish();
		}
		return null;
	}
	public virtual void OnStartSkill(int skillIndex)
	{ 
	}
	/// <summary>
	/// 释放技能
	/// </summary>
	public virtual Skill DoSkill(int skillIndex, BaseObject target = null, Logic.tEvent extData = null, int skillLevel = 1)
	{
		// Requires an AI node, since the skill is started as the node's AI; if the skill does not
		// allow movement, movement stops before OnStartSkill, and extData is attached only after
		// Init succeeds.
		if (mAINode == null)
		{
			LOG.logError("Now ai node is null >" + GetID().ToString());
			return null;
		}
		DataTable.DataRecord skillRecord = DataCenter.mSkillConfigTable.GetRecord(skillIndex);
		if (skillRecord == null)
			return null;
		string skillType = (string)skillRecord.getData("TYPE");

		Skill skill = mAINode.StartAI(skillType) as Skill;
		if (skill != null &&
			skill.Init(this, target, skillIndex, skillLevel))
		{
			if (!skill.AllowMove())
			{
				StopMove(false, false);
			}
			skill.mLogicData            = extData;
			OnStartSkill(skillIndex);
			return skill;
		}

		if (skill != null)
		{
			skill.Finish();
		}
		return null;
	}

	/// <summary>
	/// 结束眩晕技能，返回是否悬浮(0,1,-1)
	/// </summary>
	public virtual int HitFlyFinishSkill()
	{
		return 0;
	}

	public virtual AffectBuffer StartAffect(BaseObject startObject, int affectConfig)
	{
		return null;
	}

    public virtual POS GetMapPos()
    {
        return new POS();
    }

	public virtual float GetTopHeight()
	{
		return 1.5f;
	}

	public virtual void StopMove(bool bStopJump = false, bool bCallBack = true)
	{}

	public virtual void OnMapScaleOrMoved()
	{
	}

	/// <summary>
	/// 防御开始
	/// </summary>
	public virtual void OnStartDefense()
	{ 
	}

	/// <summary>
	/// 回原点
	/// </summary>
	public virtual void OnGoBackHome()
	{ 
	}

	public virtual void SetVisibleHp(bool bShow)
	{
		if (mShowHpBar != null)
		{
			mShowHpBar.SetVisible(bShow);
		}
	}

	/// <summary>
	/// Places the bar above the root at GetTopHeight: a root at (2, 0, 5) puts the bar at (2, 1.5,
	/// 5) with the base height of 1.5.
	/// </summary>
	public virtual void _UpdateHpBarPos()
	{
		if (mShowHpBar == null || mMainObject == null)
		{
			return;
		}
		Vector3 pos = mMainObject.transform.position;
		mShowHpBar.SetPos(new Vector3(pos.x, pos.y + GetTopHeight(), pos.z));
	}

	//-------------------------------- Logic ---------------------------------------------

	/// <summary>
	/// 开始消失
	/// </summary>
	public virtual void StartFadeOut()
	{ 
	}

	/// <summary>
	/// 设置显示模型主体
	/// </summary>
	public bool SetMainObject(GameObject obj)
	{
		// Replaces the root reference without destroying the previous one, runs OnInitModelObject
		// for a non-null object, and reports whether a root is now set.
		mMainObject  = obj;
		if (mMainObject != null)
		{
			OnInitModelObject();
		}
		return mMainObject != null;
	}

	public void SetLayer(int layer)
	{
		if (mMainObject != null)
		{
			GameCommon.SetLayer(mMainObject, layer);
		}
	}

	// 获得渲染层级
	public virtual int GetRenderOrder()
	{
		// Uses the first Renderer found under the root, inactive children included, and returns 0
		// when there is none.
		if (mMainObject != null)
		{
			Renderer rend = mMainObject.GetComponentInChildren<Renderer>(true);
			if (rend != null)
			{
				return rend.sortingOrder;
			}
		}
		return 0;
	}
	/// <summary>
	/// A SCALE of zero or below keeps the current scale; otherwise InitScale sets it and records it
	/// as the original scale.
	/// </summary>
	public virtual void OnInitModelObject()
	{
		float scale = GetConfig("SCALE", true);
		if (scale > 0.00001f)
		{
			InitScale(scale);
		}
		SetLightColor(mModelAddColor);
	}

	/// <summary>
	/// 点击可选择对象
	/// </summary>
	public virtual void OnClickSelect(bool bSelect)
	{
	}

    public virtual void OnStartDrop()
    {
    }

	// 设置模型光照颜色,子类实现
	public virtual void SetLightColor(Color lightColor)
	{
	}

	/// <summary>
	/// 根据模型名称创建模型
	/// </summary>
	public bool CreateMainObject(string objName)
	{
		// Loads the prefab under the models folder of Resources and makes the new instance the
		// root; the previous root is left as it is, and the instance is not attached to the scene
		// node.
		objName = "models/" + objName;
        Object temp = Resources.Load(objName, typeof(GameObject));
		if (temp != null)
		{
            return SetMainObject((Object.Instantiate(temp) as GameObject));
		}
		return false;
	}

	/// <summary>
	/// 根据模型ID创建模型
	/// </summary>
	public virtual bool CreateMainObject(int modelIndex)
	{
		// Needs the root created by the constructor; it clears the existing children and builds
		// the main part, and if that fails it destroys any children created along the way.
		if (mMainObject == null)
			return false;

       InitClearModel();
        if (CreateModel(modelIndex, eModelPart.eMain))
        {
            return true;
        }
        // 主模型加载失败，删除所创建的所有子模型
        foreach (Transform child in mMainObject.transform)
        {
            child.gameObject.active = false;
            UnityEngine.Object.Destroy(child.gameObject);
		}
		return false;
	}

	/// <summary>
	/// Runs backwards because detaching a child shifts the later indices; each child is
	/// deactivated, queued for destruction (which Unity defers to the end of the frame) and
	/// detached at once, so the children are gone immediately before new parts are added.
	/// </summary>
	public virtual void InitClearModel()
	{
		if (mMainObject == null)
			return;

		if(mFadeInOrOutEvent != null)
		{
			mFadeInOrOutEvent.Finish();
			mFadeInOrOutEvent = null;
		}

		for (int i = mMainObject.transform.childCount - 1; i >= 0; --i)
		{
			Transform child = mMainObject.transform.GetChild(i);
			child.gameObject.active = false;
			GameObject.Destroy(child.gameObject);
			child.gameObject.transform.parent = null;
		}
	}

	// 创建模型
	public virtual bool CreateModel(int modelIndex, eModelPart part)
	{
		// ANIMATION is optional, and a controller that fails to load is logged while the body is
		// still built without one; BODY is required, and on success SetVisible(mbVisible) makes
		// the new part match the stored visibility, which is false until SetVisible(true) has been
		// called.
		DataTable.DataRecord modelRecord = DataCenter.mModelTable.GetRecord(modelIndex);
		if (modelRecord != null)
		{
			string animCtrlPath = (string)modelRecord.getData("ANIMATION");
			string modelPath = (string)modelRecord.getData("BODY");
			RuntimeAnimatorController animCtrler = null;
			if (animCtrlPath != string.Empty)
			{
				animCtrler = Resources.Load(animCtrlPath, typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
				if(animCtrler == null)
				{
					Logic.EventCenter.Log(LOG_LEVEL.ERROR, "Anim control no exist > " + animCtrlPath);
				}
			}
			
			if (modelPath != string.Empty)
			{
				string texPath = (string)modelRecord.getData("BODY_TEX_1");
				GameObject body = _CreatePart(modelPath, mMainObject, animCtrler, texPath);

				if (body != null)
				{
					OnModelChanged();
					SetVisible(mbVisible);
					return true;
				}
			}
		}	
		return false;
	}

	/// <summary>
	/// 模型发生变化
	/// </summary>
	public virtual void OnModelChanged()
	{
	}

	// 改变模型的一个部位的模型
	public virtual void ChangeModelPart(int modelIndex, eModelPart part)
	{ 
	}
    // 开始改变模型所有的部位的模型
    public virtual void StartChangeModelAllPart()
    {
    }

	/// <summary>
	/// 添加模型部件
	/// </summary>
	public virtual GameObject AddModel(string prefabName)
	{
		// The part is parented under the root with zero local position and unit scale; null is
		// returned when there is no root or the prefab cannot be created.
		if (mMainObject != null)
		{
			GameObject partObj = GameCommon.CreateObject(prefabName);
			if (partObj != null)
			{
				partObj.transform.parent            = mMainObject.transform;
				partObj.transform.localPosition     = Vector3.zero;
				partObj.transform.localScale        = Vector3.one;
			}
			return partObj;
		}
		return null;
	}

	// 模型部件添加到父物体上
	public static bool _AppendPart(string partModelResName, GameObject bodyObj, GameObject parentObj, string textureResName)
	{
		// Only parts with a SkinnedMeshRenderer are attached; their root bone is rebound to the
		// bone of the same name under parentObj, so the mesh follows that skeleton, and a part
		// without one returns false unparented.
		if (partModelResName == string.Empty)
			return false;

		GameObject partObj = GameCommon.CreateObject(partModelResName);
		if (partObj != null)
		{
			SkinnedMeshRenderer skinRenderer = partObj.GetComponentInChildren<SkinnedMeshRenderer>() as SkinnedMeshRenderer;
			if (skinRenderer != null)
			{
				GameObject rootBone = GameCommon.FindObject(parentObj, skinRenderer.rootBone.name);
				if (rootBone != null)
				{
					skinRenderer.rootBone = rootBone.transform;
				}

				partObj.transform.parent = parentObj.transform;
				partObj.transform.localScale = Vector3.one;
				partObj.transform.localRotation = Quaternion.identity;
				partObj.transform.localPosition = Vector3.zero;
				
				if (textureResName != string.Empty)
				{
					Texture bodyTexture = GameCommon.LoadTexture(textureResName, LOAD_MODE.RESOURCE);
					if (bodyTexture != null)
					{
						GameCommon.SetObjectTexture(partObj, bodyTexture);
					}
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 创建模型的一个部分
	/// </summary>
	/// <param name="partModelResName">部分的模型名称</param>
	/// <param name="parentObj">父物体</param>
	/// <param name="animControl">动画控制器</param>
	/// <returns></returns>
	public static GameObject _CreatePart(string partModelResName, GameObject parentObj, RuntimeAnimatorController animControl, string textureResName)
	{
		// Disables root motion so animation cannot move the part's transform, assigns the given
		// controller even when it is null, and resets the local transform under the parent.
		if (partModelResName == string.Empty)
			return null;

		GameObject partObj = GameCommon.CreateObject(partModelResName);
		if (partObj != null)
		{
			// 创建子模型
			Animator animator = partObj.GetComponentInChildren<Animator>() as Animator;
			if (animator != null)
			{
				animator.applyRootMotion = false;
				animator.runtimeAnimatorController = animControl;
			}
			if (textureResName != string.Empty)
			{
				Texture bodyTexture = GameCommon.LoadTexture(textureResName, LOAD_MODE.RESOURCE);
				if (bodyTexture != null)
				{
					GameCommon.SetObjectTexture(partObj, bodyTexture);
				}
			}

			partObj.transform.parent          = parentObj.transform;
			partObj.transform.localRotation   = Quaternion.identity;
			partObj.transform.localPosition   = Vector3.zero;
			partObj.transform.localScale      = Vector3.one;
			return partObj;
		}
		Logic.EventCenter.Log(LOG_LEVEL.WARN, "Load fail > " + partModelResName);
		return null;
	}

	/// <summary>
	/// 设置缩放
	/// </summary>
	public virtual void SetScale(float s)
	{
		// Only hands the target to mModelScale; Update passes this object to
		// mModelScale.UpdateScale each frame.
		mModelScale.SetScale(new Vector3(s, s, s));
	}

	/// <summary>
	/// 设置缩放
	/// </summary>
	public virtual void SetScale(Vector3 s)
	{
		mModelScale.SetScale(s);
	}

	/// <summary>
	/// 初始化缩放(也刷新原来的缩放)
	/// </summary>
	public virtual void InitScale(float s)
	{
		// After the local scale is set, the resulting world scale is stored as mOrigineModelScale
		// for later scaling.
		_SetScale(new Vector3(s, s, s));
		if (mMainObject != null)
		{
			mModelScale.mOrigineModelScale = mMainObject.transform.lossyScale;
		}
	}

	/// <summary>
	/// Divides by the parent's local scale so that the world scale comes out as s under a single
	/// scaled parent: s = 2 under a parent scaled 0.5 gives a local scale of 4; scales higher up
	/// the hierarchy still multiply in.
	/// </summary>
	public virtual void _SetScale(Vector3 s)
	{
		if (mMainObject != null)
		{
			Vector3 temp = new Vector3();
			Transform parent = mMainObject.transform.parent;
			Vector3 parentScale = parent != null ? parent.localScale : Vector3.one;
			temp.x = s.x / parentScale.x;
			temp.y = s.y / parentScale.y;
			temp.z = s.z / parentScale.z;
			mMainObject.transform.localScale = temp;
		}
	}

	/// <summary>
	/// Unlike SetPosition, this ignores HoldMove and any hit-fly adjustment.
	/// </summary>
	public virtual void InitPosition(Vector3 pos)
	{
		if (mMainObject != null)
		{
			mMainObject.transform.position = pos;
		}
		mPosition = pos;
	}

	/// <summary>
	/// 初始化坐标
	/// </summary>
	public virtual void InitPos(float x, float y, float z)
	{
		mPosition.x = x;
		mPosition.y = y;
		mPosition.z = z;
		if (mMainObject != null)
		{
			mMainObject.transform.position = mPosition;
		}
	}

	/// <summary>
	/// 播放动画
	/// </summary>
	public bool PlayMotion(string motionName, Logic.tEvent callBack)
	{
		// Plays the motion once through PlayAnim when the root exists and the object is alive, and
		// returns false in every case.
		if (mMainObject != null && !IsDead())
		{
			PlayAnim(motionName, false);
		}
		return false;
	}

	/// <summary>
	/// 直接播放动作
	/// </summary>
	public virtual void PlayAnim(string animName)
	{
	}

	/// <summary>
	/// 播放动作
	/// </summary>
	public virtual bool PlayAnim(string animName, bool bLoop)
	{
		return false;
	}

    public virtual void PlayNextAnim(string animName, bool bLoop = true)
    {
    }

    /// <summary>
    /// 重设动画
    /// </summary>
    public virtual void ResetAnim()
    {
    }

	/// <summary>
	/// 播放配置表中动画
	/// </summary>
	public virtual void PlayConfigAnim(string animConfigField, bool bLoop)
	{ 
	}

	public virtual void ImmPlayAnim(string anim, bool bLoop = true)
	{
	}

	/// <summary>
	/// 取得当前动作名
	/// </summary>
	public virtual string GetCurrentAnimName()
	{
		return string.Empty;
	}

	/// <summary>
	/// 根据服务器返回的消息设置位置
	/// </summary>
	public virtual void SetPositionByServer(Vector3 pos)
	{
		// Server positions are not applied while the current scene is a PVPScene.
		if (!(GameScene.Self is PVPScene))
		{
			SetPosition(pos);
		}
	}


	/// <summary>
	/// 设置位置
	/// </summary>
	public virtual void SetPosition(Vector3 pos)
	{
		// While an unfinished AI_HitFlyStiff is current, it may adjust the target position using
		// the old mPosition, and HoldMove is not checked; otherwise HoldMove returning true drops
		// the update. The HP bar is not moved here.
		AI_HitFlyStiff flyStiff = mCurrentAI as AI_HitFlyStiff;
		if (flyStiff != null && !flyStiff.GetFinished())
		{
			flyStiff.OnChangePosition(ref pos, mPosition);
		}
		else if (HoldMove())
		{
			return;
		}

		if (mMainObject != null)
		{
			mMainObject.transform.position = pos;
		}
		mPosition = pos;
	}

	/// <summary>
	/// 位置改变
	/// </summary>
	public virtual void OnPositionChanged()
	{
		_UpdateHpBarPos();
	}

	/// <summary>
	/// 看向敌人
	/// </summary>
	public virtual void OnLookEnemy()
	{ 
	}

	// 强制锁住不能移动
	public virtual bool HoldMove()
	{ 
		return false;
	}
	// 强制不播放动画
	public virtual bool HoldAnim()
	{
		return false;
	}

	/// <summary>
	/// 设置方向
	/// </summary>
    public virtual void SetLookDirection(Vector3 lookPos, bool bAlwaySet = false)
    {
		// When the config sets LOCK_MOVE, the facing is left unchanged.
		if (mMainObject != null && !(bool)GetConfig("LOCK_MOVE"))
		{
			mMainObject.transform.LookAt(lookPos);
		}
    }
	/// <summary>
	/// 设置方向
	/// </summary>
	public virtual void SetDirection(float x, bool bAlwaySet = false)
	{
		// Looks at a point offset along world X from the logical position, so the sign of x picks
		// the facing: -1 turns the object towards -X.
		SetLookDirection(GetPosition() + new Vector3(x, 0), bAlwaySet);
	}

	/// <summary>
	/// 获得方向
	/// </summary>
	public virtual Vector3 GetDirection()
	{
		if (mMainObject != null)
		{
			return mMainObject.transform.rotation * Vector3.forward;
		}
		return Vector3.forward;
	}

	public virtual Quaternion QuDirection()
	{
		if (mMainObject != null)
		{
			return mMainObject.transform.rotation;
		}
		return Quaternion.identity;
	}

	/// <summary>
	/// 获取受到攻击时的位置
	/// </summary>
	public virtual Vector3 GetAttackPoint()
	{ 
		return GetPosition();
	}

	/// <summary>
	/// 获得当前位置
	/// </summary>
	public Vector3 GetPosition()
	{
		return mPosition;
	}

	/// <summary>
	/// 获得的当前身体中心点
	/// </summary>
	public virtual Vector3 GetBodyCenter()
	{
		return GetPosition();
	}

	public virtual Vector3 GetBodyPos()
	{
		return GetPosition();
	}

	/// <summary>
	/// 获得的当前身体头顶上点
	/// </summary>
	public virtual Vector3 GetBodyTopPos()
	{
		return GetPosition();
	}

	/// <summary>
	/// 开始初始化AI
	/// </summary>
	public AINode StartAINode(string nodeName)
	{
		// The old node is stopped, finished and freed only after the new one is created; if
		// creation fails, the old node stays and an error is logged.
		AINode node = Logic.EventCenter.Start(nodeName) as AINode;
		if (node != null)
		{
			node.mOwner = this;
			if (mAINode != null)
			{
				mAINode.Stop();
				mAINode.Finish();
				mAINode.Free();
			}
			mAINode   = node;
		}
		else
		{
			LOG.logError("No exist ai node >" + nodeName);
		}
		return node;
	}

	/// <summary>
	/// 开始AI
	/// </summary>
	public virtual ObjectAI StartAI(string aiName)
	{
		if (mAINode == null)
		{
			LOG.logError("AINode is null");
			return null;
		}
		return mAINode.StartAI(aiName);
	}

	/// <summary>
	/// 开始初始化AI
	/// </summary>
	protected virtual AINode StartAI()
	{
		return null;
	}

	/// <summary>
	/// 终止AI
	/// </summary>
	public void StopAI()
	{
		if (mAINode != null)
		{
			mAINode.StopAI();
		}
	}

	/// <summary>
	/// 开始一个事件
	/// </summary>
	public virtual Logic.tEvent _StartEvent(string evtName)
	{
		// The event's owner is set only when it is an ObjectEvent.
		Logic.tEvent retEvt = Logic.EventCenter.Self.StartEvent(evtName); ;
		ObjectEvent objEvt = retEvt as ObjectEvent;
		if (objEvt != null)
		{
			objEvt.SetOwner(this);
		}
		return retEvt;
	}

	/// <summary>
	/// 开始运行
	/// </summary>
	public virtual void Start()
	{ 
	}

	/// <summary>
	/// 创建血条
	/// </summary>
	public virtual void CreateHpBar()
	{ 
		_UpdateHpBarPos();
	}

	/// <summary>
	/// 更改数据(对象工厂，配置表，等级，附加配置表),要让所有的数据都正确
	/// </summary>
	public virtual bool ChangeData(NiceData objectData)
	{
		return true;
	}

	/// <summary>
	/// 将要移动到新的位置
	/// </summary>
	public virtual void OnWillMoveTo(ref Vector3 targetPos)
	{
	}

	/// <summary>
	/// 移动结束
	/// </summary>
    public virtual void OnMoveEnd()
    {
    }

    public virtual void OnGoldChanged()
    {
    }

    public virtual void OnFoodChanged()
    {
    }

    public virtual void OnStoneChanged()
    {
    }

	/// <summary>
	/// 每帧update
	/// </summary>
	public virtual void Update(float onceTime)
	{
		mModelScale.UpdateScale(this);
	}

	public virtual bool IsAnimStoped()
	{
		return true;
	}

	/// <summary>
	/// 寻找最近的敌人
	/// </summary>
	public virtual BaseObject FindNearestEnemy()
	{
		// Scans every managed object, keeping enemies within LookBound, with -1 marking that none
		// has been found yet; the first of equally near objects wins, and null means none
		// qualified.
		float nearestDistance = -1;
		BaseObject retEnemy = null;
		foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
		{
			if (obj != null && IsEnemy(obj))
			{
				float dis = Vector3.Distance(GetPosition(), obj.GetPosition());
				if (dis <= LookBound())
				{
					if (nearestDistance < 0 || dis < nearestDistance)
					{
						nearestDistance = dis;
						retEnemy = obj;
					}
				}
			}
		}
		return retEnemy;
	}

	// 设置当前要攻击的敌人
	public virtual bool SetCurrentEnemy(BaseObject enemy)
	{
		mEnemy = enemy;
		return true;
	}

	public BaseObject GetCurrentEnemy()
	{
		return mEnemy;
	}

	/// <summary>
	/// 随机取得战斗的敌人
	/// </summary>
	public virtual BaseObject GetCampEnemy()
	{
		return null;
	}

	/// <summary>
	/// 是否与参数对象处于同一个路径上
	/// </summary>
	public virtual bool IsSamePath(BaseObject obj)
	{
		return true;
	}

	/// <summary>
	/// 是否锁定移动
	/// </summary>
	public virtual bool LockMove()
	{
		if (mConfigRecord != null)
		{
			return (bool)mConfigRecord["LOCK_MOVE"];
		}
		return false;
	}

	/// <summary>
	/// 移动到指定坐标
	/// </summary>
	public virtual bool MoveTo(Vector3 targetPos, ObjectAI finishAI = null, WalkPath targetPath = null)
	{
		return false;
	}

	public virtual bool ChangeAction(ActionState moveState)
	{ 
		return true;
	}

	/// <summary>
	/// 是否允许镜头更新高度
	/// </summary>
	public virtual bool AllowCameraUpdateHeight()
	{
		return true;
	}
	/// <summary>
	/// 技能击打某个对象
	/// </summary>
	public virtual bool ApplySkillHit(SkillPart skillPart)
	{
		return true;
	}
	/// <summary>
	/// 被技能打后直立
	/// </summary>
	public virtual void OnStandUpByHit()
	{ 
	}

	/// <summary>
	/// Adds the config's SKILL_DAMAGE and caps the total at this object's current mHp: 50 plus 10
	/// with mHp 40 gives 40.
	/// </summary>
	public virtual int TotalDamage(BaseObject targetObject, int damageValue, Skill skill)
	{
		// 总伤害
		int currentDamage = damageValue + (int)GetConfig("SKILL_DAMAGE");
		if (currentDamage > mHp)
		{
			currentDamage = mHp;
		}
		return currentDamage;
	}

	public virtual SkillInfo GetAttackSkill()
	{
		return new SkillInfo();
	}

	/// <summary>
	/// 平A指定的位置
	/// </summary>
	public virtual void Attack(Vector3 attackPos)
	{
	}

	public virtual bool Attack(BaseObject target)
	{
		Logic.EventCenter.Log(LOG_LEVEL.ERROR, "No config attack skill >" + mConfigIndex.ToString());
		return false;
	}

	public virtual void OnAttackFinish()
	{
		mState = EObjectState.IDLE;
	}

	/// <summary>
	/// 播放击打动作
	/// </summary>
	public virtual void PlayHitAnim(bool bGeDang, bool bPlay, bool bNextIdleAnim)
	{
	}

	/// <summary>
	/// True only while a combination skill's current step is unfinished and flagged mbWuDi.
	/// </summary>
	public virtual bool NowWuDi()
	{
		CombinationSkill comSkill = mCurrentAI as CombinationSkill;
		if (comSkill != null &&
			comSkill.mCurrent != null &&
			!comSkill.mCurrent.GetFinished() &&
			comSkill.mCurrent.mbWuDi)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The config flag takes precedence; otherwise the current skill grants super armor until its
	/// apply phase finishes.
	/// </summary>
	public virtual bool IsSuperArmor()
	{
		if (mbSuperArmor)
		{
			return mbSuperArmor;
		}

		Skill skill = mCurrentAI as Skill;
		if (skill != null && !skill.mbApplyFinish &&
			skill.mbSuperArmor)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 是否是敌人阵营
	/// </summary>
	public virtual bool IsEnemy(BaseObject other)
	{
		// Because && binds tighter than ||, this rejects null, rows without config, dead objects
		// whose row sets DEAD_LOCK_MOVE, and traps.
		if (other == null || other.mConfigRecord == null || other.IsDead() && (bool)other.mConfigRecord["DEAD_LOCK_MOVE"] || (bool)other.mConfigRecord["IS_TRAP"])
		{
			return false;
		}

		// Enemy checks need the player character to exist.
		if (Character.Self == null)
		{
			return false;
		}
		
		// An object in a nonzero area further than the player's area treats nothing as an enemy.
		if (mAreaID != 0 && mAreaID > Character.Self.mAreaID)
		{
			return false;
		}

		// Camp 0 never counts as an enemy, and the other object's IsFriend view of this object
		// also vetoes it.
		return other.GetCamp() != 0 &&
			other != this &&
			!other.IsDead() &&
			!IsSameCamp(other) &&
			!other.IsFriend(this);
	}

	/// <summary>
	/// 是否是友方
	/// </summary>
	public virtual bool IsFriend(BaseObject other)
	{
		return false;
	}
	/// <summary>
	/// 可视寻敌的距离
	/// </summary>
	public virtual float LookBound()
	{
		// Returns 0 without a config row, so FindNearestEnemy then only accepts objects at zero
		// distance.
		if (mConfigRecord == null)
		{
			LOG.logError("Object config is null > " + GetObjectType().ToString());
			return 0;
		}
		
		return mConfigRecord.get("LOOK_RANGE");
	}

	/// <summary>
	/// 返回技能攻击范围
	/// </summary>
	public float SkillBound(int skillIndex)
	{
		// Falls back to 1.0 when the index is not positive or the table distance is 0.0001 or
		// less.
		if (skillIndex > 0)
		{
			float distance = TableManager.GetData("Skill", skillIndex, "ATTACK_DISTANCE");
			if (distance > 0.0001f)
			{
				return distance;
			}
		}
		return 1.0f;
	}

	/// <summary>
	/// 是否在移动
	/// </summary>
	public virtual bool IsMoving()
	{
		return false;
	}

	/// <summary>
	/// 重置空闲
	/// </summary>
	public virtual void ResetIdle()
	{
		if (!IsDead())
		{
			mState = EObjectState.IDLE;
			OnIdle();
		}
	}

	/// <summary>
	/// 是否凝神状态
	/// </summary>
	public virtual bool HoldAI()
	{
		return false;
	}

	/// <summary>
	/// 进入空闲状态
	/// </summary>
	public virtual void OnIdle()
	{ 
	}

	/// <summary>
	/// 获得当前待机动作名
	/// </summary>
	public virtual string GetIdleAnim()
	{
		return CommonParam.IdleAnimName;
	}

	public virtual string GetBattleAnim()
	{
		return CommonParam.BattleIdleAnimName;
	}

	/// <summary>
	/// 播放待机动作
	/// </summary>
	public virtual void PlayIdleAnim(bool bNext)
	{
        // Does nothing if the idle animation is already playing; bNext queues it through
        // PlayNextAnim instead of playing it at once.
        if (GetCurrentAnimName() == GetIdleAnim())
        {
            return;
        }
        if (bNext)
        {
            PlayNextAnim(GetIdleAnim(), true);
        }
        else
        {
            PlayAnim(GetIdleAnim(), true);
        }
	}

    public virtual void PlayBattleIdleAnim(bool bNext = true)
    {
        if (GetCurrentAnimName() == GetBattleAnim())
        {
            return;
        }
        if (bNext)
        {
            PlayNextAnim(GetBattleAnim(), true);
        }
        else
        {
            PlayAnim(GetBattleAnim(), true);
        }
    }
	/// <summary>
	/// 设置模型是否显示
	/// </summary>
	public virtual void SetVisible(bool bV)
	{
		// The flag is stored even without a root so that CreateModel applies it later; only the
		// children are toggled, leaving the root and its components active, and the HP bar
		// follows.
		mbVisible = bV;
		if (mMainObject == null)
		{
			return;
		}

		if (mMainObject != null)
		{
			foreach(Transform child in mMainObject.transform)
			{
				child.gameObject.SetActiveBetter(bV);
			}
		}

		SetVisibleHp(bV);
	}

	/// <summary>
	/// 设置模型渲染是否显示
	/// </summary>
	public virtual void SetVisibleRender(bool bShow)
	{
		// Toggles renderers without changing active state; GetComponentsInChildren without
		// includeInactive skips renderers under inactive children.
		if (mMainObject == null)
		{
			return;
		}
		Renderer[] renders = mMainObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in renders)
		{
			rend.enabled = bShow;
		}
	}

	/// <summary>
	/// 设置模型是否投射和接收阴影
	/// </summary>
	public virtual void SetCastShadow(bool bCast)
	{
        // The model is shown first because GetComponentsInChildren skips inactive children, and it
        // is hidden again afterwards; the HP bar's visibility is toggled along with it.
        bool bV = mbVisible;
		// 先显示出模型，才能取得所有渲染器
		if (!bV)
		{
			SetVisible(true);
		}

		Renderer[] renders = mMainObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in renders)
		{
			rend.castShadows = bCast;
			rend.receiveShadows = bCast;
		}

        // 设置完成后，恢复隐藏
		if (!bV)
		{
			SetVisible(false);
		}
	}

	public virtual void OnHitDamage()
    {
    }

    /// <summary>
    /// Indices of zero or below are ignored; a new event is marked finished so it fires at once,
    /// while a hit on an index whose previous effect is still running is skipped, allowing one
    /// active effect per index.
    /// </summary>
    public virtual void ApplyHitEffect(int attackerID, int skillID, int effectIndex, float s, BoundBox damageRange)
	{
		if (effectIndex <= 0)
		{
			return;
		}
		
		Logic.tEvent temp;
		if (!mHitEffectList.TryGetValue(effectIndex, out temp))
        {
			temp = Logic.EventCenter.Start("TM_HitEffectEvent");
            TM_HitEffectEvent hitEffectEvent = temp as TM_HitEffectEvent;
			hitEffectEvent.mOwner = this;
			mHitEffectList.Add(effectIndex, temp);
			temp.SetFinished(true);
		}
		if (temp.GetFinished())
		{
			temp.SetFinished(false);
			TM_HitEffectEvent hitEffect = temp as TM_HitEffectEvent;
			hitEffect.mEffectIndex = effectIndex;
			hitEffect.mEffectScale = s;
			hitEffect.mAttackID    = attackerID;
			hitEffect.mEffectPos   = GetBodyCenter();
			
			if (damageRange != null)
			{
				damageRange.ModifyInPosition(ref hitEffect.mEffectPos);
			}
				
			hitEffect.DoEvent();
		}
	}

	public virtual Vector3 GetTopPosition()
	{
		return GetPosition();
	}

	/// <summary>
	/// 用位置
	/// </summary>
	public virtual bool UseStandPos(BaseObject useObject, Vector3 currentPos, out Vector3 standPos)
	{
		standPos = GetPosition();
		return false;
	}

	/// <summary>
	/// 得到有效移动位置
	/// </summary>
	public bool _GetLineMovePostion(Vector3 targetPos, out Vector3 resultMovePos)
	{
		// Without a NavMeshAgent, the target is returned unchanged as reachable.
		UnityEngine.AI.NavMeshAgent movement = mMainObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
		if (movement != null)
		{
			// A target is accepted when the computed path is complete and has exactly two corners,
			// meaning a straight segment with nothing in the way.
			UnityEngine.AI.NavMeshPath path = new UnityEngine.AI.NavMeshPath();
			// 点到点之间有障碍
			if (movement.CalculatePath(targetPos, path) && path.status != UnityEngine.AI.NavMeshPathStatus.PathPartial && path.corners.Length == 2)
			{
				resultMovePos = targetPos;
				return true;
			}

			// 左右试探
			int nTryNum = (int)((Vector3.Distance(targetPos, GetPosition()) + 0.25f) / 0.5f - 1);
			if (nTryNum > 1)
			{
				Vector3 normal = GetPosition() - targetPos;
				normal.Normalize();
				float testNum = 0f;
				for (int i = 0; i < nTryNum; ++i)
				{
					testNum += 0.5f;
					Vector3 testTargetPos = targetPos + normal * testNum;
					if (movement.CalculatePath(testTargetPos, path) && path.status != UnityEngine.AI.NavMeshPathStatus.PathPartial && path.corners.Length == 2)
					{
						resultMovePos = testTargetPos;
						return true;
					}
				}
			}

			resultMovePos = Vector3.zero;
			return false;
		}
		resultMovePos = targetPos;
		return true;
	}

    public virtual void SetLevel(int nLevel)
    {
        mLevel = nLevel;
    }

    public virtual int GetLevel()
    {
        return mLevel;
    }

    /// <summary>
    /// Returns at least 1, so a missing or non-positive LEVELUP_EXP becomes 1.
    /// </summary>
    public virtual int LevelUpExp()
    {
		int nExp = (int)mConfigRecord["LEVELUP_EXP"];
		return nExp <= 0 ? 1 : nExp;
    }

	public virtual int GetLevelExp()
	{
		return 1;
	}

	public virtual float GetAttack()
	{
		return 1;
	}

	public virtual void SetMoveSpeed(float speed)
	{
	}

	/// <summary>
	/// Read from config; the base SetMoveSpeed does not change it.
	/// </summary>
	public virtual float GetMoveSpeed()
	{
		float speed = GetConfig("MOVE_SPEED");
		return speed;
	}

	public float GetConfigMoveSpeedX()
	{ 
		return mConfigMoveSpeedX;
	}
	public void SetConfigMoveSpeedX(float speedX)
	{
		mConfigMoveSpeedX = speedX;
	}
	/// <summary>
	/// 设置血
	/// </summary>
	public void SetHp(int nHp)
	{
		// Goes through ChangeHp as a delta, so death and OnHpChanged are handled, and a dead
		// object is unchanged: mHp 30 and SetHp(50) apply +20.
		ChangeHp(nHp - mHp);
	}

	/// <summary>
	/// 获取血
	/// </summary>
	public int GetHp()
	{
		return mHp;
	}

	/// <summary>
	/// Ignored once dead; HP is floored at 0 with no cap at mMaxHp, and OnDead fires once. For
	/// example, 10 + -25 gives 0, marks the object dead, calls OnDead and then OnHpChanged(10),
	/// which runs only when the value actually changed.
	/// </summary>
	public virtual void ChangeHp(int nHp)
	{
		if (mDied == false)
		{
			int oldHp = mHp;
			mHp += nHp;

			if (mHp <= 0)
			{
				mHp = 0;
				if (mDied == false)
				{
                    mDied = true;
                    OnDead();
				}
			}

			ShowHp();
			if (oldHp != mHp)
			{
				OnHpChanged(oldHp);
			}
		}
	}

	public virtual void OnHpChanged(int oldHp)
	{ 
	}

	/// <summary>
	/// Unlike ChangeHp, this does not call OnHpChanged.
	/// </summary>
	public virtual void Die()
	{
		if (mDied == true)
			return;

		mHp = 0;
		mDied = true;
        OnDead();

		ShowHp();
	}

	/// <summary>
	/// 获取最大血
	/// </summary>
	public virtual int GetMaxHp()
	{
		return mMaxHp;
	}

	/// <summary>
	/// 初始化最大血
	/// </summary>
	public virtual void SetMaxHp(int maxHp)
	{
		mMaxHp = maxHp;
	}

	/// <summary>
	/// 正据当前等级设置属性
	/// </summary>
	public virtual void SetAttributeByLevel()
	{
		// Refills HP to the maximum, using at least 1.
		int maxHp = GetMaxHp();
		if (maxHp <= 0)
		{
			maxHp = 1;
		}
		SetHp(maxHp);
	}

	/// <summary>
	/// 得到相应的附加状态
	/// </summary>
	public virtual AffectBuffer GetAffectedBufferByIndex(int index)
	{
		return null;
	}

	/// <summary>
	/// 是否能造成伤害
	/// </summary>
	public bool CheckCanHitTarget(BaseObject target)
	{
		// With a miss rate of 0, Random.value (0 to 1) is always at least the rate, so this
		// returns true.
		float missRate = 0.0f;
		return UnityEngine.Random.value >= missRate;
	}

	/// <summary>
	/// 是否能击飞
	/// </summary>
	public bool CheckCanBeBeatBack()
	{
		return true;
	}
}
