/*
 * Bootstraps the game from one persistent scene object and drives the per-frame loop. Awake
 * registers data and events and sets up UDP and sound. Start finds the scene and UI roots and
 * schedules OnGameStart 0.2 seconds later; OnGameStart attaches the component or callbacks for the
 * configured SDK type, plays the start music and begins the game-server login.
 * CheckStartConnectServer and OnUCLoginSucceed carry an SDK login into a CS_EnterGameByUC request.
 * Update ticks objects, events and received UDP messages each frame, and it routes the Android
 * back key. Coroutine helpers run actions after, or at intervals of, real time that ignores
 * Time.timeScale.
 */
using UnityEngine;
using System.Collections;

public class MainStart : MonoBehaviour
{
	/// <summary>
	/// msUIRoot and msSceneNode are filled in Start, not Awake, so code that runs before Start sees
	/// them as null.
	/// </summary>
	public static UIRoot msUIRoot = null;
	public static GameObject mRootNode = null;
	/// <summary>
	/// Set only by the SDK360 init callback; CheckStartConnectServer will not start a login until
	/// it is true.
	/// </summary>
	public static bool mbSDKInitOk = false;
	public static GameObject msSceneNode = null;

	private WaitForEndOfFrame mWaitFrame = new WaitForEndOfFrame();

    void Awake()
	{
        Handheld.PlayFullScreenMovie("openingAnimation.mov",Color.black,FullScreenMovieControlMode.CancelOnInput);

        Instance = this;
		mRootNode = gameObject;
		Input.multiTouchEnabled = true;
		Application.targetFrameRate = 40;

		// DontDestroyOnLoad keeps this object alive across scene loads, and with it the Update
		// loop and every coroutine started here.
		GameObject.DontDestroyOnLoad(gameObject);

		//注册所有类
		DataCenter.StartInitGame();
        // Registers the Button_back_mask event defined in this file, so EventCenter can create it
        // by that name.
        Logic.EventCenter.StaticRegister("Button_back_mask", new Logic.DefineFactory<Button_back_mask>(0, true));

		//初始化UDP
		UDPMessageNet.Init(new PlayerUDPNet());

		SoundManager.InitSoundLocalInfo();
        SoundManager.InitBgMusicLocalInfo();
	}

	public static MainStart Instance
	{
		get;
		private set;
	}

	/// <summary>
	/// Yield instruction that keeps a coroutine waiting until Time.realtimeSinceStartup passes an
	/// end time, so Time.timeScale neither stretches nor freezes the wait. Example: created at real
	/// time 10.0 with 2 seconds, it waits until 12.0. ResetWaitTime moves the end time so one
	/// instance can be yielded again.
	/// </summary>
	public sealed class WaitForRealSeconds : CustomYieldInstruction
	{
		private float _endTime;

		public WaitForRealSeconds(float seconds)
		{
			this.ResetWaitTime(seconds);
		}

		public override bool keepWaiting
		{
			get { return _endTime > Time.realtimeSinceStartup; }
		}

		/// <summary>
		/// Resets the wait time.
		/// For optimization, reuse existing yield instruction instead of
		/// allocating a fresh one
		/// </summary>
		/// <param name="seconds">Seconds.</param>
		public void ResetWaitTime(float seconds)
		{
			_endTime = Time.realtimeSinceStartup + seconds;
		}
	}

    void Start()
	{
		RenderSettings.ambientLight = Color.white;

		msSceneNode = GameObject.Find("MainScene");
		// GameObject.Find returns null when no object has that name, so the loaded scene must
		// contain an object named by CommonParam.msUIRootName that carries a UIRoot.
		msUIRoot = GameObject.Find(CommonParam.msUIRootName).GetComponent<UIRoot>();
		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;

        //等待游戏启动
        Logic.EventCenter.WaitAction(this, "OnGameStart", null, 0.2f);
	}
	

	/// <summary>
	/// Called once, by the delayed wait set up in Start; p is not used.
	/// </summary>
	public void OnGameStart(object p)
	{
		if(CommonParam.UseSDKType == SDK_TYPE.UC)
		{
			Camera.main.gameObject.AddComponent<UCCallbackMessage>();
			UCGameSdk.initSDK(UCConfig.debugMode, UCConfig.logLevel, UCConfig.gameid, UCConfig.serverid, UCConfig.orientation, UCConfig.enablePayHistory, UCConfig.enableLogout);
			GameMain.setSdkMessage("Init sdk");
		}
		else if (CommonParam.UseSDKType == SDK_TYPE.SDK360)
		{
			// SDK360 login has two stages. When init reports back, the login callback is
			// installed, mbSDKInitOk is set and CheckStartConnectServer tries to log in. The login
			// callback then reads access_token from its first argument and passes it to
			// OnUCLoginSucceed as the SID.
			SDKInstance.instance.initSdkCallBack = (args) =>
			{
				SDKInstance.instance.loginCallBack = (args1) =>
				{
					JsonData loginCallBackJD = args1[0] as JsonData;
					string sid = (string)loginCallBackJD["access_token"];
					GameMain.Show("SID: " + sid);
					Instance.OnUCLoginSucceed(sid);
				};

				mbSDKInitOk = true;
				CheckStartConnectServer();
			};
			SDKInstance.instance.initSdk();
		}
		else if (CommonParam.UseSDKType == SDK_TYPE.QUICK)
		{
			Camera.main.gameObject.AddComponent<QuickListener>();
		}
		else if (CommonParam.UseSDKType == SDK_TYPE.ALYSDK)
		{
			Camera.main.gameObject.AddComponent<callAnd>();
		}
		else if (CommonParam.UseSDKType == SDK_TYPE.ALYSDK_IOS)
		{
			Camera.main.gameObject.AddComponent<callAndIOS>();
		}
		else if (CommonParam.UseSDKType == SDK_TYPE.TW_ANDROID ||
                 CommonParam.UseSDKType == SDK_TYPE.TW_IOS)
		{
			Camera.main.gameObject.AddComponent<callPellarel>();
		}

        // Music, camera shake setup and the start of the game-server login run for every SDK type,
        // after the branch above.
        PlayEnterGameMusic();
        Effect_ShakeCamera.InitCamera(Camera.main.gameObject);

		//如果没用SDK则直接连接游戏服务器
		LoginGameServerEvent.StartLogin();

		// 热云统计
		ReYunGame.Instance.Game_Init("YOUR_REYUN_APP_KEY", "1");

        mbGameStart = true;
    }

	/// <summary>
	/// All three conditions must hold, so only a call made after the last of them is met starts the
	/// SDK360 or UC login; earlier calls do nothing.
	/// </summary>
	public void CheckStartConnectServer()
	{
		//使用SDK且已初始化
		if (LoginGameServerEvent.msGameServerIP != string.Empty &&
			LoginGameServerEvent.msGameServerPort > 0 &&
			mbSDKInitOk)
		{
			if (CommonParam.UseSDKType == SDK_TYPE.SDK360)
			{
				SDKInstance.instance.login();
			}
			else if(CommonParam.UseSDKType == SDK_TYPE.UC)
			{
				UCGameSdk.login();
			}
			else
			{
				GameMain.Show("Not need call CheckStartConnectServer, when not use SDK");
			}
		}
	}

	/// <summary>
	/// Also reached from the SDK360 login callback; it sends the SID and the numeric SDK type in a
	/// CS_EnterGameByUC event.
	/// </summary>
	public void OnUCLoginSucceed(string sid)
	{
		Logic.tEvent evt = Logic.EventCenter.Start("CS_EnterGameByUC");
		evt["SID"] = sid;
		evt["SDK_TYPE"] = (int)CommonParam.UseSDKType;
		LoginGameServerEvent.LoginGameServer(evt);
	}

	/// <summary>
	/// 展示/隐藏 MainStart界面中的 background_panel 画布
	/// </summary>
	/// <param name="visible"></param>
	public void VisibleComomnBackground(bool visible)
	{
        GameObject bg = GameCommon.FindUI("common_background_panel");
        if (bg != null)
        {
            // Showing only activates the panel, but hiding destroys it, so a show after a hide
            // finds nothing and does nothing.
            if (visible)
            {
                bg.SetActiveBetter(true);
            }
            else
            {
                NGUITools.Destroy(bg);
            }
        }
	}

	public void OnDestory()
	{
	}

    void PlayEnterGameMusic()
    {
		// Reads the VALUE column of START_GAME_MUSIC in the global config as the music id; the
		// cast requires that value to be stored as an int.
		int bgmusicId = (int)DataCenter.mGlobalConfig.GetData("START_GAME_MUSIC", "VALUE");
		Sound.PlayBackGroundMusic(bgmusicId, true);
    }

    #region MainStart 协程
    /// <summary>
    /// 协程等待指定的真实时间之后触发Action
    /// </summary>
    /// <param name="action"></param>
    /// <param name="waitSeconds"></param>
    /// <returns></returns>
    IEnumerator WaitActionForSeconds(System.Action action, float waitSeconds)
    {
        // A null action ends the coroutine without waiting. A wait of zero or less runs the action
        // at once, inside the StartCoroutine call.
        if (action == null)
            yield break;

        WaitForRealSeconds waitTime = null;
        if (waitSeconds > 0)
        {
			if (waitTime == null)
				waitTime = new WaitForRealSeconds(waitSeconds);
			else
				waitTime.ResetWaitTime(waitSeconds);
			yield return waitTime;
        }

        action();
    }

    /// <summary>
    /// The returned handle can be passed to StopWait to cancel the wait before the action runs.
    /// </summary>
    public Coroutine WaitActionInUnScaledTime(System.Action action, float waitSeconds)
    {
        Coroutine coroutine = StartCoroutine(WaitActionForSeconds(action, waitSeconds));
        return coroutine;
    }

    /// <summary>
    /// 协程等待指定的真实时间之后触发Action
    /// </summary>
    /// <param name="eventObj"></param>
    /// <param name="action"></param>
    /// <param name="waitSeconds"></param>
    /// <returns></returns>
    public Coroutine WaiEventActionInUnScaledTime(Logic.tEvent eventObj, System.Action action, float waitSeconds)
    {
        Coroutine coroutine = StartCoroutine(WaitActionForSeconds(action, waitSeconds));
        return coroutine;
    }

    /// <summary>
    /// 协程更新指定的动作，直到返回false时
    /// </summary>
    /// <param name="action">返回 false停止更新</param>
    /// <param name="updatePeriod"> 更新周期</param>
    /// <returns></returns>
    IEnumerator UpdateActionInUnScaledTime(System.Func<bool> action, float updatePeriod )
    {
        // Invalid input ends the coroutine at once. Each round waits until nextInvokeTime, calls
        // the action, then sets the next time a full period after the action returns, so time
        // spent inside the action does not shorten the gap. Example: with period 0.5, an action
        // that returns at 3.2 is next called at about 3.7.
        if (action == null || updatePeriod <= 0)
            yield break;

        float startTime = Time.realtimeSinceStartup;
        float nextInvokeTime = startTime + updatePeriod;
        WaitForRealSeconds waitTime = null;

        while (true)
        {
            float wait = nextInvokeTime - Time.realtimeSinceStartup;
            if (wait > 0)
            {
				if (waitTime == null)
					waitTime = new WaitForRealSeconds(wait);
				else
					waitTime.ResetWaitTime(wait);
				yield return waitTime;
            }

            if (!action())
                yield break;

            nextInvokeTime = Time.realtimeSinceStartup + updatePeriod;
        }
    }

    /// <summary>
    /// 协程更新指定的动作，直到返回false
    /// </summary>
    /// <param name="action"> 返回 false停止更新</param>
    /// <param name="updatePeriod"></param>
    /// <returns></returns>
    public Coroutine WaitUpdateInUnScaledTime(System.Func<bool> action, float updatePeriod )
    {
        Coroutine coroutine = StartCoroutine(UpdateActionInUnScaledTime(action, updatePeriod));
        return coroutine;
    }

    /// <summary>
    /// 协程更新指定的动作，直到返回false= 或eventObj完成时
    /// </summary>
    /// <param name="action">返回 false停止更新</param>
    /// <param name="param"></param>
    /// <param name="updatePeriod"></param>
    /// <returns></returns>
    IEnumerator UpdateEventActionInUnScaledTime( Logic.tEvent eventObj, System.Func<object, bool> action, object param, float updatePeriod)
    {
        if (action == null || updatePeriod <= 0 || eventObj == null)
            yield break;

        float startTime = Time.realtimeSinceStartup;
        float nextInvokeTime = startTime + updatePeriod;
        WaitForRealSeconds waitTime = null;
        // Finishing is checked only at the top of each round, so if eventObj finishes during a
        // wait, the action still runs once more.
        while (!eventObj.GetFinished())
        {
            float wait = nextInvokeTime - Time.realtimeSinceStartup;
            if (wait > 0)
            {
				if (waitTime == null)
					waitTime = new WaitForRealSeconds(wait);
				else
					waitTime.ResetWaitTime(wait);
				yield return waitTime;
            }

            if (!action(param))
                yield break;

            nextInvokeTime = Time.realtimeSinceStartup + updatePeriod;
        }
    }

    /// <summary>
    /// 协程更新指定的动作，直到返回false= 或eventObj完成时
    /// </summary>
    /// <param name="action">返回 false停止更新</param>
    /// <param name="param"></param>
    /// <param name="updatePeriod"></param>
    /// <returns></returns>
    public Coroutine WaitUpdateEventInUnScaledTime(Logic.tEvent eventObj, System.Func<object,bool> action, object param, float updatePeriod)
    {
        Coroutine coroutine = StartCoroutine(UpdateEventActionInUnScaledTime(eventObj, action, param, updatePeriod));
        return coroutine;
    }

    /// <summary>
    /// 停止等待 aciton的完成
    /// </summary>
    public void StopWait(Coroutine co)
    {
        // After this, the wrapped action is not called again.
        StopCoroutine(co);
    }
    #endregion

    /// <summary>
    /// Objects are updated before events, then received UDP messages are processed, all on the
    /// scaled deltaTime of each frame.
    /// </summary>
    void Update()
	{
		ObjectManager.Self.Update(Time.deltaTime);
		if (Logic.EventCenter.Self != null)
		{
			Logic.EventCenter.Self.Process(Time.deltaTime);
		}

		UDPMessageNet.msUDPMsgNet.ProcessReceive();

        // The Android back key hands exit to the SDK360, UC, QUICK or ALYSDK integration. Any
        // other SDK type opens ApplicationExitWindow, but only if that window exists and is not
        // already open.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if (CommonParam.UseSDKType == SDK_TYPE.SDK360)
            {
                SDKInstance.instance.quit();
            }
            else if (CommonParam.UseSDKType == SDK_TYPE.UC)
            {
                UCGameSdk.exitSDK();
            }
            else if (CommonParam.UseSDKType == SDK_TYPE.QUICK)
            {
                QuickListener.onExit();
            }
            else if (CommonParam.UseSDKType == SDK_TYPE.ALYSDK)
            {
                callAnd.Self.exit();
            }
            else
            {
                tWindow window = UI.GetWindow("ApplicationExitWindow");
                if (window != null && !window.IsOpen())
                {
                    UI.OpenWindow("ApplicationExitWindow");
                }
            }
        }
	}

	private bool mbGameStart = false;
}

public class CS_EnterGameByUC : tNetEvent	// 使用UC登陆
{
	public override bool _DoEvent()
	{
		LoginGameServerEvent.DeleteSaveAccount();
		WaitTime(16f);
		return base._DoEvent();
	}

	/// <summary>
	/// Both SID errors clear the saved account and reopen the UC login for a retry; success opens
	/// LoginWindow; any result without its own case is shown by name in a top message.
	/// </summary>
	public override void _OnResp(Logic.tEvent respEvent)
	{
		respEvent.Dump();
		// RESULT arrives as an int and is cast to LOGIN_INFO.
		LOGIN_INFO result = (LOGIN_INFO)(int)respEvent["RESULT"];
		switch (result)
		{
		case LOGIN_INFO.eLogic_NoSetSID:
			UI.ShowTopMessage(GameCommon.Translate("未提供正确的SID"));
			LoginGameServerEvent.DeleteSaveAccount();
			UCGameSdk.login();
			break;
		case LOGIN_INFO.eLogic_NoLogicUC:
			UI.ShowTopMessage(GameCommon.Translate("未正确登陆UC帐号"));
			LoginGameServerEvent.DeleteSaveAccount();
			UCGameSdk.login();
			break;
		case LOGIN_INFO.eLogin_Succeed:
			{
				string account = (string)respEvent.get("ACCOUNT");
				string pwd = (string)respEvent.get("PW_MD5");
				UI.OpenWindow("LoginWindow");	// 只改为两个登陆界面

				break;
			}
		case LOGIN_INFO.eLogin_CreateDBData_Fail:
			UI.ShowTopMessage(GameCommon.Translate("服务器数据库错误"));
			break;
		default:
			UI.ShowTopMessage(GameCommon.Translate("未处理的错误 >") + result.ToString());
			break;
		}
	}
}

/// <summary>
/// Treats a tap on the back mask as a scene click. It returns false when there is no GameScene or
/// the scene refuses clicks. Otherwise every ActiveObject whose BoxCollider2D, found through
/// GetComponentTryChild on its main object, contains the pointer gets OnClick, so all overlapping
/// objects are clicked.
/// </summary>
public class Button_back_mask: Logic.CEvent
{

    public override bool _DoEvent()
    {
		if(GameScene.Self == null || GameScene.Self.ApplyClickEvent() == false)
			return false;

        Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Bounds.Contains tests z as well, so the world point is set to z 0 before the test.
        p.z = 0;
        foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
        {

            ActiveObject ao = obj as ActiveObject;
            if (ao != null)
            {
                BoxCollider2D box2d = GameCommon.GetComponentTryChild<BoxCollider2D>(ao.mMainObject);
                if (box2d != null)
                {
                    if (box2d.bounds.Contains(p))
                        ao.OnClick();
                }

            }
        }
        return true;
    }
}
