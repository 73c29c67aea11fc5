/*
 * Runs the chat panel. It shows one tab per channel, takes typed input, enforces per-channel send
 * cooldowns and the world-channel daily quota and cost, and sends outgoing text to the server.
 * Refresh runs on every Open and must get a boxed bool. It sets the slide state, picks team or
 * world as the starting channel, and rebuilds the tabs, buttons and message list. SetOneSlot fills
 * one row from a ChatMessage held by the shared Chatter. Server results arrive through
 * SendMessageSuccessResult and GetMessageFromServer, which trim the channel and redraw only while
 * the panel is slid out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ChatWindow : tWindow
{
    /// <summary>
    /// Tab order: the i-th child of page_grid is tagged with the i-th entry here, so this list
    /// needs at least as many entries as the grid has children, and in the same order.
    /// </summary>
    private List<CHAT_CHANNEL> mChannelList = new List<CHAT_CHANNEL> { 
        CHAT_CHANNEL.CHAT_SYSTEM
        ,CHAT_CHANNEL.CHAT_NEARBY
        ,CHAT_CHANNEL.CHAT_WORLD
        ,CHAT_CHANNEL.CHAT_TEAM
        ,CHAT_CHANNEL.CHAT_GUILD
    };
    /// <summary>
    /// Per channel, the server time at which sending is allowed again. A send is blocked while
    /// NowServerTime is below the stored value. OnClose does not clear it, so cooldowns carry over
    /// when the window is closed and reopened.
    /// </summary>
    private Dictionary<CHAT_CHANNEL, long> mDicChannelWait = new Dictionary<CHAT_CHANNEL, long>();

    /// <summary>
    /// Channel whose messages are listed and to which Send posts; it is reset on every Refresh.
    /// </summary>
    public CHAT_CHANNEL mCurChatChannel;
    /// <summary>
    /// The same singleton that SendMessageSuccessResult and the world-chat checks reach through
    /// Chatter.Instance.
    /// </summary>
    public Chatter mChatter = Chatter.Instance;
    private SpecialScrollView mChatScrollView;
    private UIInput mChatInput;

    /// <summary>
    /// True means the next toggle slides the panel out. Once the panel is shown this is false,
    /// which is the state SendMessageSuccessResult checks before redrawing and
    /// JudgeOpenChatSmallWindow checks before opening the small window.
    /// </summary>
    bool mbThenOpenIt = false;

    /// <summary>
    /// Each string names a public handler of this class (ChatPageButton, ChatSendButton,
    /// ChatSoundButton, ChatTweenPositionButton), so renaming a handler means changing its string
    /// here as well.
    /// </summary>
    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_chat_page_button", new WindowEventFactory(this, "ChatPageButton"));
        Logic.EventCenter.StaticRegister("Button_chat_send_button", new WindowEventFactory(this, "ChatSendButton"));
        Logic.EventCenter.StaticRegister("Button_chat_sound_button", new WindowEventFactory(this, "ChatSoundButton"));
        Logic.EventCenter.StaticRegister("Button_switch_button", new WindowEventFactory(this, "ChatTweenPositionButton"));

        Net.Register("CS_Chat", new Logic.DefineFactory<CS_Chat>());
        Net.Register("SC_Chat", new Logic.DefineFactory<SC_Chat>());
    }

    public override void Open(object param)
    {
        base.Open(param);
        Refresh(param);
    }

    /// <summary>
    /// Drops the cached scroll view and input so the next Refresh looks them up again under the
    /// newly opened UI.
    /// </summary>
    public override void OnClose()
    {
        mChatScrollView = null;
        mChatInput = null;
        mbThenOpenIt = false;
    }

    /// <summary>
    /// param must be a boxed bool, or the cast throws. Passing true slides the panel out, because
    /// ChatTweenPositionButton runs right away and then flips the flag to false.
    /// </summary>
    public override bool Refresh(object param)
    {
        mbThenOpenIt = (bool)param;
        InitUI();
        // Runs after InitUI and before the channel is chosen. It reads the value just stored in
        // mbThenOpenIt, then inverts it.
        ChatTweenPositionButton(null);
        // Default tab: team when the player is in a troop, otherwise world.
        mCurChatChannel = CharacterGameData.Self.mRoleTroopData.HaveTroop()
            ? CHAT_CHANNEL.CHAT_TEAM
            : CHAT_CHANNEL.CHAT_WORLD;
        InitChatPageButton();
        ShowSpriteGryWhenChannelInactive();
        InitInput();
        InitSoundButton();
        // Runs after InitInput and before the first redraw. It only seeds entries when the
        // dictionary is empty, so cooldowns already running are kept.
        InitChannelWaitDictionary();
        ResetScrollView();
        RefreshChatContextText();
        return true;
    }

    /// <summary>
    /// Looks up the scroll view and input once and caches them, but resizes the clip region on
    /// every call.
    /// </summary>
    private void InitUI()
    {
        if (mChatScrollView == null)
        {
            mChatScrollView = GetComponent<SpecialScrollView>("chat_scroll_view");
        }
        // CheckResolution reads mChatScrollView without a null check, so the chat_scroll_view
        // lookup must succeed before this line.
        CheckResolution();
        if (mChatScrollView != null)
        {
            mChatScrollView.InitStart(this);
        }

        if (mChatInput == null)
        {
            mChatInput = GetComponent<UIInput>("chat_input");
        }
    }

    // tab按钮
    private void InitChatPageButton()
    {
        // Skips the tab setup silently when the grid is missing.
        UIGrid uiGrid = GetComponent<UIGrid>("page_grid");
        if (uiGrid == null)
        {
            return;
        }
        List<Transform> transformList = uiGrid.GetChildList();
        for (int i = 0; i < transformList.Count; i++)
        {
            GameObject go = transformList[i].gameObject;
            // The channel a tab opens comes from its position in mChannelList, not from anything
            // on the button itself.
            CHAT_CHANNEL chatChannel = mChannelList[i];
            bool bSelect = (mCurChatChannel == chatChannel);
            GameCommon.SetUIVisiable(go, "clicked", bSelect);
            GameCommon.SetUIVisiable(go, "noclick", !bSelect);
            // ChatPageButton later reads this TYPE value to learn which channel was clicked.
            GameCommon.GetButtonData(go, "chat_page_button").set("TYPE", (int)chatChannel);
        }
    }

    private void InitInput()
    {
        if (mChatInput == null)
        {
            return;
        }
        // GetMaxChar (50) is used both as the hard input limit and as the threshold for
        // InputOnChange's warning.
        mChatInput.characterLimit = GetMaxChar();
        mChatInput.defaultText = GameCommon.Translate("点此输入要说的文字...");
        // The onChange delegate is added on every Refresh.
        EventDelegate.Add(mChatInput.onChange, new EventDelegate(delegate ()
        {
            InputOnChange();
        }));
    }

    /// <summary>
    /// Gives every channel from CHAT_SYSTEM (0) up to CHAT_WHISPER (5) that has a positive interval
    /// a first deadline of "now", so the first send is allowed at once. CHAT_ENLIST (6) lies
    /// outside the loop and only gets an entry when SendMessage writes one.
    /// </summary>
    private void InitChannelWaitDictionary()
    {
        if (mDicChannelWait == null)
        {
            mDicChannelWait = new Dictionary<CHAT_CHANNEL, long>();
        }
        if (mDicChannelWait.Count == 0)
        {
            for (int i = 0; i <= (int)CHAT_CHANNEL.CHAT_WHISPER; i++)
            {
                if (GetSpaceTimeForSendByChannel((CHAT_CHANNEL)i) > 0)
                {
                    mDicChannelWait.Add((CHAT_CHANNEL)i, CommonParam.NowServerTime());
                }
            }
        }
    }

    /// <summary>
    /// Sets up the recording button so that a finished clip is played back locally through the main
    /// camera at the event-music volume.
    /// </summary>
    private void InitSoundButton()
    {
        AudioButton ab = GetComponent<AudioButton>("chat_sound_button");
        if (ab != null)
        {
            ab.mCallBack = delegate(UnityEngine.AudioClip clip, int length)
            {
                SoundRecordingCallBack(clip, length);
            };
        }
    }

    private void SoundRecordingCallBack(AudioClip clip, int length)
    {
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        Sound.PlayAudioInMainCamera(clip, "_VoiceChat", SoundManager.GetVolume(eVolumeType.eEventMusic), false);
    }

    // 系统、喊人频道, 或者没有战队、队伍时的战队、队伍频道
    // 按钮灰色
    private void ShowSpriteGryWhenChannelInactive()
    {
        // Channels you cannot post to right now: system and enlist always, guild when the player
        // has no guild, and team when there is no troop. For these the send and sound buttons are
        // greyed and disabled, and the input's collider is turned off so it cannot be focused.
        bool bNeedGray = (mCurChatChannel == CHAT_CHANNEL.CHAT_SYSTEM
            || mCurChatChannel == CHAT_CHANNEL.CHAT_ENLIST)
            || (mCurChatChannel == CHAT_CHANNEL.CHAT_GUILD && !CharacterGameData.Self.mRoleGuildData.HaveGuild())
            || (mCurChatChannel == CHAT_CHANNEL.CHAT_TEAM && !CharacterGameData.Self.mRoleTroopData.HaveTroop());

        eButtonLabelOutlineColor outlineType = eButtonLabelOutlineColor.eYellow;
        if (bNeedGray)
        {
            outlineType = eButtonLabelOutlineColor.eGray;
        }

        UICommon.SetButtonInfo(GetSub("chat_send_button"), outlineType, !bNeedGray);
        UICommon.SetButtonInfo(GetSub("chat_sound_button"), outlineType, !bNeedGray);
        GetComponent<BoxCollider2D>("chat_input").enabled = !bNeedGray;
    }

    // 如果有倒计时, 按钮灰色 + 倒计时
    private void ShowSendButtonCountDown()
    {
        // Redraws the send button. While the cooldown is running it shows a countdown; otherwise
        // it shows the plain send label. It also greys the button for inactive channels.
        GameObject go = GetSub("chat_send_button");
        if (go == null)
        {
            return;
        }
        eButtonLabelOutlineColor outlineType = eButtonLabelOutlineColor.eYellow;

        float waitTime = GetSpaceTimeForSendByChannel(mCurChatChannel);

        // All three conditions must hold. For example, with a 10-unit interval sent at server time
        // 1000, the stored deadline is 1010, and the countdown shows until NowServerTime reaches
        // 1010.
        if (waitTime > 0 && mDicChannelWait.ContainsKey(mCurChatChannel) && CommonParam.NowServerTime() < mDicChannelWait[mCurChatChannel])
        {
            SetCountdownTime(go, "label_outline", mDicChannelWait[mCurChatChannel]);
            // Only the shadow label carries the end callback, so the button is redrawn once, not
            // twice. The channel is passed as a boxed int so a late callback can be matched
            // against the current tab.
            SetCountdownTime(go, "label_shadow", mDicChannelWait[mCurChatChannel], new CallBack(this, "SendButtonEndOfCountdown", (int)mCurChatChannel));
            outlineType = eButtonLabelOutlineColor.eGray;
        }
        else
        {
            // Removes any leftover countdown components from the button labels and puts the send
            // text back, since a countdown may still be attached from an earlier channel.
            UILabel[] arrLabel = go.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel label in arrLabel)
            {
                CountdownUI cdui = label.GetComponent<CountdownUI>();
                if (cdui != null)
                {
                    cdui.enabled = true;
                    UnityEngine.Object.Destroy(cdui);
                }
                label.text = GameCommon.Translate("发送");
            }
        }

        // 系统、喊人频道, 或者没有战队、队伍时的战队、队伍频道
        if ((mCurChatChannel == CHAT_CHANNEL.CHAT_SYSTEM
            || mCurChatChannel == CHAT_CHANNEL.CHAT_ENLIST)
            || (mCurChatChannel == CHAT_CHANNEL.CHAT_GUILD && !CharacterGameData.Self.mRoleGuildData.HaveGuild())
            || (mCurChatChannel == CHAT_CHANNEL.CHAT_TEAM && !CharacterGameData.Self.mRoleTroopData.HaveTroop())
            )
        {
            outlineType = eButtonLabelOutlineColor.eGray;
        }

        // Applies the colour worked out above. This happens after the countdown branch, so an
        // inactive channel stays grey even when it has no cooldown.
        UICommon.SetButtonInfo(go, outlineType);
    }


    /// <summary>
    /// Called when a send-button countdown ends. obj must be a boxed int channel; anything else is
    /// ignored. The button is only redrawn if the user is still on that channel.
    /// </summary>
    public void SendButtonEndOfCountdown(object obj)
    {
        if (obj.GetType() != typeof(int)) 
        {
            return;
        }
        int channel = (int)obj;
        if (channel == (int)mCurChatChannel)
        {
            ShowSendButtonCountDown();
        }
    }

    /// <summary>
    /// Fits the scroll view's clip region and drag collider to the screen height. For example,
    /// activeHeight 720 gives a height of 640 and a centre y of -(360 + 40) = -400. The x position
    /// and width (temp.x, temp.z) are kept as they were.
    /// </summary>
    private void CheckResolution()
    {
        Vector4 temp = mChatScrollView.panel.baseClipRegion;
        int height = MainStart.msUIRoot.activeHeight - 80;
        int y = -((MainStart.msUIRoot.activeHeight) / 2 + 40);
        mChatScrollView.panel.baseClipRegion = new Vector4(temp.x, y, temp.z, height);
        BoxCollider2D boxCollider = GameCommon.FindComponent<BoxCollider2D>(mGameObjUI, "drag_scroll_view");
        if (boxCollider != null)
        {
            boxCollider.size = new Vector2(temp.z, height);
            boxCollider.offset = new Vector2(temp.x, y);
        }
    }

    private void ResetScrollView()
    {
        if (mChatScrollView != null)
        {
        }
    }
    
    private void RefreshChatContextText()
    {
        mChatScrollView.UpdateTable(true);
    }

    /// <summary>
    /// Fills one chat row. It builds the message text from its fragments, sizes the text bubble,
    /// then lays out the head icon, name, level, VIP and time either right-aligned for your own
    /// messages or left-aligned for everyone else's.
    /// </summary>
    public void SetOneSlot(GameObject obj, ChatMessage msg)
    {
        // Own messages are recognised by comparing the sender's DB id with the local player's.
        bool bMySelf = msg.SenderDBId == (ulong)(CharacterGameData.Self.mRoleBaseData.mDBID);
        UISprite uiSpriteIconContainer = GameCommon.FindComponent<UISprite>(obj, "player_head_icon_button");
        UILabel uiLabelLevel = GameCommon.FindComponent<UILabel>(obj, "level");
        UILabel uiLabelName = GameCommon.FindComponent<UILabel>(obj, "name");
        UILabel uiLabelVipLevel = GameCommon.FindComponent<UILabel>(obj, "vip_level");
        UILabel uiLabelTime = GameCommon.FindComponent<UILabel>(obj, "time");
        UILabel uiLabelContext = GameCommon.FindComponent<UILabel>(obj, "chat_text_button");
        UISprite uiSpriteBackground = GameCommon.FindComponent<UISprite>(obj, "text_background");

        // Clears the click ranges first, so links from whatever message this row showed before do
        // not carry over.
        UILabelEvent uiLabelEvent = uiLabelContext.gameObject.GetComponent<UILabelEvent>();
        uiLabelEvent.ClearEvent();

        string text = string.Empty;
        foreach (tMsgFragment frag in msg.MsgFragments)
        {
            switch (frag.GetMsgFragmentType())
            {
                case MsgFragmentType.Text:
                    {
                        // Text fragments pass through the sensitive-word filter before they are
                        // added.
                        string temp = frag.ToString();
                        UICommon.CheckSensitiveCharacter(ref temp);
                        text += temp;
                    }
                    break;
                case MsgFragmentType.Team:
                    {
                        text += frag.ToString();
                        // start and end mark the character range of the appended link inside the
                        // full label text. Clicking that range runs EnlistCallBack with this team
                        // fragment.
                        int start = text.Length;
                        text += GameCommon.Translate("[b][u][点此申请入队!][-]");
                        int end = text.Length;
                        uiLabelEvent.AddEvent(start, end, delegate
                        {
                            EnlistCallBack(frag);
                        });
                    }
                    break;
                // Guild, resource, emoji and sound fragments add nothing to the row's text.
                case MsgFragmentType.Guild:
                    break;
                case MsgFragmentType.ResourceObject:
                    break;
                case MsgFragmentType.Emoji:
                    break;
                case MsgFragmentType.Sound:
                    break;
                default:
                    break;
            }
        }

        UICommon.SetRoleHeadIcon(obj, "player_head_icon_button", msg.SenderProfession, msg.FashionHeadIndex);
        DateTime dt = GameCommon.TotalSeconds2DateTime((long)msg.SendTime);
        // Hours and minutes are not zero-padded; for example, 9:05 shows as "[ 9:5 ]".
        uiLabelTime.text = string.Format("[ {0}:{1} ]", dt.Hour, dt.Minute);
        uiLabelLevel.text = string.Format("Lv.{0}", msg.SenderLevel);
        // The VIP tag is left empty for VIP level 0, and the left-aligned layout then closes the
        // gap it would have taken.
        string vipLevel = (msg.SenderVipLevel > 0) ? string.Format("V{0}", msg.SenderVipLevel) : string.Empty;
        uiLabelVipLevel.text = vipLevel;
        uiLabelName.text = msg.SenderName;
        // The label is first allowed to grow freely so that printedSize gives the full single-line
        // width before any wrapping is decided.
        uiLabelContext.overflowMethod = UILabel.Overflow.ResizeFreely;
        uiLabelContext.text = text;
        const int widthThreshold = 260;
        if (uiLabelContext.printedSize.x > widthThreshold)
        {
            // Wide text is wrapped to 260 with one line per started 260 units, and each line gets
            // fontSize + 10. For example, printed width 600 and font size 20 give (int)(2.31 + 1)
            // = 3 lines, so a height of 90.
            int height = (int)(uiLabelContext.printedSize.x / widthThreshold + 1) * (uiLabelContext.fontSize + 10);
            uiLabelContext.overflowMethod = UILabel.Overflow.ClampContent;
            uiLabelContext.width = widthThreshold;
            uiLabelContext.height = height;
        }
        else
        {
            // Short text gets a one-line bubble exactly as wide as the text.
            uiLabelContext.width = (int)uiLabelContext.printedSize.x;
            uiLabelContext.height = uiLabelContext.fontSize + 10;
        }

        // The head-icon button is turned off for your own messages, so clicking your own avatar
        // does nothing.
        UIButtonEvent buttonEvent = uiSpriteIconContainer.gameObject.GetComponent<UIButtonEvent>();
        if (buttonEvent != null)
        {
            buttonEvent.enabled = !bMySelf;
        }

        // Own messages are anchored at x = 300. Time, name, level and VIP are chained leftwards,
        // each placed 10 units before the previous label's left edge.
        if (bMySelf)
        {
            // head icon position
            uiSpriteIconContainer.transform.localPosition = new Vector3(305.0f, 0.0f);

            // time position
            uiLabelTime.pivot = UIWidget.Pivot.Right;
            uiLabelTime.transform.localPosition = new Vector3(300.0f, -24.0f, 0f);

            // name position
            uiLabelName.pivot = UIWidget.Pivot.Right;
            uiLabelName.transform.localPosition = uiLabelTime.transform.localPosition - new Vector3(uiLabelTime.width + 10.0f, 0f);

            // level position
            uiLabelLevel.pivot = UIWidget.Pivot.Right;
            uiLabelLevel.transform.localPosition = uiLabelName.transform.localPosition - new Vector3(uiLabelName.width + 10.0f, 0f);

            // vip position
            uiLabelVipLevel.pivot = UIWidget.Pivot.Right;
            uiLabelVipLevel.transform.localPosition = uiLabelLevel.transform.localPosition - new Vector3(uiLabelLevel.width + 10.0f, 0f);

            // context
            uiLabelContext.pivot = UIWidget.Pivot.TopRight;
            uiLabelContext.transform.localPosition = new Vector3(300.0f, -55.0f, 0.0f);
            uiLabelContext.color = new Color(0.45098f, 0.33333f, 0.25490f);
            uiLabelContext.ResizeCollider();

            uiSpriteBackground.pivot = UIWidget.Pivot.TopRight;
            uiSpriteBackground.transform.localPosition = new Vector3(19.0f, 16.0f, 0.0f);
            uiSpriteBackground.spriteName = "zhuchengliaotian03_005";
            uiSpriteBackground.width = uiLabelContext.width + 32;
            uiSpriteBackground.height = uiLabelContext.height + 22;
        }
        else
        {
            // head icon position
            uiSpriteIconContainer.transform.localPosition = Vector3.zero;
            // vip position
            uiLabelVipLevel.pivot = UIWidget.Pivot.Left;
            uiLabelVipLevel.transform.localPosition = new Vector3(90.0f, -24.0f, 0f);

            // level position
            uiLabelLevel.pivot = UIWidget.Pivot.Left;
            // The level label sits right after the VIP label, or directly at the VIP position when
            // there is no VIP tag.
            uiLabelLevel.transform.localPosition = uiLabelVipLevel.transform.localPosition + new Vector3(string.IsNullOrEmpty(vipLevel) ? 0 : uiLabelVipLevel.width + 10.0f, 0f);

            // name position
            uiLabelName.pivot = UIWidget.Pivot.Left;
            uiLabelName.transform.localPosition = uiLabelLevel.transform.localPosition + new Vector3(uiLabelLevel.width + 10.0f, 0f);

            // time position
            uiLabelTime.pivot = UIWidget.Pivot.Left;
            uiLabelTime.transform.localPosition = uiLabelName.transform.localPosition + new Vector3(uiLabelName.width + 10.0f, 0f);

            // context
            uiLabelContext.pivot = UIWidget.Pivot.TopLeft;
            uiLabelContext.transform.localPosition = new Vector3(100.0f, -55.0f, 0.0f);
            uiLabelContext.color = Color.white;
            uiLabelContext.ResizeCollider();
            
            uiSpriteBackground.pivot = UIWidget.Pivot.TopLeft;
            uiSpriteBackground.transform.localPosition = new Vector3(-19.0f, 16.0f, 0.0f);
            uiSpriteBackground.spriteName = "zhuchengliaotian03_004";
            uiSpriteBackground.width = uiLabelContext.width + 33;
            uiSpriteBackground.height = uiLabelContext.height + 22;

            // Stores the sender's details on the head-icon button so its click handler has them.
            NiceData headIconData = GameCommon.GetButtonData(obj, "player_head_icon_button");
            headIconData.set("ID", msg.SenderDBId);
            headIconData.set("LEVEL", msg.SenderLevel);
            headIconData.set("PLAYER_NAME", msg.SenderName);
            headIconData.set("PROFESSION", (int)msg.SenderProfession);
            headIconData.set("HEAD_INDEX", msg.FashionHeadIndex);
            headIconData.set("ON_LINE", true);
        }
    }

	private void InputOnChange()
	{
        if (mChatInput == null)
        {
            return;
        }
		// Shows a warning once the text reaches the limit.
		if (mChatInput.value.Length >= GetMaxChar())
        {
            UI.ShowTopMessage(GameCommon.Translate("已达到最大字符限制"));
			return;
		}
	}

    private int GetMaxChar()
    {
        return 50;
    }

    /// <summary>
    /// Minimum gap between sends, read from global config for nearby, world, guild, team and
    /// enlist. Every other channel returns 0, meaning no cooldown.
    /// </summary>
    private int GetSpaceTimeForSendByChannel(CHAT_CHANNEL chatChannel)
    {
        int result = 0;
        switch (chatChannel)
        {
            case CHAT_CHANNEL.CHAT_NEARBY:
                result = (int)DataCenter.mGlobalConfig.GetData("ChatNearby", "VALUE");
                break;
            case CHAT_CHANNEL.CHAT_WORLD:
                result = (int)DataCenter.mGlobalConfig.GetData("ChatWorld", "VALUE");
                break;
            case CHAT_CHANNEL.CHAT_GUILD:
                result = (int)DataCenter.mGlobalConfig.GetData("ChatGuild", "VALUE");
                break;
            case CHAT_CHANNEL.CHAT_TEAM:
                result = (int)DataCenter.mGlobalConfig.GetData("ChatTeam", "VALUE");
                break;
            case CHAT_CHANNEL.CHAT_ENLIST:
                result = (int)DataCenter.mGlobalConfig.GetData("ChatEnlist", "VALUE");
                break;
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// Opens the small chat window only while this window is open and the panel is slid away, and
    /// only if the small window is not already open.
    /// </summary>
    public void JudgeOpenChatSmallWindow(object obj)
    {
        if (IsOpen() && mbThenOpenIt)
        {
            tWindow window = UI.GetWindow("ChatSmallWindow");
            if (!window.IsOpen())
            {
                window.Open(true);
            }
        }
    }

    /// <summary>
    /// obj must be a boxed int channel. The channel is always cut down to its newest 100 messages,
    /// but it is only redrawn when the panel is slid out.
    /// </summary>
    public void SendMessageSuccessResult(object obj)
    {
        CHAT_CHANNEL chatChannel = (CHAT_CHANNEL)(int)obj;
        Chatter.Instance.TruncateMessageCountTo(chatChannel, 100);
        if (IsOpen() && !mbThenOpenIt)
        {
            // Enlist messages are listed under the system tab, so they also trigger a redraw while
            // system is selected.
            if (chatChannel == mCurChatChannel)
            {
                RefreshChatContextText();
            }
            else if (chatChannel == CHAT_CHANNEL.CHAT_ENLIST && mCurChatChannel == CHAT_CHANNEL.CHAT_SYSTEM)
            {
                RefreshChatContextText();
            }
        }
    }

    /// <summary>
    /// Takes the CHANNEL value from a network event and sends it through the same trim-and-redraw
    /// path used for confirmed sends.
    /// </summary>
    public void GetMessageFromServer(object obj)
    {
        Logic.tEvent recvEvent = obj as Logic.tEvent;
        int chatChannel = (int)recvEvent.get("CHANNEL");
        SendMessageSuccessResult(chatChannel);
    }

    /// <summary>
    /// Coroutine that waits the given number of seconds and then runs action, if there is one.
    /// </summary>
    private IEnumerator WaitForSeconds(Action action, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (action != null)
        {
            action();
        }
    }

    // whether the current channel is CHAT_GUILD
    public bool IsGuildChat()
    {
        return mCurChatChannel == CHAT_CHANNEL.CHAT_GUILD;
    }

    #region Button Callback

    /// <summary>
    /// Handles a click on a team link. Checks run in this order: the player is in a town scene, is
    /// not already in that team, is in no troop, has not applied yet, and has a level within the
    /// inclusive MinLevel to MaxLevel range. Only if all pass is a CS_ApplyTeam request sent.
    /// </summary>
    private void EnlistCallBack(tMsgFragment msgFragmentTeam)
    {
        if (!((GameScene.Self as TownScene) != null))
        {
            UI.ShowTopMessage(GameCommon.Translate("只有在主城中才能申请加入队伍"));
            return;
        }
        MsgFragmentTeam temp = (MsgFragmentTeam)msgFragmentTeam;
        if (temp != null)
        {
            if (temp.TeamId == CharacterGameData.Self.mRoleTroopData.mTeamID)
            {
                UI.ShowTopMessage(GameCommon.Translate("你已经在此队伍中了"));
                return;
            }
            if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
            {
                UI.ShowTopMessage(GameCommon.Translate("请先退出当前队伍"));
                return;
            }
            if (temp.bHaveApply)
            {
                UI.ShowTopMessage(GameCommon.Translate("你已经申请过了"));
                return;
            }
            if (CharacterGameData.Self.mRoleBaseData.mLevel < temp.MinLevel
                || CharacterGameData.Self.mRoleBaseData.mLevel > temp.MaxLevel)
            {
                UI.ShowTopMessage(GameCommon.Translate("等级不符"));
                return;
            }
            // The fragment is attached to the request as well as the team id.
            CS_ApplyTeam cs = (Net.StartEvent("CS_ApplyTeam") as CS_ApplyTeam);
            cs.MsgFragmentTeam = temp;
            cs.set("TEAM_ID", temp.TeamId);
            cs.Start();
        }
    }

    /// <summary>
    /// Reads a resource fragment's type and index.
    /// </summary>
    private void ResourceObjectCallBack(tMsgFragment msgFragmentResourceObject)
    {
        MsgFragmentResourceObject temp = (MsgFragmentResourceObject)msgFragmentResourceObject;
        if (temp != null)
        {
            int index = temp.ResourceIndex;
            switch (temp.ResourceType)
            {
                case RESOURCE_TYPE.RESOURCE_EQUIP:
                    break;
                case RESOURCE_TYPE.RESOURCE_ITEM:
                    break;
                default:
                    {
                    }
                    break;
            }
        }
    }

    private void NotEnoughTrumpetCallBack()
    {
    }

    /// <summary>
    /// Starts the cooldown before sending. For example, at NowServerTime 1000 with a 10-unit
    /// interval, the new deadline is 1010.
    /// </summary>
    private void SendMessage()
    {
        // 添加倒计时
        int waitTime = GetSpaceTimeForSendByChannel(mCurChatChannel);
        if (waitTime > 0)
        {
            mDicChannelWait[mCurChatChannel] = CommonParam.NowServerTime() + waitTime;
        }

        ChatMessage chatMsg = new ChatMessage(mCurChatChannel, (ulong)CharacterGameData.Self.mRoleBaseData.mDBID);
        chatMsg.SetSelfBaseInfo();
        string chatText = mChatInput.value;
        // The filtered text is used both in the fragment and in the guild request.
        UICommon.CheckSensitiveCharacter(ref chatText);
        chatMsg.AddText(chatText);

        // The input is cleared here, before the request is sent.
        mChatInput.value = string.Empty;

        // Guild chat goes out as CS_GuildChat carrying only the plain text. Every other channel
        // sends the serialized fragment buffer built by Chatter.MessageSend, plus the channel
        // number.
        if (mCurChatChannel == CHAT_CHANNEL.CHAT_GUILD)
        {
            CS_GuildChat cs = (Net.StartEvent("CS_GuildChat") as CS_GuildChat);
            cs.set("CONTEXT", chatText);
            cs.Start();
        }
        else
        {
            CS_Chat cs = Net.StartEvent("CS_Chat") as CS_Chat;
            cs.mMessageToSend = chatMsg;
            cs.set("MSG", mChatter.MessageSend(chatMsg));
            cs.set("CHANNEL", (int)this.mCurChatChannel);
            cs.Start();
        }
    }

    /// <summary>
    /// Switching tabs does nothing if the chosen channel is already current. Otherwise the new
    /// channel must be stored first, because every call below reads mCurChatChannel.
    /// </summary>
    public void ChatPageButton(NiceData data)
    {
        int channel = (int)data.get("TYPE");
        CHAT_CHANNEL chatChannel = (CHAT_CHANNEL)channel;
        if (mCurChatChannel != chatChannel)
        {
            mCurChatChannel = chatChannel;
            InitChatPageButton();
            ResetScrollView();
            RefreshChatContextText();
            ShowSpriteGryWhenChannelInactive();
            ShowSendButtonCountDown();
            // Opening the guild tab clears the guild unread count and, if anything was cleared,
            // updates the guild badge on the main window.
            if (mCurChatChannel == CHAT_CHANNEL.CHAT_GUILD)
            {
                bool bIsClearUnreadMsg = CharacterGameData.Self.mRoleGuildData.ClearUnreadMessageCount();
                if (bIsClearUnreadMsg)
                {
                    MainWindow mw = UI.GetWindow("MainWindow") as MainWindow;
                    if (mw != null && mw.IsOpen())
                    {
                        mw.GuildNewIcon();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks run in this order: the input exists, the text is not empty, the channel is not
    /// system, and the cooldown has passed. The world channel then goes through a quota and cost
    /// check before the message is sent and the countdown is shown.
    /// </summary>
    public void ChatSendButton(NiceData data)
    {
        // 判断输入框是否可用
        if (mChatInput == null)
        {
            return;
        }
        if (string.Empty == mChatInput.value)
        {
            UI.ShowTopMessage(GameCommon.Translate("无效的输入"));
            return;
        }

        if (mCurChatChannel == CHAT_CHANNEL.CHAT_SYSTEM)
        {
            UI.ShowTopMessage(GameCommon.Translate("当前频道不能发言"));
            return;
        }

        // 判断发送时间
        float spaceTimeForSend = GetSpaceTimeForSendByChannel(mCurChatChannel);
        // Same cooldown test as in ShowSendButtonCountDown, so the button's countdown and this
        // rejection agree.
        if (spaceTimeForSend > 0 && mDicChannelWait.ContainsKey(mCurChatChannel) && CommonParam.NowServerTime()
            < mDicChannelWait[mCurChatChannel])
        {
            UI.ShowTopMessage(GameCommon.Translate("你说的太快了"));
            return;
        }

        // 特判世界频道
        if (mCurChatChannel == CHAT_CHANNEL.CHAT_WORLD)
        {
            // The position this message would have in today's world-channel count. For example,
            // with 4 sent so far this is 5.
            int currentWorldChatCount = Chatter.Instance.mWorldChatCount + 1;
            int maxFreeWorldChat = (int)DataCenter.mGlobalConfig.GetData("WORLD_CHAT_MAX", "VALUE");

            // A WORLD_CHAT_MAX of 0 or less means there is no daily cap.
            if (maxFreeWorldChat > 0 && currentWorldChatCount > maxFreeWorldChat)
            {
                UI.ShowTopMessage(GameCommon.Translate("今日世界频道发言已达到上限，次数每日凌晨4点重置"));
                return;
            }

            DataTable.DataRecord currentCostData = null;
            int minRange = int.MaxValue;
            // Picks the cost tier with the smallest MAX_COUNT that still covers this message. For
            // example, with tiers 5, 10 and 20 and a current count of 7, the 10 tier is chosen.
            foreach (DataTable.DataRecord costData in DataCenter.mWorldChatCost.GetAllRecord().Values)
            {
                int maxCount = (int)costData["MAX_COUNT"];
                if (currentWorldChatCount <= maxCount && maxCount < minRange)
                {
                    minRange = maxCount;
                    currentCostData = costData;
                }
            }
            if (currentCostData != null)
            {
                int costType = (int)currentCostData["RESOURCE_TYPE"];
                // A positive RESOURCE_TYPE means this message costs resources. Zero means it is
                // free and only the remaining free count is shown.
                if (costType > 0)
                {
                    int costIndex = (int)currentCostData["RESOURCE_ID"];
                    int costNum = (int)currentCostData["RESOURCE_COUNT"];

                    // True when only one more message fits in this tier after the current one. For
                    // example, a current count of 9 in the 10 tier.
                    bool bLastChance = (minRange == (currentWorldChatCount + 1));

                    // When a prompt is needed, the cost dialog takes over and returns at once. The
                    // send then happens inside its callback, only if the resources are enough.
                    if (Chatter.Instance.mbNeedPrompt || bLastChance)
                    {
                        ChatMessageWithSpriteWindow wnd = UI.OpenWindow("ChatMessageWithSpriteWindow", currentCostData)
                            as ChatMessageWithSpriteWindow;
                        wnd.mCallBack = delegate
                        {
                            if (UICommon.EnoughResource((RESOURCE_TYPE)costType, costIndex, costNum))
                            {
                                SendMessage();
                                ShowSendButtonCountDown();
                            }
                        };
                        return;
                    }
                    else
                    {
                        // Without a prompt, the resources are checked quietly and the send is
                        // dropped if they fall short.
                        bool bIsEnough = UICommon.EnoughResource((RESOURCE_TYPE)costType, costIndex, costNum);
                        if (!bIsEnough)
                        {
                            return;
                        }
                    }

                }
                else
                {
                    // Shows the current count against the tier limit, for example 3/5.
                    UI.ShowTopMessage(string.Format(GameCommon.Translate("今日还可在世界频道免费发言{0}/{1}次"), currentWorldChatCount, minRange));
                }
            }
        }

        SendMessage();
        
        this.ShowSendButtonCountDown();
    }

    public void ChatSoundButton(NiceData data)
    {
    }

    public void ExpressionButton(NiceData data)
    {
    }

    /// <summary>
    /// Slides the panel out or away depending on mbThenOpenIt, swaps the open/close icons, then
    /// flips the flag.
    /// </summary>
    public void ChatTweenPositionButton(NiceData nd)
    {
        TweenPosition moveParent = GetComponent<TweenPosition>("move_parent");
        if (mbThenOpenIt)
        {
            SetVisible("visible_parent", true);
            // Removes hide callbacks left over from earlier slide-aways, so the panel is not
            // hidden once the forward slide finishes.
            moveParent.onFinished.Clear();
            moveParent.PlayForward();  
            RefreshChatContextText();
            UI.CloseWindow("ChatSmallWindow",true);
        }
        else
        {
            // The panel is hidden only after the reverse slide ends, so the slide stays visible
            // while it plays.
            moveParent.AddOnFinished(delegate
            {
                SetVisible("visible_parent", false);
            });
            moveParent.PlayReverse(); 
            ChatSmallWindow csw = UI.GetWindow("ChatSmallWindow") as ChatSmallWindow;
            if (csw != null)
            {
                csw.JudgeOpen();
            }
        }
        SetVisible("open_sprite", !mbThenOpenIt);
        SetVisible("close_sprite", mbThenOpenIt);
        mbThenOpenIt = !mbThenOpenIt;
    }

    #endregion
}
