/*
 * Static helpers shared across the client: translation, lookup of objects and components by name,
 * NGUI label, sprite, toggle and visibility setters, prefab creation from Resources or bundles,
 * data and table loading, stamina purchase lookups, and time conversion and formatting. Helpers
 * that take a GameObject treat null as nothing to do and return false, null or nothing. Name
 * lookups go through FindObject, which walks the hierarchy depth first and includes inactive
 * objects.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Logic;
using DataTable;

// 游戏中常用的函数: 查找物体与组件, 设置界面文字图片, 读取资源与数据, 时间与文字
public class GameCommon
{
    // 文字翻译: 源文字是简体中文, 其它语言查翻译表
    static public string Translate(string text)
    {
        // Text comes back unchanged when it is empty, when the language is simplified Chinese, or
        // when no translation data is loaded.
        if (string.IsNullOrEmpty(text) || LocalizedLanguage.Self.mLanguage == eLocalizedLanguage.eSimpleChinese || DataCenter.mTranslateChineseCode == null)
        {
            return text;
        }
        return LocalizedLanguage.Self.TranslateChineseCode(text);
    }

    #region 查找物体与组件
    // 在 parent 和它的全部子物体中按名字查找 (包括隐藏的)
    static public GameObject FindObject(GameObject parent, string name)
    {
        if (parent == null)
        {
            return null;
        }
        // The match is exact and the parent is checked before its children. With children A and B,
        // a deep match under A wins over B itself.
        if (parent.name == name)
        {
            return parent;
        }
        foreach (Transform child in parent.transform)
        {
            GameObject obj = FindObject(child.gameObject, name);
            if (obj != null)
            {
                return obj;
            }
        }
        return null;
    }

    static public T FindComponent<T>(GameObject parent, string name) where T : Component
    {
        GameObject obj = FindObject(parent, name);
        // Only the found object is searched for T, not its children.
        return obj == null ? null : obj.GetComponent<T>();
    }

    static public GameObject FindUI(string name)
    {
        return FindUI(CommonParam.msUIRootName, name);
    }

    static public GameObject FindUI(string rootName, string name)
    {
        // GameObject.Find only sees active objects, so an inactive root gives null.
        return FindObject(GameObject.Find(rootName), name);
    }

    static public MeshRenderer FindMeshRenderer(GameObject obj)
    {
        return GetComponentTryChild<MeshRenderer>(obj, true);
    }

    // 先找自己的组件, 没有再找子物体的
    static public T GetComponentTryChild<T>(GameObject obj, bool includeInactive = false) where T : Component
    {
        if (obj == null)
        {
            return null;
        }
        // The object's own component wins. includeInactive only matters when the search falls back
        // to children.
        T comp = obj.GetComponent<T>();
        if (comp == null)
        {
            comp = obj.GetComponentInChildren<T>(includeInactive);
        }
        return comp;
    }

    // 找开启着的组件
    static public T GetEnableComponentTryChild<T>(GameObject obj, bool includeInactive = false) where T : Behaviour
    {
        if (obj == null)
        {
            return null;
        }
        T comp = obj.GetComponent<T>();
        // A disabled own component is passed over. The first enabled one in
        // GetComponentsInChildren order is returned, otherwise null.
        if (comp != null && comp.enabled)
        {
            return comp;
        }
        foreach (T child in obj.GetComponentsInChildren<T>(includeInactive))
        {
            if (child.enabled)
            {
                return child;
            }
        }
        return null;
    }

    static public NiceData GetButtonData(GameObject button)
    {
        UIButtonEvent buttonEvent = button == null ? null : button.GetComponent<UIButtonEvent>();
        if (buttonEvent == null)
        {
            // Logs and gives null when the button is missing or lacks a UIButtonEvent.
            LOG.logError("No exist button event >" + (button == null ? "null" : button.name));
            return null;
        }
        return buttonEvent.mData;
    }

    static public NiceData GetButtonData(GameObject parent, string buttonName)
    {
        return GetButtonData(FindObject(parent, buttonName));
    }
    #endregion

    #region 设置界面
    static public bool SetUIText(GameObject labelObj, string text)
    {
        UILabel label = labelObj == null ? null : labelObj.GetComponent<UILabel>();
        if (label == null)
        {
            return false;
        }
        label.text = text;
        return true;
    }

    static public bool SetUIText(GameObject parent, string labelName, string text)
    {
        return SetUIText(FindObject(parent, labelName), text);
    }

    static public bool SetUITextColor(GameObject parent, string labelName, Color color)
    {
        UILabel label = FindComponent<UILabel>(parent, labelName);
        if (label == null)
        {
            return false;
        }
        label.color = color;
        return true;
    }

    // obj 下的全部文字 (按钮的文字, 描边, 阴影)
    static public void SetAllLabelText(GameObject obj, string text)
    {
        if (obj == null)
        {
            return;
        }
        // true includes labels on inactive children.
        foreach (UILabel label in obj.GetComponentsInChildren<UILabel>(true))
        {
            label.text = text;
        }
    }

    static public void SetAllLabelText(GameObject parent, string name, string text)
    {
        SetAllLabelText(FindObject(parent, name), text);
    }

    // parent 下所有名为 labelName 的文字
    static public void SetAllLabels(GameObject parent, string labelName, string text)
    {
        if (parent == null)
        {
            return;
        }
        // Every label with exactly this name is set, at any depth, including inactive ones.
        foreach (UILabel label in parent.GetComponentsInChildren<UILabel>(true))
        {
            if (label.name == labelName)
            {
                label.text = text;
            }
        }
    }

    // 没有名字时设置 obj 自己
    static public void SetUIVisiable(GameObject obj, bool visible, params string[] names)
    {
        if (obj == null)
        {
            return;
        }
        // With no names the object itself is toggled; otherwise each named descendant found under
        // it.
        if (names.Length == 0)
        {
            obj.SetActiveBetter(visible);
            return;
        }
        foreach (string name in names)
        {
            SetUIVisiable(obj, name, visible);
        }
    }

    static public void SetUIVisiable(GameObject parent, string name, bool visible)
    {
        GameObject obj = FindObject(parent, name);
        if (obj != null)
        {
            obj.SetActiveBetter(visible);
        }
    }

    static public bool SetSprite(GameObject spriteObj, string atlasName, string spriteName, bool makePixelPerfect = false)
    {
        UISprite sprite = spriteObj == null ? null : spriteObj.GetComponent<UISprite>();
        if (sprite == null)
        {
            return false;
        }
        // The atlas is swapped only when a name is given and differs from the current one. A
        // failed load keeps the old atlas, but the sprite name is still set.
        if (!string.IsNullOrEmpty(atlasName) && (sprite.atlas == null || sprite.atlas.name != atlasName))
        {
            UIAtlas atlas = LoadUIAtlas(atlasName);
            if (atlas != null)
            {
                sprite.atlas = atlas;
            }
        }
        sprite.spriteName = spriteName;
        if (makePixelPerfect)
        {
            sprite.MakePixelPerfect();
        }
        return true;
    }

    static public bool SetUISprite(GameObject parent, string spriteName, string sprite)
    {
        // An empty atlas name keeps the sprite's current atlas.
        return SetSprite(FindObject(parent, spriteName), string.Empty, sprite);
    }

    static public bool SetUISprite(GameObject parent, string spriteName, string atlasName, string sprite)
    {
        return SetSprite(FindObject(parent, spriteName), atlasName, sprite);
    }

    static public bool SetUISpriteEx(GameObject parent, string spriteName, string sprite, bool makePixelPerfect = false)
    {
        return SetSprite(FindObject(parent, spriteName), string.Empty, sprite, makePixelPerfect);
    }

    static public bool SetUISpriteEx(GameObject parent, string spriteName, string atlasName, string sprite, bool makePixelPerfect = false)
    {
        return SetSprite(FindObject(parent, spriteName), atlasName, sprite, makePixelPerfect);
    }

    static public void ToggleTrue(GameObject obj)
    {
        UIToggle toggle = obj == null ? null : obj.GetComponent<UIToggle>();
        if (toggle != null)
        {
            toggle.value = true;
        }
    }

    static public void ToggleFalse(GameObject obj)
    {
        UIToggle toggle = obj == null ? null : obj.GetComponent<UIToggle>();
        if (toggle != null)
        {
            toggle.value = false;
        }
    }

    // 背景放大到铺满屏幕的宽度
    static public void SelfAdaptiveScale(GameObject obj)
    {
        UIWidget widget = obj == null ? null : obj.GetComponent<UIWidget>();
        if (widget == null || widget.width <= 0 || MainStart.msUIRoot == null)
        {
            return;
        }
        Vector2 screenSize = NGUITools.screenSize;
        // The width the UI must span at the root's active height. Height 640 on a 1920x1080 screen
        // needs about 1138.
        float needWidth = MainStart.msUIRoot.activeHeight * screenSize.x / screenSize.y;
        // Only ever enlarges: a 960-wide widget gets about 1.185 on x and y, while wider widgets
        // are left alone.
        if (needWidth > widget.width)
        {
            float scale = needWidth / widget.width;
            obj.transform.localScale = new Vector3(scale, scale, 1f);
        }
    }

    // NGUI 文字的颜色码
    static public string GetStrColorByRGB(int r, int g, int b)
    {
        // Each channel becomes two lowercase hex digits: 255, 128, 0 gives [ff8000].
        return string.Format("[{0:x2}{1:x2}{2:x2}]", r, g, b);
    }

    static public void ShowDebugInfo(float x, float y, string info)
    {
        LOG.logWarn(string.Format("[{0},{1}] {2}", x, y, info));
    }
    #endregion

    #region 创建物体
    static public void Attach(GameObject parent, GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        // Parent first, then the local transform is reset, so the object sits at the parent's
        // origin with unit scale.
        obj.transform.parent = parent == null ? null : parent.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
    }

    static public GameObject CreateObject(string resName, GameObject parent = null)
    {
        GameObject res = Resources.Load<GameObject>(resName);
        if (res == null)
        {
            LOG.logError("No exist resource >" + resName);
            return null;
        }
        GameObject obj = GameObject.Instantiate(res) as GameObject;
        // Instantiate appends "(Clone)". Restoring the resource name keeps the object findable by
        // that name.
        obj.name = res.name;
        if (parent != null)
        {
            Attach(parent, obj);
        }
        return obj;
    }

    static public GameObject LoadUIPrefabs(string prefabName, GameObject parent)
    {
        return CreateObject(CommonParam.strUIPrefabsPath + prefabName, parent);
    }

    // 资源包中有就从资源包创建, 否则从 Resources 创建
    static public GameObject CreateObjectFromBundleOrLocal(string resName, string bundleName, GameObject parent)
    {
        if (!string.IsNullOrEmpty(bundleName))
        {
            AssetBundle bundle = Core.ResourceManager.LoadBundle(bundleName, true);
            // Bundle assets are addressed by project path, so resName becomes
            // Assets/Resources/<name>.prefab.
            GameObject res = bundle == null ? null : bundle.LoadAsset("Assets/Resources/" + resName + ".prefab", typeof(GameObject)) as GameObject;
            if (res != null)
            {
                GameObject obj = GameObject.Instantiate(res) as GameObject;
                obj.name = res.name;
                Attach(parent, obj);
                return obj;
            }
        }
        // Any bundle miss (no name, no bundle, no asset) falls back to Resources.
        return CreateObject(resName, parent);
    }

    static public void SetLayer(GameObject obj, int layer)
    {
        if (obj == null)
        {
            return;
        }
        obj.layer = layer;
        // Recurses through every descendant, active or not.
        foreach (Transform child in obj.transform)
        {
            SetLayer(child.gameObject, layer);
        }
    }

    static public void SetObjectTexture(GameObject obj, Texture texture)
    {
        Renderer renderer = GetComponentTryChild<Renderer>(obj, true);
        // Renderer.material gives this renderer its own material instance, so other users of the
        // shared material keep their texture.
        if (renderer != null && renderer.material != null)
        {
            renderer.material.mainTexture = texture;
        }
    }

    // 地面上 pos 左右 range 之内的随机位置
    static public Vector3 RandInCircularGround(Vector3 pos, float range)
    {
        // Only x varies, within [-range, range]. y and z are kept.
        return new Vector3(pos.x + UnityEngine.Random.Range(-range, range), pos.y, pos.z);
    }
    #endregion

    #region 资源与数据
    // 可写的游戏目录下的文件
    static public string MakeGamePathFileName(string fileName)
    {
        return Application.persistentDataPath + "/" + fileName;
    }

    static private string ResourceName(string fileName)
    {
        string ext = Path.GetExtension(fileName);
        // Resources.Load takes names without extension: "table/item.bytes" becomes "table/item".
        return string.IsNullOrEmpty(ext) ? fileName : fileName.Substring(0, fileName.Length - ext.Length);
    }

    // BYTES_RES: Resources 中的文件; BYTES_TRY_RES: 先找更新下载的文件, 再找 Resources; ANIS: 数据目录下的文本文件
    static private byte[] LoadBytes(string fileName, LOAD_MODE mode)
    {
        // ANIS reads only from Application.dataPath, with no fallback.
        if (mode == LOAD_MODE.ANIS)
        {
            string path = Application.dataPath + "/" + fileName;
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
        string updateFile = MakeGamePathFileName(fileName);
        // A downloaded copy overrides the built-in one only in BYTES_TRY_RES mode. Other modes go
        // straight to Resources.
        if (mode == LOAD_MODE.BYTES_TRY_RES && File.Exists(updateFile))
        {
            return File.ReadAllBytes(updateFile);
        }
        TextAsset asset = Resources.Load<TextAsset>(ResourceName(fileName));
        return asset == null ? null : asset.bytes;
    }

    static public DataBuffer LoadData(string fileName, LOAD_MODE mode)
    {
        byte[] bytes = LoadBytes(fileName, mode);
        if (bytes == null)
        {
            LOG.logWarn("No exist data file >" + fileName);
            return null;
        }
        return ToDataBuffer(bytes);
    }

    static private DataBuffer ToDataBuffer(byte[] bytes)
    {
        // Sized to the bytes, written, then rewound to 0 so readers start at the beginning.
        DataBuffer data = new DataBuffer(bytes.Length);
        data.write(bytes, bytes.Length);
        data.seek(0);
        return data;
    }

    // .csv 与 ANIS 是文本表格, 其它是表格的二进制数据
    static public NiceTable LoadTable(string fileName, LOAD_MODE mode)
    {
        byte[] bytes = LoadBytes(fileName, mode);
        if (bytes == null)
        {
            LOG.logWarn("No exist table file >" + fileName);
            return null;
        }
        NiceTable table = new NiceTable();
        bool bLoad;
        // Text parsing is chosen for ANIS or for any name ending in .csv, in any case. Other files
        // are restored from binary.
        if (mode == LOAD_MODE.ANIS || fileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
        {
            bLoad = table.LoadTableFromText(new UTF8Encoding(false).GetString(bytes));
        }
        else
        {
            DataBuffer data = ToDataBuffer(bytes);
            bLoad = table.restore(ref data);
        }
        if (!bLoad)
        {
            LOG.logError("Load table fail >" + fileName);
            return null;
        }
        return table;
    }

    static public Texture LoadTexture(string texturePath, LOAD_MODE mode = LOAD_MODE.RESOURCE)
    {
        Texture texture = Resources.Load<Texture>(texturePath);
        if (texture == null)
        {
            LOG.logWarn("No exist texture >" + texturePath);
        }
        return texture;
    }

    static public UIAtlas LoadUIAtlas(string atlasName)
    {
        GameObject obj = Resources.Load<GameObject>(CommonParam.strUIAtlasPath + atlasName);
        return obj == null ? null : obj.GetComponent<UIAtlas>();
    }

    static public string MakeMD5(string text)
    {
        // Gives 32 lowercase hex characters of the MD5 of text's UTF-8 bytes.
        using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder str = new StringBuilder();
            foreach (byte b in hash)
            {
                str.Append(b.ToString("x2"));
            }
            return str.ToString();
        }
    }

    static public float StringToFloat(string text)
    {
        float value = 0f;
        // Invariant culture makes "1.5" parse the same on every locale. Unparsable or null text
        // gives 0.
        float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
        return value;
    }

    static public int SplitToInt(string text, char split, out int[] values)
    {
        string[] strs;
        int count = SplitToString(text, split, out strs);
        values = new int[count];
        for (int i = 0; i < count; ++i)
        {
            // Unparsable pieces become 0 rather than being dropped: "3 x 5" gives [3, 0, 5].
            int.TryParse(strs[i], out values[i]);
        }
        return count;
    }

    static public int SplitToString(string text, char split, out string[] values)
    {
        // Empty pieces are dropped, so "1  2 " gives two values. Null or empty text gives an empty
        // array.
        values = string.IsNullOrEmpty(text) ? new string[0] : text.Split(new char[] { split }, StringSplitOptions.RemoveEmptyEntries);
        return values.Length;
    }

    // 今天第 buyCount 次购买体力: 买到的体力, 花费的钻石 (超过表中次数的按最后一档)
    static private DataRecord GetPhyPowerBuyRecord(int buyCount)
    {
        DataRecord found = null;
        int foundCount = 0;
        // Keeps the row with the highest COUNT not above buyCount: with counts 1, 5 and 10,
        // buyCount 7 picks 5. A buyCount below every COUNT leaves null.
        foreach (DataRecord record in DataCenter.mPhyPowerBuy.GetAllRecord().Values)
        {
            int count = (int)record["COUNT"];
            if (count <= buyCount && count >= foundCount)
            {
                found = record;
                foundCount = count;
            }
        }
        return found;
    }

    static public int GetPhyPowerBuyInBuyCount(int buyCount)
    {
        DataRecord record = GetPhyPowerBuyRecord(buyCount);
        // 0 when no row applies.
        return record == null ? 0 : (int)record["POWER"];
    }

    static public int GetPhyPowerBuyCostInBuyCount(int buyCount)
    {
        DataRecord record = GetPhyPowerBuyRecord(buyCount);
        return record == null ? 0 : (int)record["COST"];
    }
    #endregion

    #region 时间
    /// <summary>
    /// Unix epoch in UTC. Every second count in this region counts from it.
    /// </summary>
    static private DateTime msStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    static public DateTime TotalSeconds2DateTime(long totalSeconds)
    {
        return msStartTime.AddSeconds(totalSeconds);
    }

    static public long DateTime2TotalSeconds(DateTime time)
    {
        // Local times are converted to UTC first, and fractions of a second are dropped.
        return (long)(time.ToUniversalTime() - msStartTime).TotalSeconds;
    }

    static public DateTime NowServerDateTime()
    {
        return TotalSeconds2DateTime(CommonParam.NowServerTime());
    }

    static public DateTime ServerUTCTimeToLocalTime(DateTime serverTime)
    {
        // ToLocalTime shifts a UTC value to the device's time zone.
        return serverTime.ToLocalTime();
    }

    // 秒数显示为 时:分:秒 或 分:秒
    static public string FormatTime(double seconds, bool bShowHour)
    {
        // Negatives clamp to 0 and fractions are dropped. 3725 gives 01:02:05 with hours and 62:05
        // without.
        long total = Math.Max(0, (long)seconds);
        if (bShowHour)
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", total / 3600, total % 3600 / 60, total % 60);
        }
        return string.Format("{0:D2}:{1:D2}", total / 60, total % 60);
    }
    #endregion
}
