// Stands in for the Unity player: loads the start scene, runs its frames and touches the screen.
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Host
{
    // the start scene as the Unity scene holds it: the root objects that the code finds by name
    public static void LoadStartScene()
    {
        // the player stands for the phone that the game is built for (its SDK: TW_ANDROID)
        Application.platform = RuntimePlatform.Android;
        UnloadScene();
        new GameObject("MainScene");
        GameObject uiRoot = new GameObject(CommonParam.msUIRootName);
        uiRoot.AddComponent<UIRoot>();
        GameObject uiCamera = new GameObject("Camera");
        uiCamera.transform.SetParent(uiRoot.transform, false);
        uiCamera.AddComponent<Camera>().orthographic = true;
        uiCamera.AddComponent<UICamera>();
        GameObject background = new GameObject("common_background_panel");
        background.transform.SetParent(uiCamera.transform, false);
        background.AddComponent<UITexture>();
        new GameObject("EffectNode");
        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.tag = "MainCamera";
        // the scene's camera: orthographic, a unit a pixel, as the code's touches on the scene take it (ScreenToWorldPoint)
        Camera sceneCamera = mainCamera.AddComponent<Camera>();
        sceneCamera.orthographic = true;
        sceneCamera.orthographicSize = Screen.height / 2f;
        mainCamera.AddComponent<CameraTrack>();
        new GameObject("MainStart").AddComponent<MainStart>();
    }

    // a scene loads into an empty world: the objects of the one before are destroyed
    public static void UnloadScene()
    {
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                Object.Destroy(t.gameObject);
            }
        }
        EngineHost.RunFrame(0f);
    }

    // one frame lasts as long as the code's frame rate says (a phone runs 30 when it says none)
    public static float FrameTime
    {
        get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); }
    }

    // runs the frames of that much game time as fast as the machine allows; while a connection is open,
    // each frame leaves the network a moment of real time, so that a server's answers come in as they would
    public static void Wait(float seconds)
    {
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
        for (int i = 0; i < frames; i++)
        {
            EngineHost.RunFrame(FrameTime);
            if (Net.gNetEventCenter != null && Net.gNetEventCenter.mNetTool != null)
            {
                Thread.Sleep(1);
            }
        }
    }

    // the screen: each active object that shows something, under the objects that hold it
    public static string Show()
    {
        StringBuilder text = new StringBuilder();
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                Show(t, 0, text);
            }
        }
        return text.ToString();
    }

    static bool Show(Transform t, int level, StringBuilder text)
    {
        int start = text.Length;
        string shown = Shows(t.gameObject);
        text.Append(' ', level * 2).Append(t.name).Append(shown).Append('\n');
        bool any = shown.Length > 0;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf && Show(child, level + 1, text))
            {
                any = true;
            }
        }
        if (!any)
        {
            text.Length = start;
        }
        return any;
    }

    static string Shows(GameObject go)
    {
        StringBuilder shown = new StringBuilder();
        UILabel label = go.GetComponent<UILabel>();
        if (label != null)
        {
            shown.Append(" label \"").Append(label.text.Replace("\n", "\\n")).Append('"');
        }
        UIInput input = go.GetComponent<UIInput>();
        if (input != null)
        {
            shown.Append(" input \"").Append(input.value).Append('"');
        }
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null)
        {
            shown.Append(" sprite \"").Append(sprite.spriteName).Append('"');
        }
        UITexture texture = go.GetComponent<UITexture>();
        if (texture != null)
        {
            shown.Append(" texture");
        }
        UIToggle toggle = go.GetComponent<UIToggle>();
        if (toggle != null)
        {
            shown.Append(" toggle ").Append(toggle.value ? "on" : "off");
        }
        UISlider slider = go.GetComponent<UISlider>();
        if (slider != null)
        {
            shown.Append(" slider ").Append(slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
        }
        return shown.ToString();
    }

    // the first active object of that name, or of that path's end (window/child/...), in the order show prints; NAME#N:
    // the N-th of them (the rows of a grid share their names)
    public static GameObject Find(string name)
    {
        int skip = 0;
        int mark = name.LastIndexOf('#');
        if (mark > 0 && int.TryParse(name.Substring(mark + 1), out skip))
        {
            name = name.Substring(0, mark);
            --skip;
        }
        string[] path = name.Split('/');
        List<Transform> open = new List<Transform>();
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                open.Add(t);
            }
        }
        while (open.Count > 0)
        {
            Transform t = open[0];
            open.RemoveAt(0);
            int i = path.Length - 1;
            for (Transform p = t; p != null && i >= 0 && p.name == path[i]; p = p.parent)
            {
                i--;
            }
            if (i < 0 && skip-- <= 0)
            {
                return t.gameObject;
            }
            List<Transform> children = new List<Transform>();
            for (int c = 0; c < t.childCount; c++)
            {
                if (t.GetChild(c).gameObject.activeSelf)
                {
                    children.Add(t.GetChild(c));
                }
            }
            open.InsertRange(0, children);
        }
        return null;
    }

    public static bool Click(string name)
    {
        GameObject go = Find(name);
        if (go != null)
        {
            UICamera.Click(go);
        }
        return go != null;
    }

    // sets that input's text, or that slider's value (as a drag of its thumb would)
    public static bool Type(string name, string text)
    {
        GameObject go = Find(name);
        UIInput input = go != null ? go.GetComponent<UIInput>() : null;
        if (input != null)
        {
            input.value = text;
        }
        UISlider slider = go != null ? go.GetComponent<UISlider>() : null;
        float value;
        if (slider != null && float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
        {
            slider.value = value;
            return true;
        }
        return input != null;
    }

    // presses a key of the device (a KeyCode name, e.g. Escape: Android's back key): it is down in the next frame
    public static bool Key(string name)
    {
        KeyCode key;
        if (!System.Enum.TryParse(name, out key))
        {
            return false;
        }
        Input.PressKey(key);
        return true;
    }

    // drags the object by a screen offset and holds it there for that much game time before letting go (a joystick)
    public static bool Drag(string name, Vector2 offset, float seconds)
    {
        GameObject go = Find(name);
        if (go != null)
        {
            UICamera.DragBy(go, offset);
            Wait(seconds);
            UICamera.Release(go);
        }
        return go != null;
    }

    public static bool Drag(string name, string targetName)
    {
        GameObject go = Find(name);
        GameObject target = Find(targetName);
        if (go != null && target != null)
        {
            UICamera.Drag(go, target);
        }
        return go != null && target != null;
    }
}
