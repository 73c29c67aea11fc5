/*
 * Shows short messages at the top of the screen, keeping at most three visible at once, and fades
 * each one out after a configured stay time. Open accepts either a MessageStruct or a plain
 * string. When mbShowNow allows it, a message is shown at once; otherwise it is queued in
 * mWaitMessageList and released later by a timed OnWaitFinish callback, spaced by the minimum
 * interval. AddList puts the newest message at the front and trims the list, and SetText lays out
 * the grid items to match it. Update fades each item by elapsed time and closes the window once
 * every item is fully faded.
 */
using UnityEngine;
using System.Collections.Generic;

public class TopMessageWindow : tWindow
{
	private UIGrid mGrid;
	private List<MessageStruct> mMessageList = new List<MessageStruct>();
	private List<MessageStruct> mWaitMessageList = new List<MessageStruct>();
	private List<Transform> mChildTarns = new List<Transform>();
	private int mMaxCount = 3;
	private float mStayTime;
	private float mFadeOutTime;
	private int mSpace;
	private float mMinSpaceTime;
	private bool mbShowNow = true; // 是否立刻播放
	
	public override void Init()
	{
		mStayTime = (float)DataCenter.mGlobalConfig.GetData("TopMessageStayTime","VALUE");
		mFadeOutTime = (float)DataCenter.mGlobalConfig.GetData("TopMessageFadeOutTime","VALUE");
		mSpace = (int)DataCenter.mGlobalConfig.GetData("TopMessageSpace","VALUE");
		mMinSpaceTime = (float)DataCenter.mGlobalConfig.GetData("TopMessageMinSpaceTime","VALUE");
	}
	
	public override void Open(object textData)
	{
		base.Open(textData);
		
		MessageStruct mStruct = textData as MessageStruct;
		if(mStruct == null)
		{
			if(textData.GetType() == typeof(string))
			{
				mStruct = new MessageStruct();
				mStruct.mText = textData as string;
			}
			else
			{
				LOG.logError("Not use open top message window param >" + textData.ToString());
				return;
			}
		}
		
		if(mbShowNow)
		{
			mbShowNow = false;
			AddList(mStruct);
			SetText();
			// Passing null means OnWaitFinish adds no message and only recomputes mbShowNow, so
			// any message arriving within mMinSpaceTime is queued instead of shown.
			Logic.EventCenter.WaitAction(this,"OnWaitFinish",null,mMinSpaceTime);
		}
		else
		{
			bool isAdd = true;
			int mSameCount = 5;
			// Once five or more messages are queued, a text that is already queued five times is
			// dropped.
			if(mWaitMessageList.Count >= 5)
			{
				int mCount = 0;
				for(int i = 0; i < mWaitMessageList.Count; i++)
				{
					if(mStruct.mText == mWaitMessageList[i].mText)
					{
						mCount++;
						if(mCount >= mSameCount)
						{
							isAdd = false;
							break;
						}
					}
				}
			}
			
			if(isAdd)
			{
				// The delay places the new message one spacing after the last queued one, e.g. now
				// 10, first due 10.5, spacing 0.5, two queued: 0.5 + 1.0 = 1.5, so it is due at
				// 11.5.
				float mTime = mWaitMessageList.Count == 0 ? mMinSpaceTime : mWaitMessageList[0].mTime - Logic.EventCenter.Self.mTimeEventManager.GetNowTime() + mMinSpaceTime * mWaitMessageList.Count;
				mStruct.mTime = Logic.EventCenter.Self.mTimeEventManager.GetNowTime() + mTime;
				mWaitMessageList.Add(mStruct);
				Logic.EventCenter.WaitAction(this,"OnWaitFinish",mStruct,mTime);
			}
		}
		
		StartUpdate();
	}
	
	private void AddList(MessageStruct mStruct)
	{
		if(Logic.EventCenter.Self == null)
		{
			return;
		}
		// While queued, mTime held the release time; here it is overwritten with the moment fading
		// starts.
		mStruct.mTime = Logic.EventCenter.Self.mTimeEventManager.GetNowTime() + mStayTime;
		mMessageList.Insert(0,mStruct);
		if(mMessageList.Count > mMaxCount)
		{
			// The oldest entries sit at the end of the list, so trimming drops them.
			mMessageList.RemoveRange(mMaxCount,mMessageList.Count -mMaxCount);
		}
	}
	
	private void SetText()
	{
		if(mGrid == null)
		{
			mGrid = GetComponent<UIGrid>("top_message_grid");
		}
		int mCount = mMessageList.Count;
		// Child count matches the message count so that child i shows message i; VisibleTexts
		// indexes mChildTarns on the same assumption.
		mGrid.MaxCount = mCount;
		mChildTarns = mGrid.GetChildList();
		
		GameObject mItemObj = null;
		for(int i = 0; i < mCount; i++)
		{
			mItemObj = mChildTarns[i].gameObject;
			
			MessageStruct mStruct = mMessageList[i];
			UISprite mBg = GameCommon.FindComponent<UISprite>(mItemObj,"top_message_item_bg");
			UIWidget mWidget = mItemObj.GetComponent<UIWidget>();
			
			GameCommon.SetUIVisiable(mItemObj,"have_pic",mStruct.mHaveSprite);
			GameCommon.SetUIVisiable(mItemObj,"no_pic",!mStruct.mHaveSprite);
			if(mStruct.mHaveSprite)
			{
				UILabel mPreLabel = GameCommon.FindComponent<UILabel>(mItemObj,"have_pic_lbl_pre");
				UILabel mPosLabel = GameCommon.FindComponent<UILabel>(mItemObj,"have_pic_lbl_post");
				UISprite mIcon = GameCommon.FindComponent<UISprite>(mItemObj,"have_pic_icon");
				mPreLabel.text = mStruct.mPreText;
				mPosLabel.text = mStruct.mPostText;
				if(mStruct.mResourceType != 0)
				{
					UICommon.SetResSprite(mItemObj,"have_pic_icon",mStruct.mResourceType,mStruct.mResourceID);
				}
				else
				{
					GameCommon.SetUISprite(mItemObj,"have_pic_icon",mStruct.mAtals,mStruct.mSpriteName);
				}
				
				mBg.width = mPreLabel.width + mPosLabel.width + mIcon.width + mSpace;
				mWidget.width = mBg.width;
			}
			else
			{
				UILabel mLabel = GameCommon.FindComponent<UILabel>(mItemObj,"no_pic_text");
				mLabel.text = mStruct.mText;
				mBg.width = mLabel.width + mSpace;
				mWidget.width = mBg.width;
			}
			
			mWidget.alpha = 1;
			// 第一个执行一只动画
			if(i == 0)
			{
				TweenScale mScale = mItemObj.GetComponent<TweenScale>();
				mScale.ResetToBeginning();
				mScale.PlayForward();
			}
		}
	}
	
	public override bool Update(float t)
	{
		if(!IsOpen())
		{
			return false;
		}
		
		if(VisibleTexts())
		{
			return true;
		}
		else
		{
			Close();
		}
		
		return false;
	}
	
	private bool VisibleTexts()
	{
		if(!IsOpen())
		{
			base.Open(string.Empty);
			SetText();
		}
		
		List<bool> mList = new List<bool>();
		for(int i = 0; i < mMessageList.Count; i++)
		{
			mList.Add(false);
		}
		
		for(int i = 0; i < mMessageList.Count; i++)
		{
			MessageStruct mStruct = mMessageList[i];
			UIWidget mWidget = mChildTarns[i].GetComponent<UIWidget>();
			// Fade fraction, e.g. fade starts at 5, mFadeOutTime 2, now 6 gives 0.5 and widget
			// alpha 0.5; times before the start clamp to fully opaque.
			float mAlpha = (Logic.EventCenter.Self.mTimeEventManager.GetNowTime() - mStruct.mTime)  / mFadeOutTime;
			if(mAlpha < 0)
			{
				mAlpha = 0;
			}
			mWidget.alpha = 1 - mAlpha;
			
			if(mAlpha >= 1)
			{
				mList[i] = true;
			}
			
		}
		
		int mDelCount = 0;
		foreach(bool mB in mList)
		{
			if(mB)
			{
				mDelCount++;
			}
		}
		
		// Returns true while any item is still visible; an empty list returns false, so Update
		// closes the window.
		return !(mDelCount == mList.Count);
	}

	public void OnWaitFinish(object p)
	{
		if(p != null)
		{
			MessageStruct mStruct = p as MessageStruct;
			mWaitMessageList.Remove(mStruct);
			AddList(mStruct);
			SetText();
		}
		mbShowNow = mWaitMessageList.Count == 0;
		
		StartUpdate();
	}
}
