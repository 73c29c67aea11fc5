/*
 * Holds the static settings and caches shared by floating text: a parent UI panel, a hint atlas,
 * size, position and timing ranges read from the global config, and font caches keyed by resource
 * path. InitPaoPaoValue must run before the fields carry config values; until then they keep their
 * initializers (zero sizes and positions, times 0.4, 0.2, 0.4, 0.3, offsets 0.3). Because
 * everything is static, every caller shares one panel and one pair of font caches.
 */
using UnityEngine;
using System.Collections.Generic;

//飘字
public class PaoTextValuePool
{
    /// <summary>
    /// Each min/max pair is overwritten from its own config key in InitPaoPaoValue; the "1"
    /// variants are separate ranges with their own keys, not derived from the plain ones.
    /// </summary>
    public static float msCommonMinSize = 0f;			//一般字号最小值
    public static float msCommonMaxSize = 0f;			//一般字号最大值
    public static float msCommonMinSize1 = 0f;			//一般字号最小值（境界变化）
    public static float msCommonMaxSize1 = 0f;			//一般字号最大值（境界变化）
	
    public static float msCritMinSize = 0f;				//暴击字号最小值
    public static float msCritMaxSize = 0f;				//暴击字号最大值
    public static float msCritMinSize1 = 0f;			//暴击字号最小值（题前变化）
    public static float msCritMaxSize1 = 0f;			//暴击字号最大值（题前变化）
	
    public static float msFontInitMinX = 0f;			//初始位置最小值
    public static float msFontInitMaxX = 0f;			//初始位置最大值

    public static float msFontInitMinY = 0f;			//初始位置最小值
    public static float msFontInitMaxY = 0f;			//初始位置最大值
	
    /// <summary>
    /// Four phase durations read from FontTime1 to FontTime4; the initializers only apply if
    /// InitPaoPaoValue has not yet loaded them.
    /// </summary>
    public static float msTime1 = 0.4f;					//逻辑 字号放大过程
    public static float msTime2 = 0.2f;					//逻辑 字号缩小过程
    public static float msTime3 = 0.4f;					//逻辑 字体停留过程
    public static float msTime4 = 0.3f;					//逻辑 字体淡出过程

    public static float msWidth = 0.3f;					//横向位置
    public static float msHeight = 0.3f;				//纵向位置

    public static float msWidth1 = 0.3f;				//横向位置
    public static float msHeight1 = 0.3f;				//纵向位置

    /// <summary>
    /// Panel that floating text is parented under; found or created by InitPaoPaoValue and null
    /// until then.
    /// </summary>
    public static GameObject msParentObj;

    public static UIAtlas msHintAtlas;

	/// <summary>
	/// Caches keyed by resource path; only successful loads are added, so a path that failed to
	/// load is retried by Resources.Load on every later call.
	/// </summary>
	public static Dictionary<string, UIFont> msUIFontDic = new Dictionary<string, UIFont>();
	public static Dictionary<string, Font> mcFontDic = new Dictionary<string, Font>();

    /// <summary>
    /// Finds or builds the parent panel, then loads the atlas and every config value; call it
    /// before reading any of the fields above.
    /// </summary>
    public static void InitPaoPaoValue()
    {
        msParentObj = GameCommon.FindUI("text_panel_pool");

        // No existing panel: create one under the UI camera with identity local transform so it
        // inherits the camera's space, then give it a UIPanel on the UI layer.
        if (msParentObj == null)
        {
            GameObject camera = GameCommon.FindUI("Camera");
            // Without a camera the method stops here, so the atlas and all config values keep
            // whatever they held before.
            if (camera == null) return;

            msParentObj = new GameObject("text_panel_pool");
            msParentObj.transform.parent = camera.transform;
            msParentObj.transform.localPosition = Vector3.zero;
            msParentObj.transform.localScale = Vector3.one;
            msParentObj.transform.localRotation = Quaternion.identity;
            if (msParentObj.GetComponent<UIPanel>() == null)
            {
                msParentObj.AddComponent<UIPanel>();
                msParentObj.layer = CommonParam.UILayer;
            }
        }

        msHintAtlas = GameCommon.LoadUIAtlas("PiaoZiAtlas");

        msCommonMinSize = (float)DataCenter.mGlobalConfig.GetData("CommonFontMinSize", "VALUE");
        msCommonMaxSize = (float)DataCenter.mGlobalConfig.GetData("CommonFontMaxSize", "VALUE");
        msCommonMinSize1 = (float)DataCenter.mGlobalConfig.GetData("CommonFontMinSize1", "VALUE");
        msCommonMaxSize1 = (float)DataCenter.mGlobalConfig.GetData("CommonFontMaxSize1", "VALUE");

        msCritMinSize = (float)DataCenter.mGlobalConfig.GetData("CritFontMinSize", "VALUE");
        msCritMaxSize = (float)DataCenter.mGlobalConfig.GetData("CritFontMaxSize", "VALUE");
        msCritMinSize1 = (float)DataCenter.mGlobalConfig.GetData("CritFontMinSize1", "VALUE");
        msCritMaxSize1 = (float)DataCenter.mGlobalConfig.GetData("CritFontMaxSize1", "VALUE");


        msFontInitMinX = (float)DataCenter.mGlobalConfig.GetData("FontInitMinX", "VALUE"); ;
        msFontInitMaxX = (float)DataCenter.mGlobalConfig.GetData("FontInitMaxX", "VALUE"); ;
        msFontInitMinY = (float)DataCenter.mGlobalConfig.GetData("FontInitMinY", "VALUE"); ;
        msFontInitMaxY = (float)DataCenter.mGlobalConfig.GetData("FontInitMaxY", "VALUE"); ;

        msTime1 = (float)DataCenter.mGlobalConfig.GetData("FontTime1", "VALUE");
        msTime2 = (float)DataCenter.mGlobalConfig.GetData("FontTime2", "VALUE");
        msTime3 = (float)DataCenter.mGlobalConfig.GetData("FontTime3", "VALUE");
        msTime4 = (float)DataCenter.mGlobalConfig.GetData("FontTime4", "VALUE");

        msWidth = (float)DataCenter.mGlobalConfig.GetData("FontX", "VALUE");
        msHeight = (float)DataCenter.mGlobalConfig.GetData("FontY", "VALUE");

        msWidth1 = (float)DataCenter.mGlobalConfig.GetData("FontX1", "VALUE");
        msHeight1 = (float)DataCenter.mGlobalConfig.GetData("FontY1", "VALUE");
    }

	public static UIFont GetUIFont(string fontPath)
	{
		UIFont font;
		// On a cache miss the out parameter is null, so it stays null unless the prefab loads and
		// carries a UIFont.
		if (!msUIFontDic.TryGetValue(fontPath, out font))
		{
			GameObject go = Resources.Load<GameObject>(fontPath);
			if(go != null)
			{
				font = go.GetComponent<UIFont>();
				if(font != null)
				{
					msUIFontDic.Add(fontPath,font);
				}
				else
				{
					LOG.logError("UIFont is null >>> "+fontPath);
				}
			}
		}
		// Returns null when the prefab is missing (nothing logged) or has no UIFont (error
		// logged).
		return font;
	}
	
	public static Font GetFont(string fontPath)
	{
		Font font;
		// Same miss-then-load pattern as GetUIFont, but loads the Font asset directly and logs
		// whenever it is missing.
		if(!mcFontDic.TryGetValue(fontPath, out font))
		{
			font = Resources.Load<Font>(fontPath);
			if(font != null)
			{
				mcFontDic.Add(fontPath,font);
			}
			else
			{
				LOG.logError("Font is null >>> "+ fontPath);
			}
		}
		return font;
	}

}
