/*
 * Drives the step-by-step tutorial. A Guide holds the current guide ID and step index and looks up
 * that step's row in the Guide table. UpdateCheck, scheduled by StartUpdate through
 * EventCenter.WaitUpdate, checks repeatedly until the player's level and cleared scene meet the
 * row. OpenGuide then finds the row's target button in the live UI, confirms it is visible and
 * really clickable, and opens the matching corner overlay over it. While that overlay is up,
 * mbNowOpen pauses the checks. When the overlay reports the step done, OnFinishCurrentGuide moves
 * to the next row; after a guide's last row it reports the next guide ID to the server and starts
 * that guide.
 */
using Logic;
using UnityEngine;
using DataTable;

public class Guide
{
    /// <summary>
    /// Values of the GUIDE_WIN_TYPE column. 1 to 4 pick the first set of corner overlays and 11 to
    /// 14 pick the "2" variants. Any other value makes OpenGuide log an error and stop.
    /// </summary>
    private enum GuideWinType
    {
        eNone = 0,
        eH_LeftTop = 1,
        eH_LeftDown = 2,
        eH_RightTop = 3,
        eH_RightDown = 4,
        eV_LeftTop = 11,
        eV_LeftDown = 12,
        eV_RightTop = 13,
        eV_RightDown = 14,
    }

    //static MainGuide
    public static Guide msMainGuide = new Guide("GUIDE_ID");

    public Guide(string recordKey)
    {
        mRecordKey = recordKey;
    }

    public static void OnOpenWindow(string winName)
    {
        msMainGuide._OnOpenWindow(winName);
        OpenFunction.OnWindowOpen(winName);
    }

    public static void OnCloseWindow(string winName)
    {
        msMainGuide._OnCloseWindow(winName);
    }

    public static void InitGuide(int currentGuideID, int auxiliaryID)
    {
        msMainGuide._InitGuide(currentGuideID);

        OpenFunction.CheckOpenWhenConditionChange();
        OpenFunction.CheckOpen();
    }

    public static void OnLevelUp(int nLevel)
    {
        msMainGuide._OnLevelUp(nLevel);
        OpenFunction.OnLevelUp();
    }

    public static void OnLevelSucceed(int sceneID)
    {
        msMainGuide.CheckGuide();
        OpenFunction.OnLevelSucceed();
    }

    /// <summary>
    /// A scene ID of zero or below means the step has no scene requirement.
    /// </summary>
    public static bool IsLevelSucceed(int c, int sceneID)
    {
        if (sceneID <= 0)
            return true;

        return CharacterGameData.Self.mRoleStageData.IsLevelSucceed(c, sceneID);
    }

    public UnityEngine.Camera GetUICamera()
    {
        // Cached after the first lookup of the object named Camera; the lookup runs again only
        // while the cache is null.
        if (mUICamera == null)
        {
            mUICamera = GameObject.Find("Camera").GetComponent<UnityEngine.Camera>();
        }

        return mUICamera;
    }

    public void StartUpdate()
    {
        // The previous update event is finished first, so repeated calls do not stack several
        // checks.
        if (mUpdateEvent != null)
            mUpdateEvent.Finish();

        mUpdateEvent = EventCenter.WaitUpdate(this, "UpdateCheck", null, 0.2f);
    }

    /// <summary>
    /// Skips checking while an overlay is open. Otherwise it tries the current step and returns
    /// false only when there is no step row.
    /// </summary>
    public bool UpdateCheck(object p)
    {
        if (mbNowOpen)
            return true;

        CheckGuide();

        if (mGuideConfig == null)
        {
            return false;
        }
        return true;
    }

	public void _OnOpenWindow(string winName)
	{

	}

	public void _OnCloseWindow(string winName)
	{
       
	}

    public void _OnLevelUp(int nLevel)
    {
        CheckGuide();
    }

    public void _InitGuide(int currentGuideID)
    {
        // A saved ID of zero or below is treated as guide 1000.
        if (currentGuideID <= 0)
        {
            currentGuideID = 1000;
        }
        mGuideID = currentGuideID;
        // Row keys are the guide ID times 100 plus the step. Guide 1000 starts at row 100000, and
        // its steps run 100000, 100001 and so on until a key is missing.
        mCurrentIndex = mGuideID * 100;
        mGuideConfig = TableManager.GetRecord("Guide", mCurrentIndex);

        this.StartUpdate();
    }

    /// <summary>
    /// 检查下一个指引的触发
    /// </summary>
    public void CheckGuide()
    {
        if (mGuideConfig != null)
        {
		    // A step fires only when the role level is at least LEVEL and SCENE in SCENE_CHAPTER
		    // is cleared, or when SCENE is zero or less.
		    if (CharacterGameData.Self.mRoleBaseData.mLevel >= (int)mGuideConfig["LEVEL"] && IsLevelSucceed((int)mGuideConfig["SCENE_CHAPTER"], (int)mGuideConfig["SCENE"]))
            {
                OpenGuide(mGuideConfig);
            }
        }
    }

	public void TestOpenGuide(int configIndex)
	{
		DataRecord configRe = TableManager.GetRecord("Guide", configIndex);
		if (configRe != null)
		{
			OpenGuide(configRe);
		}
	}

    /// <summary>
    /// Most checks return quietly and leave mbNowOpen false, so the next check tries again. Only
    /// config problems are logged.
    /// </summary>
    public void OpenGuide(DataRecord configRe)
    {
        float posX = (float)configRe["POS_X"];
        float posY = (float)configRe["POS_Y"];
        string guideButton = (string)configRe["BUTTON"];

        // The window is found by name under the UI camera's object; a missing or inactive window
        // makes the step wait.
        GameObject winObj = GameCommon.FindObject(GetUICamera().gameObject, (string)configRe["WINDOW_NAME"]);

        if (winObj == null)
            return;
        if (!winObj.active) return;

        GameObject button = null;

        string strLocation = (string)configRe["LOCATION"];
        // When LOCATION is set, the button is searched for only under that child of the window,
        // and an inactive location makes the step wait.
        if (strLocation != string.Empty)
        {
            GameObject location = GameCommon.FindObject(winObj, strLocation);
            if (location == null)
            {
                LOG.logError("No exist location object >" + strLocation);
                return;
            }
            if (!location.activeSelf) return;
            
            button = GameCommon.FindObject(location, guideButton);
            if (button == null)
            {
                LOG.logError("Trigger button no exist >" + guideButton);
                return;
            }
        }
        else
        {
            button = GameCommon.FindObject(winObj, guideButton);
            if (button == null)
            {
                LOG.logError("Trigger button no exist >" + guideButton + ", at window >" + (string)configRe["WINDOW_NAME"]);
                return;
            }
        }
        if (!button.active) return;

		// The button must sit under a camera. If it is inside a UIPanel, its position must also
		// lie within the panel's visible area.
		UnityEngine.Camera camera = NGUITools.FindInParents<UnityEngine.Camera>(button);
		if ( camera == null ) return ;

		UIPanel p = NGUITools.FindInParents<UIPanel>(button);
		if (p != null)
		{
			if (!p.IsVisible(button.transform.position)) return;
		}

        // A button with no collider cannot be clicked, so the step waits.
        Vector3 pos = Vector3.zero;
        UnityEngine.Collider2D col2d = button.GetComponent<UnityEngine.Collider2D>();
        if ( col2d )
        {
            pos = col2d.bounds.center;
        }
        else
        {
            UnityEngine.Collider col = button.GetComponent<UnityEngine.Collider>();
            if ( col != null )
                pos = col.bounds.center;
            else
                return ;
        }

		// Raycasts at the collider centre through the button's own camera. The step goes on only
		// if the top hit is the button or an object with the same name, so a covered button is not
		// pointed at.
		if(UICamera.Raycast(camera.WorldToScreenPoint(pos)))
		{
			if(UICamera.hoveredObject != button && UICamera.hoveredObject.name != button.name)
			{
				return;
			}
		}
		else 
		{
			return;
		}

        int nWinType = (int)configRe["GUIDE_WIN_TYPE"];
        string guideWinName = string.Empty;

        switch ((GuideWinType)nWinType)
        {
            case GuideWinType.eH_LeftTop:
                guideWinName = "GuideWindowLTop";
                break;
            case GuideWinType.eH_LeftDown:
                guideWinName = "GuideWindowLDown";
                break;
            case GuideWinType.eH_RightTop:
                guideWinName = "GuideWindowRTop";
                break;
            case GuideWinType.eH_RightDown:
                guideWinName = "GuideWindowRDown";
                break;
            case GuideWinType.eV_LeftTop:
                guideWinName = "GuideWindowLTop2";
                break;
            case GuideWinType.eV_LeftDown:
                guideWinName = "GuideWindowLDown2";
                break;
            case GuideWinType.eV_RightTop:
                guideWinName = "GuideWindowRTop2";
                break;
            case GuideWinType.eV_RightDown:
                guideWinName = "GuideWindowRDown2";
                break;
            default:
                break;
        }

        if (guideWinName == string.Empty)
        {
            LOG.logError("Guide window type set error >" + (string)configRe["GUIDE_WIN_TYPE"]);
            return;
        }
        
        tGuideWindow guideWin = UI.GetWindow(guideWinName) as tGuideWindow;
        if (guideWin != null)
        {
			// The trigger button is assigned before Open and StartUpdate so the overlay's Update
			// already has a target. mbNowOpen is set whether or not the open succeeds.
			guideWin.mTriggerButton = button;
			guideWin.Open();
			mbNowOpen = true;

            guideWin.StartUpdate();

			if (guideWin.IsOpen())
			{
				// The overlay's anchor copies the side of the button's own anchor so it sits in
				// the same screen corner.
				UIAnchor oldAnchor = NGUITools.FindInParents<UIAnchor>(button);
				if (oldAnchor != null)
				{
					guideWin.mGameObjUI.GetComponent<UIAnchor>().side = oldAnchor.side;
				}
                string text = (string)configRe["TEXT"];
                // The text backing is shown only when TEXT is non-empty.
                guideWin.SetVisible("text_back", !string.IsNullOrEmpty(text));
                if (!string.IsNullOrEmpty(text))
                {
                    guideWin.SetText("text", (string)configRe["TEXT"]);
                }
                // If the character is auto-moving, its AI is switched to an attack node and its
                // movement is stopped and sent as stopped, so it holds still during the guide
                // step.
                if (CharacterGameData.Self.mbAutoMoving)
                {
                    Character.Self.StopAI();
                    Node_CharacterAttack nAttack = Character.Self.StartAINode("Node_CharacterAttack") as Node_CharacterAttack;
                    nAttack.DoEvent();

                    Character.Self.StopMove(false, true);
                    Character.Self.SendMoveState(ActionState.eMoveStop);

                }
			}
			else
			{
				LOG.logError("Guide window open fail >" + (string)configRe["GUIDE_WIN"]);
			}
        }
        else
        {
            LOG.logError("No exist guide window >" + (string)configRe["GUIDE_WIN"]);
        }
    }

    /// <summary>
    /// Called by the overlay when the trigger button is clicked. Example: from row 100003, row
    /// 100004 is tried. If it is missing, guide 1001 is sent with CS_ChangedGuideID and _InitGuide
    /// starts row 100100. Both branches restart the checks.
    /// </summary>
    public void OnFinishCurrentGuide()
    {
        mCurrentIndex++;

        mGuideConfig = TableManager.GetRecord("Guide", mCurrentIndex);
        if (mGuideConfig == null)
        {
            mGuideID++;

            Logic.tEvent ok_evt = Logic.EventCenter.Self.StartDefaultEvent("CS_ChangedGuideID");
            ok_evt.set("GUIDE_ID", mGuideID);
            ok_evt.Start();

            _InitGuide(mGuideID);
        }
        else
        {
            StartUpdate();
        }
    }


    private UnityEngine.Camera mUICamera = null;
    public string mRecordKey = string.Empty;
    public int mGuideID;
    public int mCurrentIndex;
    public DataTable.DataRecord mGuideConfig;
    public Logic.tEvent mUpdateEvent;

    /// <summary>
    /// True while an overlay for the current step is showing; UpdateCheck skips its checks while
    /// this is set.
    /// </summary>
    public bool mbNowOpen;
}
