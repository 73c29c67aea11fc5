/*
 * Server-driven scene operation views, each a CEvent created by name through the EventCenter
 * factories registered in RegisterSceneOperateViews. GetOperateView creates a view on first
 * request and caches it per name in a static dictionary. Later SC_SceneOperate (show),
 * SC_SceneOperateRefresh (notify) and SC_SceneOperateClose (close) messages therefore reach the
 * same instance until ClearCache. Views keep the last data they were given and can send it back
 * with a CS_RequestStageView request.
 */
using System.Collections.Generic;
using Logic;
using DataTable;

public class SceneOperateView : CEvent
{
    static private Dictionary<string, SceneOperateView> msViewCache = new Dictionary<string, SceneOperateView>();
    
    public static void RegisterSceneOperateViews()
    {
        EventCenter.Self.RegisterEvent("OP_GamblingRSPCompet", new DefineFactory<GreedyGamblingRSPCompetView>());
        EventCenter.Self.RegisterEvent("OP_ChopinMusicSelection", new DefineFactory<ChopinMusicWorldSelectionView>());
    }
        
    /// <summary>
    /// A null result from StartEvent is not cached, so a name with no view is tried again on each
    /// request.
    /// </summary>
    public static SceneOperateView GetOperateView(string operateName)
    {
        var view = GetOperateViewFromCache(operateName);
        if(view == null)
        {
            view = EventCenter.Self.StartEvent(operateName) as SceneOperateView;
            CacheView(operateName, view);
        }
        
        return view;
    }
    
    public static void ClearCache()
    {
        msViewCache.Clear();
    }
    
    static private SceneOperateView GetOperateViewFromCache(string operateName)
    {
        if(!msViewCache.ContainsKey(operateName))
        {
            return null;
        }
        var ret = msViewCache[operateName];
        
        return ret;
    }
    
    /// <summary>
    /// Ignores null views and keeps the first view cached under a name.
    /// </summary>
    static private void CacheView(string operateName, SceneOperateView view)
    {
        if(view == null)
        {
            return;
        }
        if(msViewCache.ContainsKey(operateName))
        {
            return;
        }
        msViewCache.Add(operateName, view);
    }
    
    public NiceData ViewData { set; get; }
    
    public virtual void ShowView(NiceData viewData)
    {
        ViewData = viewData;
    }
    
    public virtual void ServerNotify(NiceData viewData)
    {
        ViewData = viewData;
    }
    
    public virtual void CloseView()
    {
    }
    
    /// <summary>
    /// Attaches VIEW_DATA only when the view holds data; the response is passed to onResponse.
    /// </summary>
    public void RequestViewUpdate(System.Action<tEvent> onResponse)
    {
        var rsp = Net.StartEvent("CS_RequestStageView") as NetRequest;
        if(ViewData != null)
        {
            rsp.set("VIEW_DATA", ViewData);
        }
        rsp.Start(onResponse);
    }
}

public class SC_SceneOperate : CEvent
{
    public override bool _DoEvent()
    {
        string opName = (string)get("SCENE_OPNAME");
        // An empty or missing SCENE_OPNAME is ignored, and the event still reports success.
        if(string.IsNullOrEmpty(opName) == false)
        {
            NiceData opData = getObject("OP_DATA") as NiceData;
            
            var view = SceneOperateView.GetOperateView(opName);
            if(view != null)
            {
                view.ShowView(opData);
            }
            else
            {
                EditorLOG.logError(string.Format("SceneOperateView {0} NOT exists!!!", opName));
            }
        }
        
        return true;
    }
}


public class SC_SceneOperateClose : CEvent
{
    public override bool _DoEvent()
    {
        string opName = (string)get("SCENE_OPNAME");
        if(string.IsNullOrEmpty(opName) == false)
        {            
            // Closing also goes through GetOperateView, so closing a view that was never shown
            // creates and caches it first.
            var view = SceneOperateView.GetOperateView(opName);
            if(view != null)
            {
                view.CloseView();
            }
            else
            {
                EditorLOG.logError(string.Format("SceneOperateView {0} NOT exists!!!", opName));
            }
        }
        
        return true;
    }
}

public class SC_SceneOperateRefresh : CEvent
{
    public override bool _DoEvent()
    {
        string opName = (string)get("SCENE_OPNAME");
        if(string.IsNullOrEmpty(opName) == false)
        {
            NiceData opData = getObject("OP_DATA") as NiceData;
            
            var view = SceneOperateView.GetOperateView(opName);
            if(view != null)
            {
                view.ServerNotify(opData);
            }
            else
            {
                EditorLOG.logError(string.Format("SceneOperateRefresh {0} NOT exists!!!", opName));
            }
        }
        
        return true;
    }
}
