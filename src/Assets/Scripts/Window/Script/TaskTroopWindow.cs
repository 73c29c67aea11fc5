/*
 * Shows the player's accepted tasks as a scrollable list of rows and sends a row's button press to
 * the task data so the player goes to do that task. Open waits 0.6 seconds, then builds the list
 * only on the first open and fires any callbacks queued through CallActionOnce one frame later.
 * The static flags and the event are shared by every instance and are set back to their starting
 * values by ClearStaticData. MoveDownWinPosition shifts the whole window down and shrinks both the
 * scroll panel clip and the particle shader clip by the same offset.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TaskTroopWindow : tWindow
{

    public static bool msIsOpen = false;

    public static event Action<TaskTroopWindow> OnWinOpened;

    private List<ClientTask> mSortedList = null;

    public static bool msIsFirstOpen = true;

    /// <summary>
    /// Runs the action at once only when the window is flagged open and can be found. Otherwise it
    /// queues the action on OnWinOpened, which fires after the next open. msIsOpen becomes true
    /// only 0.6 seconds into Open, so actions passed during that delay are queued as well.
    /// </summary>
    public static void CallActionOnce(Action<TaskTroopWindow> action)
    {
        if (msIsOpen)
        {
            TaskTroopWindow win = UI.GetWindow("TaskTroopWindow") as TaskTroopWindow;
            if (win != null)
            {
                action(win);
            }
            else
            {
                OnWinOpened += action;
            }
        }
        else
        {
            OnWinOpened += action;
        }
    }

    /// <summary>
    /// A zero delay still waits one frame, because WaitForSeconds always yields at least once.
    /// </summary>
    private Coroutine DefferedCall(float seconds, Action callBack)
    {
        return this.StartCoroutine(_DefferedCall(seconds, callBack));
    }

    private IEnumerator _DefferedCall(float seconds, Action callBack)
    {
        yield return new WaitForSeconds(seconds);

        callBack();
    }

    private void CallOnOpenCallBack()
    {
        DefferedCall(0.0f, () =>
        {
            if (OnWinOpened != null)
            {
                OnWinOpened(this);
            }
            // Clearing the event after invoking it makes each queued action run once. Later opens
            // do not repeat it.
            OnWinOpened = null;
        });
    }

    public override void Init()
    {
        // GoToFinishTaskButton handles clicks on every row's "btn". It reads the TASK_FILENAME
        // value that SetOneSlot stores in each button's data.
        Logic.EventCenter.StaticRegister("Button_btn", new WindowEventFactory(this, "GoToFinishTaskButton"));
    }

    public override void Open(object param)
    {
        base.Open(param);

        DefferedCall(0.6f, () =>
        {
            // The list is rebuilt only while msIsFirstOpen is still true. Close clears that flag,
            // so only ClearStaticData makes a later open rebuild the rows.
            if (msIsFirstOpen)
            {
                msIsFirstOpen = false;
                UpdateTaskUI();
                CallOnOpenCallBack();
            }
            else
            {
                CallOnOpenCallBack();
            }

            msIsOpen = true;
        });

        MoveDownWinPosition(false);
    }

    public override void Close()
    {
        base.Close();
        msIsOpen = false;

        msIsFirstOpen = false;
    }

    public void UpdateTaskUI()
    {
        SortTaskList();

        SetTaskContent();
    }

    public void MoveDownWinPosition(bool moveDown = false)
    {
        MoveDownWinPosition(moveDown ? 90 : 0);
    }

    /// <summary>
    /// Example for posY 90: the window moves to y -90, clipH = 296 - 90 = 206 and clipY = -148 + 45
    /// = -103. The clip's top edge stays at 0 while its bottom rises from -296 to -206. Once posY
    /// reaches 296, the clip height is held at 0.
    /// </summary>
    public void MoveDownWinPosition(float posY)
    {
        if (IsOpen())
        {
            mGameObjUI.transform.localPosition = new Vector3(0, -posY, 0);
            CalcuateClip(posY);

            // 处理窗体ui区域
            UIPanel panel = this.GetComponent<UIPanel>("scroll_view");
            if (panel != null)
            {
                Vector4 panelBaseSize = new Vector4(0, -148, 200, 296);
                float clipH = Math.Max(0f, panelBaseSize.w - posY);
                float clipY = panelBaseSize.y + posY * 0.5f;

                panel.baseClipRegion = new Vector4(panelBaseSize.x, clipY, panelBaseSize.z, clipH);
            }
        }
    }


    //通知隐藏发光特效部分
    private void CalcuateClip(float posY)
    {
        float minX = 0.0f;
        float maxX = 2.0f;
        float minY = -0.55f;
        float maxY = 0.38f;

        float posYMax = 296.0f;
        float clipRegionYMax = maxY - Math.Min(1.0f, posY / posYMax) * (maxY - minY);

        ParticleSystem[] particleArray = mGameObjUI.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem particle in particleArray)
        {
            if (particle == null) continue;

            if (particle.GetComponent<Renderer>().sharedMaterial != null)
            {
                particle.GetComponent<Renderer>().sharedMaterial.SetFloat("_MinX", minX);
                particle.GetComponent<Renderer>().sharedMaterial.SetFloat("_MaxX", maxX);
                particle.GetComponent<Renderer>().sharedMaterial.SetFloat("_MinY", minY);
                particle.GetComponent<Renderer>().sharedMaterial.SetFloat("_MaxY", clipRegionYMax);
            }
        }
    }
    #region 内部函数
    private void SetTaskContent()
    {
        bool hasContent = mSortedList != null && mSortedList.Count > 0;

        this.SetVisible("no_task", !hasContent);
        this.SetVisible("have_task", hasContent);

        if (!hasContent)
        {
            this.SetText("no_task", GameCommon.Translate("当前没有已接取的任务"));
            return;
        }

        // Setting the scroll bar to 0 moves the view back to the start of the rebuilt list.
        GameObject scrollBarObj = GetSub("scroll_bar");
        if (scrollBarObj != null)
        {
            scrollBarObj.GetComponent<UIScrollBar>().value = 0;
        }

        UITable tcontainer = this.GetComponent<UITable>("table");
        if (tcontainer != null)
        {
            // Rows are filled with list[i] and no bound check, so this relies on MaxCount giving
            // the table at least mSortedList.Count children.
            tcontainer.MaxCount = mSortedList.Count;

            List<Transform> list = tcontainer.GetChildList();
            for (int i = 0; i < mSortedList.Count; i++)
            {
                GameObject obj = list[i].gameObject;
                ClientTask task = mSortedList[i];
                SetOneSlot(obj, task);
            }

            // Reposition lays the rows out again after SetOneSlot has changed each background
            // height.
            tcontainer.Reposition();
        }
    }

    public void GoToFinishTaskButton(NiceData data)
    {
        string taskFileName = data.getString("TASK_FILENAME");
        if (string.IsNullOrEmpty(taskFileName))
        {
            LOG.logError(" task file name is empty string");
            return;
        }

        CharacterGameData.Self.mClientTaskData.NeedDoTaskName = taskFileName;
        CharacterGameData.Self.mClientTaskData.GoToDoTask();
    }

    /// <summary>
    /// Puts the statics back to their declared values and drops any queued open callbacks.
    /// </summary>
    public static void ClearStaticData()
    {
        OnWinOpened = null;
        msIsOpen = false;
        msIsFirstOpen = true;
    }
    #endregion

    #region 设置单个Task信息
    /// <summary>
    /// Builds a list without the last-tracked task, sorts it by type, then reinserts that task at
    /// an index equal to the number of other main tasks. Example: accepted M1, S1, M2, where M2 is
    /// mLastTask. count is 1, the sorted list is [M1, S1], and inserting at 1 gives [M1, M2, S1].
    /// List.Sort is not stable, so tasks of the same type may change their relative order.
    /// </summary>
    private void SortTaskList()
    {
        if (mSortedList == null)
        {
            mSortedList = new List<ClientTask>();
        }

        // clear history
        mSortedList.Clear();

        // With no accepted tasks the list is left empty, and SetTaskContent shows the "no task"
        // text.
        if (CharacterGameData.Self.mClientTaskData.AcceptedList == null ||
             CharacterGameData.Self.mClientTaskData.AcceptedList.Count <= 0)
        {
            return;
        }

        ClientTask currTask = null;
        int count = 0;
        foreach (ClientTask task in CharacterGameData.Self.mClientTaskData.AcceptedList)
        {
            if (task.mFileName == CharacterGameData.Self.mClientTaskData.mLastTask)
            {
                currTask = task;
                continue;
            }
            if (task.mType == (int)ClientTask.TaskType.MainTask)
            {
                count++;
            }
            mSortedList.Add(task);
        }

        mSortedList.Sort(delegate(ClientTask x, ClientTask y)
        {
            return x.mType.CompareTo(y.mType);
        }
        );

        if (currTask != null)
        {
            mSortedList.Insert(count, currTask);
        }
    }

    private void SetOneSlot(GameObject obj, ClientTask task)
    {
        if (task == null)
        {
            LOG.logError("Task is null");
            return;
        }

        NiceData data = task.mData;
        if (data == null)
        {
            LOG.logError("Task data is null");
            return;
        }

        // The row height grows by one step for each info line past the second. Example: a 76-pixel
        // label gives col = 76 / 19 = 4 and bgHeight = 84 + 2 * 19 = 122.
        int defautHeight = 128;
        int step = 19;
        int col = 0;

        SetName(obj, data, task.mName);
        SetType(obj, task.mType);
        SetInfo(obj, data, step, defautHeight, out col);

        int bgHeight = 84;

        if (col > 2)
        {
            bgHeight += (col - 2) * step;
        }

        SetCount(obj, data, task.mNumInfo);
        SetEffect(obj, data, bgHeight);

        UISprite bg = GameCommon.FindComponent<UISprite>(obj, "bg");
        if (bg != null)
        {
            bg.height = bgHeight;
        }

        GameObject btnObj = GameCommon.FindObject(obj, "btn");
        if (btnObj != null)
        {
            BoxCollider2D boxCollider = btnObj.GetComponent<BoxCollider2D>();
            if (boxCollider != null)
            {
                // The collider is sized to the background height so that the whole row, however
                // tall, stays clickable.
                boxCollider.size = new Vector2(198, bgHeight);
            }

            NiceData btnData = GameCommon.GetButtonData(btnObj);
            if (btnData != null)
            {
                btnData.set("TASK_FILENAME", task.mFileName);
            }
        }
    }

    private void SetName(GameObject obj, NiceData data, string taskName)
    {
        UILabel nameLabel = GameCommon.FindComponent<UILabel>(obj, "name_label");
        if (nameLabel == null)
        {
            LOG.logError("one slot can not find obj: name_label ");
            return;
        }

        // A non-empty LOOPNAME in the task data replaces the task's own name.
        string loopName = string.Empty;
        data.get("LOOPNAME", out loopName);
        if (string.IsNullOrEmpty(loopName))
        {
            nameLabel.text = taskName.Trim();
        }
        else
        {
            nameLabel.text = loopName.Trim();
        }
    }

    private void SetType(GameObject obj, int taskType)
    {
        string spriteName = string.Empty;

        // MainTask and Activity each get their own sprite. Every other type falls through to the
        // third sprite.
        if (taskType == (int)ClientTask.TaskType.MainTask)
        {
            spriteName = "zc3_rw_4";
        }
        else if (taskType == (int)ClientTask.TaskType.Activity)
        {
            spriteName = "zc3_rw_5";
        }
        else
        {
            spriteName = "zc3_rw_3";
        }

        GameCommon.SetUISprite(obj, "type", spriteName);
    }

    private void SetInfo(GameObject obj, NiceData data, int step, int maxWidth, out int col)
    {
        col = 0;
        UILabel infoLb = GameCommon.FindComponent<UILabel>(obj, "info_label");
        if (infoLb == null)
        {
            LOG.logError("one slot can not find obj: info_label ");
            return;
        }

        string interlay = string.Empty;
        data.get("INTERLAY", out interlay);

        // Without INTERLAY, the NPC coordinates are turned into an "x,y" string and used instead.
        if (interlay == string.Empty)
        {
            int npc_x = 0;
            int npc_y = 0;
            data.get("NPC_POS_X", out npc_x);
            data.get("NPC_POS_Y", out npc_y);
            interlay = string.Format("{0},{1}", npc_x, npc_y);
        }

        string desc = string.Empty;
        data.get("Task_DESCRIBE", out desc);

        if (interlay != string.Empty)
        {
            // The text between the first and second '*' is replaced by interlay. Example: "Go to *
            // now" with "12,34" gives "Go to 12,34 now". Anything after a second '*' is dropped.
            string[] text = desc.Split(new char[] { '*' });
            if (text != null && text.Length > 1 && text[0] != null && text[1] != null)
            {
                desc = string.Format("{0}{1}{2}", text[0], interlay, text[1]);
            }
        }

        infoLb.text = desc;
        infoLb.transform.localPosition = new Vector3(-84, 7, 0);



        // Integer division gives the number of text lines, rounded down. Example: a height of 57
        // with step 19 gives 3.
        col = infoLb.height / step;
    }

    private void SetCount(GameObject obj, NiceData data, string taskNumInfo)
    {
        UILabel countLb = GameCommon.FindComponent<UILabel>(obj, "count");
        if (countLb == null)
        {
            LOG.logError("one slot can not find obj: count ");
            return;
        }
        string countText = string.Empty;
        bool visiable = false;

        // A positive MAX_COUNT shows progress as "（current/max）". Otherwise the label shows
        // taskNumInfo and is hidden when that string is empty.
        int max = 0;
        data.get("MAX_COUNT", out max);
        if (max > 0)
        {
            visiable = true;
            int current = data.getInt("CURRENT_COUNT");
            countText = string.Format("（{0}/{1}）", current, max);
        }
        else
        {
            visiable = !string.IsNullOrEmpty(taskNumInfo);
            countText = string.Format("（{0}）", taskNumInfo);
        }

        countLb.enabled = visiable;
        if (visiable)
        {
            countLb.text = countText;
        }
    }

    private void SetEffect(GameObject obj, NiceData data, int bgHeight)
    {
        string val = string.Empty;
        data.get("SHOW_EFFECT", out val);
        // The comparison is exact, so only "YES" in capitals turns the effect on.
        bool isShow = string.Equals(val, "YES");
        GameCommon.SetUIVisiable(obj, "effect", isShow);
        if (isShow)
        {
            GameObject effect = GameCommon.FindObject(obj, "effect");
            Vector3 scale = effect.transform.localScale;
            // The effect's height scales with the row, with 1.27 at the base height of 84.
            // Example: bgHeight 122 gives 122 / 84 * 1.27 ≈ 1.84.
            float y = (float)bgHeight / 84 * 1.27f;
            effect.transform.localScale = new Vector3(scale.x, y, scale.z);
        }
    }
    #endregion
}
