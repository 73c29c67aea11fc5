/*
 * Tracks files downloaded into the game path and lists them in a tab-separated list file. Init
 * must run first: it hashes the whole list text as the resources version, registers each entry
 * whose file exists and loads the .pak entries as packs. SaveUpdateFile writes a file and rewrites
 * the list. The static lookups search the packs in list order or fall back to GameCommon.LoadData,
 * and they open bundles only for listed files.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// 从资源服务器更新下来的资源 (放在 Application.persistentDataPath 下)
    /// 资源清单 resources_list.txt: 每行 文件名 TAB MD5; *.pak 是资源包, *.bundle 是资源包(AssetBundle)
    /// </summary>
    public class ResourceManager
    {
        public const string RESOURCES_LIST_FILE = "resources_list.txt";

        /// <summary>
        /// The shared instance used by all the static methods.
        /// </summary>
        static public ResourceManager Self = new ResourceManager();

        Dictionary<string, string> mUpdateFiles = new Dictionary<string, string>();
        List<ResourcesPack> mPackList = new List<ResourcesPack>();
        Dictionary<string, AssetBundle> mBundleMap = new Dictionary<string, AssetBundle>();
        string mResourcesMD5 = string.Empty;

        /// <summary>
        /// 读取资源清单和资源包
        /// </summary>
        public void Init()
        {
            mUpdateFiles.Clear();
            mPackList.Clear();
            mBundleMap.Clear();

            string listText = string.Empty;
            string listFile = GameCommon.MakeGamePathFileName(RESOURCES_LIST_FILE);
            if (File.Exists(listFile))
            {
                listText = File.ReadAllText(listFile);
            }
            mResourcesMD5 = GameCommon.MakeMD5(listText);

            foreach (string line in listText.Split('\n'))
            {
                // Trim drops a trailing carriage return. Lines with fewer than two tab fields,
                // such as the empty one after a final newline, are skipped.
                string[] words = line.Trim().Split('\t');
                if (words.Length < 2 || !File.Exists(GameCommon.MakeGamePathFileName(words[0])))
                    continue;
                mUpdateFiles[words[0]] = words[1];

                if (words[0].EndsWith(".pak"))
                {
                    ResourcesPack pack = new ResourcesPack();
                    DataBuffer data = new DataBuffer(File.ReadAllBytes(GameCommon.MakeGamePathFileName(words[0])));
                    // A pack that fails to load is logged and skipped, but it stays in
                    // mUpdateFiles.
                    if (pack.load(words[0], data))
                        mPackList.Add(pack);
                    else
                        LOG.logError("Update resources pack load fail >" + words[0]);
                }
            }
        }

        /// <summary>
        /// 记下一个更新下来的文件 写入资源清单
        /// </summary>
        public void SaveUpdateFile(string fileName, byte[] data)
        {
            File.WriteAllBytes(GameCommon.MakeGamePathFileName(fileName), data);
            // The stored hash is of the Base64 text of the bytes. A saved .pak joins the pack
            // list, and the version changes, only on the next Init.
            mUpdateFiles[fileName] = GameCommon.MakeMD5(System.Convert.ToBase64String(data));

            System.Text.StringBuilder list = new System.Text.StringBuilder();
            // The list is rebuilt from mUpdateFiles, so lines whose files were missing at Init are
            // dropped from it.
            foreach (KeyValuePair<string, string> kv in mUpdateFiles)
            {
                list.Append(kv.Key).Append('\t').Append(kv.Value).Append('\n');
            }
            File.WriteAllText(GameCommon.MakeGamePathFileName(RESOURCES_LIST_FILE), list.ToString());
        }

        static public bool HasUpdateResourcesFile(string fileName)
        {
            return Self.mUpdateFiles.ContainsKey(fileName);
        }

        /// <summary>
        /// 当前资源的版本 (资源清单的MD5) 登陆时服务器据此判断是否要更新
        /// </summary>
        static public string GetResourcesMD5()
        {
            return Self.mResourcesMD5;
        }

        /// <summary>
        /// 从更新的资源包里取文件 没有时取 Resources 里的
        /// </summary>
        static public DataBuffer LoadResourceFromPack(string fileName)
        {
            // The first pack that holds the file wins.
            foreach (ResourcesPack pack in Self.mPackList)
            {
                DataBuffer data = pack.loadResource(fileName);
                if (data != null)
                    return data;
            }
            return GameCommon.LoadData(fileName, LOAD_MODE.BYTES_TRY_RES);
        }

        /// <summary>
        /// 读取更新下来的资源包(AssetBundle) 没有更新的包时为null
        /// </summary>
        static public AssetBundle LoadBundle(string bundleName, bool bCache)
        {
            AssetBundle bundle;
            if (Self.mBundleMap.TryGetValue(bundleName, out bundle))
                return bundle;

            if (!HasUpdateResourcesFile(bundleName))
                return null;

            bundle = AssetBundle.LoadFromFile(GameCommon.MakeGamePathFileName(bundleName));
            // Uncached bundles are loaded again on each call.
            if (bCache)
                Self.mBundleMap[bundleName] = bundle;
            return bundle;
        }
    }
}
