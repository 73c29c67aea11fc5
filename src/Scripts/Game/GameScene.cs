/*
 * Abstract base for every game scene, with static plumbing that swaps the single current scene
 * held in Self. ChangeScene clears the old scene through InitClear, looks up the config record,
 * picks a subclass by its TYPE column, copies over the previous server scene ID, and calls Init.
 * Init builds the scene prefab, clamps the camera to the wall colliders, loads the walk-path table
 * and starts the background music. The ground queries scan every WalkPath in mPathList, asking
 * each for its hit at an x coordinate, and keep the nearest one by vertical distance. Subclasses
 * override the virtual hooks, most of which are empty or permissive by default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DataTable;
using Core;
using Logic;
using GameDefine;

public abstract class GameScene
{
    /// <summary>
    /// Columns read here are TYPE, BG_SOUND, RES_BUNDLE, SCENE and MAP_PATH. ChangeScene assigns
    /// this before calling Init, and Init, InitWalkPath and PlayBackGroundMusic all read it without
    /// a null check.
    /// </summary>
    public DataRecord mConfig; // 存放当前场景对应的配置数据的表格中的一条数据
    public int mConfigID; // 存放当前场景对应的配置数据的ID
    /// <summary>
    /// ChangeScene copies the value from the scene being replaced into the new instance, or 0 when
    /// there was no previous scene.
    /// </summary>
    public int mSceneID; // 存放当前场景在服务器中的ID 这个是有服务器设置的 change scene from server
    public int mUDPMsgCode; // 每一个特定场景 都可以有对应的切场景代码 存放了这个场景代码值
    /// <summary>
    /// Keyed by path ID, which is a line record ID divided by 1000. _LoadWalkPath replaces this
    /// dictionary with a new one.
    /// </summary>
    public Dictionary<int, WalkPath> mPathList = new Dictionary<int, WalkPath>(); // 当前场景中 走动路线的集合 这里包含了 玩家可以移动的所有路径
    /// <summary>
    /// Keyed by the full line record ID. _LoadWalkPath adds to this dictionary without clearing it,
    /// but every scene instance starts with an empty one.
    /// </summary>
    public Dictionary<int, LinePath> mLineList = new Dictionary<int, LinePath>();
    public GameObject mSceneObject;
    /// <summary>
    /// The current scene. ChangeScene assigns it, and InitClear closes it and sets it back to null.
    /// </summary>
    public static GameScene Self = null;
    /// <summary>
    /// Counts OnWaitDraw calls made while a scene object exists. It starts at 0 for each new scene
    /// instance.
    /// </summary>
    int mWaitCount;

    /// <summary>
    /// The `is` checks also match subclasses of the two types. A null Self returns false.
    /// </summary>
    public static bool InArena()
    {
        if (GameScene.Self is ArenaScene || GameScene.Self is WorldBattleScene)
        {
            return true;
        }
        return false;
    }

    // 检查移除Event
    public static bool CheckRemoveEvent(Logic.tEvent evt)
    {
        if (evt is Skill || evt is BaseEffect || evt is SkillPart)
        {
            SkillPart skill_part = evt as SkillPart;
            if (skill_part != null)
            {
                skill_part.mbApplyFinish = true;
            }
            evt.Finish();

            return true;
        }

        return false;
    }


    // 当切换场景的时候 做一些处理
    public static void InitClear()
    {
        Sound.StopAllCameraSound();

        if (UI.msCurrentTalkEvent != null)
        {
            UI.msCurrentTalkEvent.Finish();
        }

        // 移除一些TimeEvent
        Logic.EventCenter.Self.mTimeEventManager.RemoveEvent(new TimeEventManager.CheckRemoveFunction(CheckRemoveEvent));

        ObjectManager.Self.ClearAll(Character.Self); // clear all other active character

        // Close runs on the old instance, then the reference is cleared. ChangeScene relies on
        // this and reads mSceneID before calling InitClear.
        if (Self != null)
        {
            Self.Close();
            Self = null;
        }

        SoundManager.ClearCachSound(); // 每次清空都会自动的 设置一波

        // 切换场景后全部释放
        PaoTextPool.FinishAll();
        SayTextPool.FinishAndOwnerIsNullForAll();
        Character.mbLockAreaRange = false;

        // Any exception aborts the rest of the cleanup, including the GC steps, and is only
        // logged. Both catch branches end the method, and ChangeScene carries on either way.
        try
        {
            // 清空一些NPC名称显示
            GameObject nameContainer = GameObject.Find("npc_name_panel");
            if (nameContainer != null)
            {
                if (nameContainer.transform.childCount > 0)
                {
                    // Unity's Destroy is deferred to the end of the frame, so destroying children
                    // while enumerating the transform does not disturb the loop.
                    foreach (Transform child in nameContainer.transform)
                    {
                        GameObject.Destroy(child.gameObject);
                    }
                }
            }

            GameObject node = MainStart.msSceneNode;
            if (node != null)
            {
                if (node.transform.childCount > 0)
                {
                    foreach (Transform child in node.transform)
                    {
                        // Children that ObjectManager.Self.Use accepts are left alone. Every other
                        // child of the scene node is destroyed.
                        if (!ObjectManager.Self.Use(child.gameObject))
                            GameObject.Destroy(child.gameObject);
                    }
                }
                // The window, Lua, asset and managed-memory collection steps run only when the
                // scene node exists.
                UI.GCWindow();

                if (LuaScriptMgr.Instance != null)
                  LuaScriptMgr.Instance.LuaGC();

                Resources.UnloadUnusedAssets();
                GC.Collect();
            }
            else
            {
                LOG.logError("No exist [Scene] main Object");
            }
        }
        catch (System.Exception tEx)
        {
            LOG.logError("Clear scene fail >" + tEx.ToString());
            return;
        }
        catch
        {
            LOG.logError("Clear scene fail");
        }
    }

    // 通过配置ID创建相应的场景
    public static bool ChangeScene(int nSceneConfig)
    {
        // Resets any pause or speed change from the previous scene before anything else runs.
        Time.timeScale = 1.0f;

        // Captured before InitClear, because InitClear sets Self to null.
        int oldSceneID = Self != null ? Self.mSceneID : 0;

        InitClear(); // reset current scene

        // 加载了场景配置
        DataRecord sceneConfig = DataCenter.mSceneConfig.GetRecord(nSceneConfig);
        // The numeric TYPE column is cast to eSceneType. Several types (stage, treasures, botting,
        // complicated and op-act) share StageScene.
        int type = (int)sceneConfig["TYPE"];

        switch ((eSceneType)type)
        {
            case eSceneType.eTownScene:
                Self = new TownScene();
                break;
            case eSceneType.eStageScene:
            case eSceneType.eTreasuresStageScene:
            case eSceneType.eBottingScene:
                Self = new StageScene();
                break;
            case eSceneType.eWorldBossScene:
                Self = new WorldBossScene();
                break;
            case eSceneType.eYaBiaoScene:
                Self = new YaBiaoStage();
                break;
            case eSceneType.eDefendScene:
                Self = new DefenceScene();
                break;
            case eSceneType.ePVPScene:
                Self = new PVPScene();
                break;
            case eSceneType.eGuideScene:
                Self = new GuideScene();
                break;
            case eSceneType.eComlicatedStageScene:
                Self = new StageScene();
                break;
            case eSceneType.eGreedyGamblingScene:
                Self = new GreedyGamblingScene();
                break;
            case eSceneType.eChopinStageScene:
                Self = new ChopinStageScene();
                break;
            case eSceneType.eArenaScene:
                Self = new ArenaScene();
                break;
            case eSceneType.eArenaTownScene:
                Self = new ArenaTownScene();
                break;
            case eSceneType.eArenaDefenseScene:
                Self = new ArenaDefenseScene();
                break;
            case eSceneType.eWaiZhuanStageScene:
                Self = new WaiZhuanScene();
                break;
            case eSceneType.eGuildStageScene:
                Self = new GuildScene();
                break;
            case eSceneType.eAbyssStageScene:
                Self = new AbyssStageScene();
                break;
            case eSceneType.eProvingStageScene:
                Self = new ProvingStageScene();
                break;
            case eSceneType.eGuildPVPScene:
                Self = new GuildPVPScene();
                break;
            case eSceneType.eGuildBattleMonsterScene:
                Self = new GuildBattleMonsterScene();
                break;
            case eSceneType.eWorldBattleScene:
                Self = new WorldBattleScene();
                break;
            case eSceneType.eGoldHomeScene:
                Self = new GoldHomeScene();
                break;
            case eSceneType.eGoldBattleScene:
                Self = new GoldBattleScene();
                break;
            case eSceneType.eWorldWarScene:
                Self = new WorldWarScene();
                break;
            case eSceneType.eOpActStageScene:
                Self = new StageScene();
                break;
            // An unknown type logs an error and returns false. InitClear has already set Self to
            // null, so no scene is current afterwards.
            default:
                LOG.logError("No exist scene type >" + type.ToString());
                return false;
        }
        // Every case above assigns Self. The config fields must be set before Init because Init
        // reads mConfig.
        if (Self != null)
        {
            Self.mSceneID = oldSceneID;
            Self.mConfig = sceneConfig;
            Self.mConfigID = nSceneConfig;
            Self.Init();
        }

        // Player data is initialised only after the new scene has finished Init.
        if (Character.Self != null)
            Character.Self.InitData();

        return Self != null;
    }

    /// <summary>
    /// Hook for scene-specific damage changes. The default leaves damage as it is.
    /// </summary>
    public virtual void AffectDamage(ref int damage) { }

    public virtual AudioSource PlayBackGroundMusic()
    {
        // BG_SOUND holds a sound ID that is handed straight to Sound.PlayBackGroundMusic.
        int nBackGoundMusic = (int)mConfig["BG_SOUND"];

        return Sound.PlayBackGroundMusic(nBackGoundMusic);
    }

    public virtual void UpdateUIOnCharPublicChanged() { }

    /// <summary>
    /// Defaults: no up/down movement, every action state allowed, no area position check, and click
    /// events not applied.
    /// </summary>
    public virtual bool AllowUpDown() { return false; }

    public virtual bool AllowState(ActionState state) { return true; }

    public virtual void InitData(tNiceData data) { }

    public virtual void InitUI()
    {
        UI.CloseWindow("GoDirWindow");
    }

    public virtual bool NeedCheckAreaPos()
    {
        return false;
    }

    public virtual bool ApplyClickEvent()
    {
        return false;
    }

    public virtual void Close() { }

    /// <summary>
    /// With a non-empty RES_BUNDLE, the prefab is loaded from the bundle under "Assets/Resources/"
    /// + SCENE + ".prefab". For example, SCENE "town01" gives "Assets/Resources/town01.prefab". An
    /// empty RES_BUNDLE takes the GameCommon.CreateObject branch instead.
    /// </summary>
    public virtual void Init()
    {
        GameObject node = MainStart.msSceneNode;
        if (node != null)
        {
            GameObject stageObj = null;
            string bundleName = (string)mConfig["RES_BUNDLE"];
            if (bundleName != string.Empty)
            {
                AssetBundle ab = ResourceManager.LoadBundle((string)mConfig["RES_BUNDLE"], true);
                if (ab != null)
                {
                    string assetName = "Assets/Resources/" + (string)mConfig["SCENE"] + ".prefab";
                    GameObject sceneObj = ab.LoadAsset(assetName, typeof(GameObject)) as GameObject;
                    if (sceneObj != null)
                    {
                        stageObj = GameObject.Instantiate(sceneObj) as GameObject;
                        stageObj.transform.parent = node.transform;
                        stageObj.transform.localPosition = Vector3.zero;
                        stageObj.transform.localScale = Vector3.one;
                        mSceneObject = stageObj;

                        // Passing true includes inactive children, so hidden skeletons also get
                        // ReloadShader.
                        SkeletonAnimation[] skeletons = stageObj.GetComponentsInChildren<SkeletonAnimation>(true);
                        foreach (SkeletonAnimation skeleton in skeletons)
                        {
                            skeleton.ReloadShader();
                        }

                        // Each particle renderer's shader is replaced by the one Shader.Find
                        // returns for the same name. Reading render.material gives the renderer
                        // its own material instance.
                        ParticleSystem[] particles = stageObj.GetComponentsInChildren<ParticleSystem>(true);
                        foreach (ParticleSystem particle in particles)
                        {
                            Renderer render = particle.GetComponent<Renderer>();
                            render.material.shader = Shader.Find(render.material.shader.name);
                        }
                    }
                }
            }
            else
            {
                stageObj = GameCommon.CreateObject((string)mConfig["SCENE"], node);
            }

            // If the bundle, asset or object could not be produced, stageObj is null and
            // LimitMainCamera returns without changing the camera.
            LimitMainCamera(stageObj);

            // This assignment is made even when stageObj is null, so a failed load leaves
            // mSceneObject null.
            mSceneObject = stageObj;

            CameraTrack track = Camera.main.GetComponent<CameraTrack>();
            if (track != null)
            {
                track.InitMoveObj(mSceneObject);
            }
        }

        // Walk paths and music are set up even when the scene node is missing.
        InitWalkPath();
        PlayBackGroundMusic();
    }

    // 场景初始化好之后 在FixedUpdate() 后执行
    public bool OnWaitDraw(object p)
    {
        if (mSceneObject == null)
        {
            return false;
        }

        if (++mWaitCount > 2)
        {
            GameObject optimize_obj = new GameObject(mSceneObject.name + "_new");
            optimize_obj.transform.parent = mSceneObject.transform.parent;
            optimize_obj.transform.localPosition = Vector3.zero;
            optimize_obj.transform.localRotation = Quaternion.identity;
            optimize_obj.transform.localScale = Vector3.one;
            SceneDraw.SceneOptimize(mSceneObject, optimize_obj);

            GameObject.Destroy(mSceneObject);
            mSceneObject = optimize_obj;

            CameraTrack track = Camera.main.GetComponent<CameraTrack>();
            if (track != null)
            {
                track.InitMoveObj(mSceneObject);
            }
            return false;
        }

        return true;
    }

    public virtual void Start() { }

    public virtual void Stop() { }

    /// <summary>
    /// Returns the config ID, not the server scene ID in mSceneID.
    /// </summary>
    public int GetSceneIndex()
    {
        return mConfigID;
    }

    /// <summary>
    /// TryGetValue leaves the out value null for an unknown ID, so both lookups return null when
    /// nothing matches.
    /// </summary>
    public WalkPath FindWalkPath(int pathID)
    {
        WalkPath walkPath;
        mPathList.TryGetValue(pathID, out walkPath);
        return walkPath;
    }

    public LinePath FindWalkLine(int lineID)
    {
        LinePath walkLine;
        mLineList.TryGetValue(lineID, out walkLine);
        return walkLine;
    }

    public virtual void InitWalkPath()
    {
        // An empty MAP_PATH means the scene has no walk paths, and both dictionaries stay as they
        // are.
        string mapPath = (string)mConfig["MAP_PATH"];
        if (mapPath == string.Empty)
            return;
        mapPath = "MapPath/" + mapPath;

        NiceTable table;
        // The packed file "MapPath/<name>.bytes" is tried first. Only when it is absent does the
        // code fall back to GameCommon.LoadTable. A pack that is present but fails restore leaves
        // table null, with no fallback.
        DataBuffer buffer = ResourceManager.LoadResourceFromPack(mapPath + ".bytes");
        if (buffer != null)
        {
            table = new NiceTable();
            // The buffer is rewound to offset 0 before restore reads it.
            buffer.seek(0);
            if (!table.restore(ref buffer))
            {
                LOG.logError(string.Format("[{0}] Load from pack data fail", mapPath));
                table = null;
            }
            else
            {
                LOG.log("========= Suceed load path form pack >" + mapPath);
            }
        }
        else
        {
            table = GameCommon.LoadTable(mapPath, LOAD_MODE.BYTES_RES);
        }

        if (table != null)
        {
            _LoadWalkPath(table);
        }
        else
        {
            LOG.logError("Fail > load map path table >" + mapPath);
        }
    }

    /// <summary>
    /// Each record with BEGIN &gt; 0 is a line that ends at its own X,Y and starts at the X,Y of
    /// the record whose ID equals BEGIN. Records with BEGIN &lt;= 0 only serve as start points.
    /// Lines are grouped into consecutive runs by path ID. When a path ID reappears after a
    /// different one, the existing WalkPath is reused, but its mLineList is rebuilt from the new
    /// run only. The method always returns true.
    /// </summary>
    public bool _LoadWalkPath(DataTable.NiceTable pathTable)
    {
        mPathList = new Dictionary<int, WalkPath>();
        WalkPath currentWalkPath = null;
        List<LinePath> lineList = null;
        foreach (DataTable.DataRecord record in pathTable.GetAllRecord().Values)
        {
            int beginPoint = (int)record["BEGIN"];
            if (beginPoint <= 0)
            {
                continue;
            }
            DataTable.DataRecord pointRecord = pathTable.GetRecord(beginPoint);
            if (pointRecord != null)
            {
                float bx = (float)pointRecord["X"];
                float by = (float)pointRecord["Y"];

                float ex = (float)record["X"];
                float ey = (float)record["Y"];

                // Integer division groups IDs by thousands. For example, records 2001 and 2999
                // both belong to path 2, and 3001 starts path 3.
                int pathID = (int)record["ID"] / 1000;
                if (currentWalkPath == null || currentWalkPath.mID != pathID)
                {
                    // The finished run is sealed into an array and ReadyPath is called before the
                    // run for the next path begins.
                    if (lineList != null && currentWalkPath != null)
                    {
                        currentWalkPath.mLineList = lineList.ToArray();
                        currentWalkPath.ReadyPath();
                        lineList = null;
                    }

                    mPathList.TryGetValue(pathID, out currentWalkPath);
                    if (currentWalkPath == null)
                    {
                        currentWalkPath = new WalkPath();
                        currentWalkPath.mID = pathID;
                        mPathList[pathID] = currentWalkPath;
                    }
                    lineList = new List<LinePath>();
                }
                LinePath walkLine = new LinePath(new Vector2(bx, by), new Vector2(ex, ey));
                walkLine.mLineID = (int)record["ID"];
                // A duplicate record ID overwrites the earlier line in mLineList. Both lines still
                // stay in their path's run.
                mLineList[(int)record["ID"]] = walkLine;
                lineList.Add(walkLine);
            }
            else
            {
                // A BEGIN that points at a missing record drops only that line.
                LOG.logError("No exist path point >" + beginPoint.ToString());
            }
        }
        // Seals the last run, which the loop never reaches a path change for.
        if (lineList != null && currentWalkPath != null)
        {
            currentWalkPath.mLineList = lineList.ToArray();
            currentWalkPath.ReadyPath();
            lineList = null;
        }
        return true;
    }

    public virtual bool ModifyPosition(ActiveObject obj, Vector3 pos)
    {
        return false;
    }

    /// <summary>
    /// On success, resultPos is pos with y replaced by the ground height. On failure, resultPos
    /// equals pos and false is returned.
    /// </summary>
    public virtual bool ModifyGroundHeight(Vector3 pos, Collider2D currentColl, out Vector3 resultPos, out Collider2D resultColl)
    {
        float height;
        resultPos = pos;
        if (ActiveObject.CheckGroundHeight(pos, currentColl, out height, out resultColl))
        {
            resultPos.y = height;
            return true;
        }
        return false;
    }

    public virtual void ActiveEnterScene(ActiveObject obj)
    {
        // Any move component the object already had is replaced.
        obj.mMoveComponent = new PathMoveComponent();
    }

    /// <summary>
    /// Probes from one unit above pos, so ground slightly above the feet still counts. Each
    /// WalkPath gives at most one hit at pos.x. The hit at or below the probe with the smallest gap
    /// wins. Example: pos.y 5 makes the probe 6; hits at 7, 5.5 and 3 leave gaps of -, 0.5 and 3,
    /// so 5.5 is chosen. With no hit, the result is null and resultHit is zero.
    /// </summary>
    public virtual LinePath FindGroundWalkPath(Vector3 pos, out Vector2 resultHit)
    {

        float y = pos.y + 1.0f;
        LinePath result = null;
        float resultDis = 0;
        resultHit = Vector2.zero;
        foreach (WalkPath wp in mPathList.Values)
        {
            Vector2 hit;
            LinePath line;
            if (wp.Intersect(pos.x, out hit, out line))
            {
                if (hit.y <= y)
                {
                    float fDis = y - hit.y;
                    if (result == null || fDis < resultDis)
                    {
                        result = line;
                        resultDis = fDis;
                        resultHit = hit;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Same search as FindGroundWalkPath, but a path whose hit line equals excludePath contributes
    /// nothing at this x.
    /// </summary>
    public virtual LinePath FindGroundWalkPathExclude(Vector3 pos, out Vector2 hitPoint, LinePath excludePath)
    {
        float y = pos.y + 1.0f; // 使用最接近自己的层面
        LinePath result = null;
        float resultDis = 0;
        hitPoint = Vector2.zero;
        foreach (WalkPath wp in mPathList.Values)
        {
            Vector2 hit;
            LinePath line;
            if (wp.Intersect(pos.x, out hit, out line) && line != excludePath)
            {
                if (hit.y <= y)
                {
                    float fDis = y - hit.y;
                    if (result == null || fDis < resultDis)
                    {
                        result = line;
                        resultDis = fDis;
                        hitPoint = hit;
                    }
                }
            }
        }

        return result;
    }

    public virtual LinePath FindGroundWalkPath(Vector3 pos)
    {
        Vector2 pathHit;
        return FindGroundWalkPath(pos, out pathHit);
    }

    public virtual LinePath FindNearUpGroundWalkPath(Vector3 pos, out Vector2 hitPoint)
    {
        return FindNearUpGroundWalkPathExclude(pos, out hitPoint, null);
    }

    /// <summary>
    /// There is no one-unit offset here. Only hits at or above pos.y count, and the smallest upward
    /// gap wins. On equal gaps, the first path found is kept because the comparison is strict.
    /// </summary>
    public virtual LinePath FindNearUpGroundWalkPathExclude(Vector3 pos, out Vector2 hitPoint, LinePath excludePath)
    {
        float y = pos.y; // 使用最接近自己的层面
        LinePath result = null;
        float resultDis = 0;
        hitPoint = Vector2.zero;
        foreach (WalkPath wp in mPathList.Values)
        {
            Vector2 hit;
            LinePath line;
            if (wp.Intersect(pos.x, out hit, out line) && line != excludePath)
            {
                if (hit.y >= y)
                {
                    float fDis = hit.y - y;
                    if (result == null || fDis < resultDis)
                    {
                        result = line;
                        resultDis = fDis;
                        hitPoint = hit;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Ground below, or within one unit above, is preferred. Failing that, the nearest ground above
    /// is used. The Vector2 converts to a Vector3 with z 0.
    /// </summary>
    public virtual LinePath FindGroundOrUpNearPath(Vector2 pos, out Vector2 hitPoint)
    {
        LinePath path = FindGroundWalkPath(pos, out hitPoint);
        if (path == null)
            path = FindNearUpGroundWalkPath(pos, out hitPoint);

        return path;
    }

    /// <summary>
    /// 找到最近的地面
    /// </summary>
    public virtual LinePath FindNearGround(Vector2 pos, out Vector2 hitPoint)
    {
        // Unlike the directional searches, the distance here is absolute, so ground above and
        // below compete equally.
        LinePath result = null;
        float resultDis = 0;
        hitPoint = Vector2.zero;

        foreach (WalkPath wp in mPathList.Values)
        {
            Vector2 hit;
            LinePath line;
            if (wp.Intersect(pos.x, out hit, out line))
            {
                float fDis = Mathf.Abs(hit.y - pos.y);

                if (result == null || fDis < resultDis)
                {
                    result = line;
                    resultDis = fDis;
                    hitPoint = hit;
                }
            }
        }

        return result;

    }
    /// <summary>
    /// Among hits at or below pos.y, this returns the second-nearest, not the nearest. result
    /// tracks the nearest and lastPath the runner-up; a new nearest demotes the old one. Example:
    /// pos.y 10 with hits at 8, 4 and 9 in that order. Hit 8 becomes result. Hit 4 becomes
    /// runner-up (gap 6). Hit 9 takes result and demotes 8, so 8 is returned. With only one hit,
    /// the result is null and hitPoint is zero.
    /// </summary>
    public virtual LinePath FindNearNextUnderGround(Vector2 pos, out Vector2 hitPoint)
    {
        LinePath result = null;
        float resultDis = 0;
        hitPoint = Vector2.zero;
        
        Vector2 lastHit = Vector2.zero;
        LinePath lastPath = null;
        float lastDis = 0;
        
        foreach (WalkPath wp in mPathList.Values)
        {
            Vector2 hit;
            LinePath line;
            if (wp.Intersect(pos.x, out hit, out line) && hit.y <= pos.y)
            {
                float fDis = Mathf.Abs(hit.y - pos.y);
                
                if (result == null || fDis < resultDis)
                {
                    if (lastPath == null || result != null)
                    {
                        lastPath = result;
                        lastHit = hitPoint;
                        lastDis = resultDis;
                    }

                    result = line;
                    resultDis = fDis;
                    hitPoint = hit;
                }
                else if (lastPath == null || fDis < lastDis)
                {
                    lastPath = line;
                    lastHit = hit;
                    lastDis = fDis;
                }
            }
        }
        hitPoint = lastHit;
        return lastPath;
    }

    /// <summary>
    /// Returns the first line any WalkPath reports crossing the segment, in dictionary enumeration
    /// order, or null when none does.
    /// </summary>
    public LinePath Intersect(Vector2 lineB, Vector2 lineE, LinePath excludePath)
    {
        foreach (WalkPath wp in mPathList.Values)
        {
            LinePath line = wp.Intersect(lineB, lineE);
            if (line != null)
            {
                return line;
            }
        }

        return null;
    }

    public virtual void Settlement(Logic.tEvent evt)
    {
        // The stage data update happens only when the server flags an award.
        bool bHaveAward = (bool)evt.get("HAVE_AWARD");
        if (bHaveAward)
        {
            CharacterGameData.Self.mRoleStageData.ChangeCurStageData(evt); // change stage data
        }

        bool bWin = (bool)evt.get("IS_WIN");
        bool bTimeOver = (bool)evt.get("IS_TIMEOVER");

        if (bWin)
        {
            // Counts troop members whose mDBID matches a friend's mID. Example: 3 members, 2 of
            // them friends, gives FRIENDS 2. The request is sent only when the count is above
            // zero.
            int nFriends = 0;

            // Both checks gate the loop, so a missing troop or friend list leaves the count at 0.
            bool hasTeam = CharacterGameData.Self.mRoleTroopData.HaveTroop() && CharacterGameData.Self.mRoleTroopData.mTroopData.mMemberList != null;
            bool hasFriend = CharacterGameData.Self.mFriendData != null && CharacterGameData.Self.mFriendData.FriendDataSet != null;

            if (hasTeam && hasFriend)
            {
                foreach (TroopMemberData member in CharacterGameData.Self.mRoleTroopData.mTroopData.mMemberList)
                {
                    if (CharacterGameData.Self.mFriendData.FriendDataSet.Exists((PlayerBasicInfo friend) => { return (long)friend.mID == member.mDBID; }))
                        ++nFriends;
                }
            }

            if (nFriends > 0)
            {
                Logic.tEvent evtFriend = Net.StartEvent("CS_RequestStageFriendInteraction");
                evtFriend.set("FRIENDS", nFriends);
                evtFriend.set("SCENE_ID", (int)evt.get("SCENE_ID"));
                evtFriend.Start();
            }

            Guide.OnLevelSucceed((int)evt.get("SCENE_ID"));
        }

        // Physical power is refreshed from the server values whether the stage was won or lost.
        int nPower = (int)evt.get("POWER");
        long endTime = (long)evt.get("POWER_FRSUH_TIME");
        CharacterGameData.Self.mPhysicalPower.FrushByServer(nPower, endTime);

        // The settlement result and star count are forwarded to the battle guide only when it asks
        // for notifications.
        if (BattleGuide.NeedGuideNotify)
        {
            ClientLocalMessages.LocalEventMsgEntry msg = BattleGuide.PrepairBattleEventEntry();
            msg.mEventType = ClientLocalMessages.LocalEventType.SETTLEMENT;
            msg.mEventParam.set("IS_WIN", bWin);

            int star = (int)evt.get("STAR");
            msg.mEventParam.set("STAR", star);
            BattleGuide.NotifyBattleEvent(msg);
        }
    }

    /// <summary>
    /// Keeps the camera centre far enough from each wall that the view edges stay inside.
    /// NGUITools.GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so corners
    /// 2-1 give the view width and corners 1-0 give the view height. Example: left wall inner edge
    /// x 0, right wall inner edge x 20 and an 8-unit-wide view give min.x 4 and max.x 16.
    /// </summary>
    public void LimitMainCamera(GameObject stageObj)
    {
        if (stageObj == null)
        {
            return;
        }

        GameObject mainCameraObj = Camera.main.gameObject;
        if (mainCameraObj != null)
        {
            GameObject leftWall = GameCommon.FindObject(stageObj, "left_wall");
            GameObject rightWall = GameCommon.FindObject(stageObj, "right_wall");
            GameObject upWall = GameCommon.FindObject(stageObj, "up_wall");
            GameObject downWall = GameCommon.FindObject(stageObj, "down_wall");
            // A missing wall logs an error and returns before any camera limit is changed.
            if (leftWall == null)
            {
                LOG.logError("can not find left_wall");
                return;
            }
            if (rightWall == null)
            {
                LOG.logError("can not find right_wall");
                return;
            }
            if (upWall == null)
            {
                LOG.logError("can not find up_wall");
                return;
            }
            if (downWall == null)
            {
                LOG.logError("can not find down_wall");
                return;
            }

            Vector3[] worldCorners = NGUITools.GetWorldCorners(Camera.main);

            BoxCollider2D leftCollider = leftWall.GetComponent<BoxCollider2D>();
            BoxCollider2D rightCollider = rightWall.GetComponent<BoxCollider2D>();
            BoxCollider2D downCollider = downWall.GetComponent<BoxCollider2D>();
            BoxCollider2D upCollider = upWall.GetComponent<BoxCollider2D>();

            CameraTrack camera = mainCameraObj.GetComponent<CameraTrack>();
            camera.min.x = leftCollider.bounds.max.x + (worldCorners[2].x - worldCorners[1].x) / 2.0f;
            camera.max.x = rightCollider.bounds.min.x - (worldCorners[2].x - worldCorners[1].x) / 2.0f;

            camera.min.y = downCollider.bounds.max.y + (worldCorners[1].y - worldCorners[0].y) / 2.0f;
            camera.max.y = upCollider.bounds.min.y - (worldCorners[1].y - worldCorners[0].y) / 2.0f;

            // Subclasses receive the raw inner wall edges, without the half-view margin.
            OnLimitCamera(new Vector2(leftCollider.bounds.max.x, downCollider.bounds.max.y),
                          new Vector2(rightCollider.bounds.min.x, upCollider.bounds.min.y));
        }
        else
        {
            LOG.logError("can not find Main Camera");
        }
    }

    protected virtual void OnLimitCamera(Vector2 min, Vector2 max)
    {

    }

    public virtual void SetEndTime(long endTime)
    {
    }

    public virtual void SetTotalWaves(int totalWaves)
    {
    }

    public virtual void NotifyNextWaveStart(int wave, int tipStringId = 0, int param1 = 0, int param2 = 0, int param3 = 0)
    {
    }

    public virtual void SetStageCurrentRunState(tNiceData stataData)
    {
    }

    /// <summary>
    /// The default moves nowhere: it returns null and sets targetPos to nowPos.
    /// </summary>
    public virtual LinePath GetTargetPosByLength(LinePath line, Vector2 nowPos, Vector2 dir, float len, out Vector2 targetPos)
    {
        targetPos = nowPos;
        return null;
    }
}
