/*
 * Shows a loading screen whose background image and tip are picked at random from the scene config
 * record, with a simulated progress bar driven by a repeating unscaled-time callback. Refresh
 * resets the progress state, draws random stall points and registers UpdateProgress with
 * MainStart. ServerReady and ClientReady set flags that let the bar pass those stall points and
 * speed it up. When progress reaches 100, UpdateProgress schedules _OnTimeOver, which clears the
 * state and closes the window.
 */
using UnityEngine;
using System;
using System.Collections;

public class LoadingWindow : tWindow
{
	/// <summary>
	/// Current bar percentage; UpdateProgress clamps it at 100, and Refresh and ReleaseData reset
	/// it to 0.
	/// </summary>
	int mProgressValue = 0;
	UISlider mSlider;
	UILabel mProgressLabel;
	
	bool mbClientReady = false;
	/// <summary>
	/// Progress at which the bar stalls until ClientReady is called; Refresh draws it from 85 to
	/// 94, since Random.Range with ints excludes the upper bound.
	/// </summary>
	int mClientReadyValue = 0;
	public void VisibleUpdateResourceText( bool bVisible )
	{
		SetVisible(bVisible, new string[]{"update_resource_rext"});
	}
	/// <summary>
	/// The argument is ignored; the flag lets UpdateProgress pass the client stall point and adds 2
	/// per tick.
	/// </summary>
	public void ClientReady(object obj)
	{
		mbClientReady = true;
	}
	
	bool mbServrReady = false;
	/// <summary>
	/// Stall point while waiting for ServerReady, drawn from 20 to 39 in Refresh.
	/// </summary>
	int mServerReadyValue = 0;
	public void ServerReady(object obj)
	{
		mbServrReady = true;
	}
	public override void Open(object param)
	{
		base.Open(param);
		VisibleUpdateResourceText(false);
		
		GameCommon.SelfAdaptiveScale(GetSub("loading_background"));
        //处理要换图的情况
        this.Refresh(param);
	}
	
	public override bool Refresh(object param)
	{
	    int scene_id = GetTownSceneID();
	    // An int parameter overrides the town scene; null or any other type keeps the town scene.
	    if (param != null && param.GetType() == typeof(int))
	    {
	        scene_id = (int)param;
	    }
		DataTable.DataRecord scene_info = DataCenter.mSceneConfig.GetRecord(scene_id);
		if (scene_info == null)
		{
		    LOG.logError("SceneConfig DataRecord is null >>> " + scene_id.ToString());
		    return false;
		}
		UITexture t = GetComponent<UITexture>("loading_background");
		if (t == null)
		{
			LOG.logError("UITexture is null >>> loading_background");
			return false;
		}
		string bg = (string)scene_info["LOADING_BG"];
		// LOADING_BG holds underscore-separated image names, one picked at random; a value with no
		// underscore yields that single name.
		string[] bgs = bg.Split('_');
        string backImgName = bgs[UnityEngine.Random.Range(0, bgs.Length)];
		// The texture is reloaded only when the picked name differs from the current one, with the
		// UI deactivated while it is swapped.
		if (t.mainTexture == null || t.mainTexture.name != backImgName)
		{
			GameObjectExt.SetActiveBetter(mGameObjUI, false);
            var backImg = "Resources/UI/Texture/Loading/";
			backImg += backImgName;
			Texture tex = GameCommon.LoadTexture(backImg, LOAD_MODE.RESOURCE);
			// If the picked image fails to load, image 1 in the same folder is used instead.
			if (tex == null)
			{
				LOG.logError("Texture is null >>> " + backImg);
                backImg = "Resources/UI/Texture/Loading/1";
				tex = GameCommon.LoadTexture(backImg, LOAD_MODE.RESOURCE);
			}
			
			t.mainTexture = tex;
			GameObjectExt.SetActiveBetter(mGameObjUI, true);
		}
		
        string tip_strs = (string)scene_info["TIPS"];
        string[] tip_ids = tip_strs.Split('_');
        // TIPS holds underscore-separated string-table IDs; Convert.ToInt32 throws on an entry
        // that is not a number.
        string tip_id = tip_ids[UnityEngine.Random.Range(0, tip_ids.Length)];

        // 描述，随机显示1条tip
        string tips = (string)DataCenter.mStringList.GetData(Convert.ToInt32(tip_id), "DESCRIBE");
		UILabel tipsLabel = GetComponent<UILabel>("tips");
        tipsLabel.text = tips;
        
        UILabel tipsTagLabel = GetComponent<UILabel>("tips_text");
        tipsTagLabel.text = "tips:";
        // The tag sits left of the centred tip text by half the tip width plus 25, so a 300-wide
        // tip puts it at x = -175.
        tipsTagLabel.gameObject.transform.localPosition = new Vector3(-(tipsLabel.width / 2f + 25f), 0, 0);
        
		mProgressValue = 0;
		mbServrReady = false;
		mServerReadyValue = UnityEngine.Random.Range(20, 40);
		mbClientReady = false;
		mClientReadyValue = UnityEngine.Random.Range(85, 95);
		mSlider = GetComponent<UISlider>("progress_bar");
		if (mSlider != null)
		{
			mSlider.value = 0;
		}
		mProgressLabel = GetComponent<UILabel>("progress_percent");
		if (mProgressLabel != null)
		{
			mProgressLabel.text = "0%";
		}
		
		// A step of 2 every 0.02 s of unscaled time, so a zero time scale does not stop the bar.
		MainStart.Instance.WaitUpdateEventInUnScaledTime(this, UpdateProgress, (int)2, 0.02f);
		return true;
	}
	
	/// <summary>
	/// The close callback runs at most once, since it is cleared after the call.
	/// </summary>
	public override void OnClose()
	{
		if(null != mClickCloseCallBack)
		{
			mClickCloseCallBack();
			mClickCloseCallBack = null;
		}
	}
	
	/// <summary>
	/// Used both as the TYPE value that marks a town scene and as the fallback scene ID.
	/// </summary>
	const int mnDefaultTownSceneID = 101;
	private int GetTownSceneID()
	{
		DataTable.DataRecord town = null;
		var recordSet = DataCenter.mSceneConfig.GetAllRecord();
		foreach(var iter in recordSet.Values)
		{
			town = iter;
			if( (int)town["TYPE"] ==  mnDefaultTownSceneID)
				return (int)town["ID"];
		}
		return mnDefaultTownSceneID;
	}
	
	void ReleaseData()
	{
		mProgressValue = 0;
		mSlider = null;
		mProgressLabel = null;
		
		mbClientReady = false;
		mClientReadyValue = 0;
		
		mbServrReady = false;
		mServerReadyValue = 0;
	}

    private IEnumerator WaitForEndOfFrame(System.Action action)
    {
        yield return new WaitForEndOfFrame();

        if (null != action)
        {
            action();
        }
    }
	
	/// <summary>
	/// Each tick adds the step from param, plus 2 for each side that is ready, but returns
	/// unchanged while progress is at or past a stall point whose flag is unset. With step 2 and a
	/// server stall at 31, progress goes 28, 30, 32 and holds at 32. After ServerReady it climbs by
	/// 4 per tick, and by 6 once both sides are ready.
	/// </summary>
	public bool UpdateProgress(object param)
	{
		if (mbServrReady == false && mProgressValue >= mServerReadyValue)
		{
			return true;
		}
		
		if (mbClientReady == false && mProgressValue >= mClientReadyValue)
		{
			return true;
		}
		
		if (mbServrReady)
		{
			mProgressValue += 2;
		}
		
		if (mbClientReady)
		{
			mProgressValue += 2;
		}
		
		mProgressValue += (int)param;
		
		if (mProgressValue > 100)
		{
			mProgressValue = 100;
		}
		
		float value = mProgressValue / 100.0f;
		if (mSlider != null)
		{
			mSlider.value = value;
		}
		
		if (mProgressLabel != null)
		{
			mProgressLabel.text = string.Format("{0}%", mProgressValue);
		}
		
		// Returns true while below 100; at 100 it schedules _OnTimeOver after twice the last
		// unscaled frame time and returns false.
		if (mProgressValue < 100)
		{
			return true;
		}

		MainStart.Instance.WaiEventActionInUnScaledTime(this, _OnTimeOver, Time.unscaledDeltaTime * 2f);
		return false;
	}
	
	/// <summary>
	/// Progress state and component references are cleared before closing.
	/// </summary>
	public override void _OnTimeOver()
	{
		ReleaseData();
		Close();
	}
}
