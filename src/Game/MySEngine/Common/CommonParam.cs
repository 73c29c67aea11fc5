/*
 * Holds the game's shared client settings as mutable static fields, plus small helpers built on
 * them: a channel code per SDK type, a byte-wise cipher over caller buffers, packing of an object
 * type and level into one config index, and a server clock advanced by local real time.
 * SetServerTime must run before NowServerTime gives a meaningful value, since both use mServerTime
 * and mServerTimeOff. LOG forwards messages to the event center only while LogToFile is set, and
 * EditorLOG discards them. CallBack invokes a named public method by reflection, and GameObjectExt
 * adds activation and coroutine helpers to any GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CommonParam
{
	public static float QUERY_LOOP;
    public static int GUILD_EXPAND_COST = 0;
    public static int GUILD_MAX_MEMBER_COUNT = 0;

    /// <summary>
    /// Maps the configured UseSDKType to a channel number. QUICK asks the QuickSDK singleton at
    /// call time, ALYSDK yields 0, both TW types yield 1, and any other SDK type falls through to
    /// 0.
    /// </summary>
    public static int channelType()
    {
        if (UseSDKType == SDK_TYPE.QUICK)
        {
            return quicksdk.QuickSDK.getInstance().channelType();
        }
        else if (UseSDKType == SDK_TYPE.ALYSDK)
        {
            return 0;
        }
		else if (UseSDKType == SDK_TYPE.TW_ANDROID) 
		{
			return 1;
		}
		else if (UseSDKType == SDK_TYPE.TW_IOS)
		{
			return 1;
		}
        return 0;
    }

    // 加密：先异或秘钥，再查表替换
    public static void encrypt_common(byte[] buffer, int len, int offset, int addr)
    {
        int keyLength = encrypt_xor_key.Length;
        // Works in place on len bytes starting at buffer[addr]. Each byte is XORed with the key
        // byte at (i + offset) modulo the key length, then replaced through encrypt_sbox. The
        // offset lets a stream keep its key position across several calls: with a 16-byte key,
        // offset 20 makes the first byte use key[4].
        for (int i = 0; i < len; i++)
        {
            buffer[i + addr] ^= encrypt_xor_key[(i + offset) % keyLength];
            buffer[i + addr] = encrypt_sbox[buffer[i + addr]];
        }
    }

    // 解密：先查表还原，再异或秘钥
    public static void decrypt_common(byte[] buffer, int len, int offset)
    {
        int keyLength = encrypt_xor_key.Length;
        // Runs the two steps in the opposite order, table lookup through encrypt_invsbox first and
        // XOR second. It always starts at buffer[0], and the key positions only line up when
        // offset matches the one used for encryption.
        for (int i = 0; i < len; i++)
        {
            buffer[i] = encrypt_invsbox[buffer[i]];
            buffer[i] ^= encrypt_xor_key[(i + offset) % keyLength];
        }
    }

    public static int GetObjectType(int configIndex)
    {
        // Integer division drops the level part, so 2002 / 1000 gives type 2.
        return configIndex / 1000;
    }

    public static int GetObjectLevel(int configIndex)
    {
        // The remainder keeps the last three digits, so 2002 gives level 2.
        return configIndex % 1000;
    }

    public static int GetObjectIndex(int typeConfig, int level)
    {
        // Round-trips with the two helpers above only while level stays within 0 to 999.
        // GetObjectIndex(2, 1000) gives 3000, which reads back as type 3, level 0.
        return typeConfig * 1000 + level;
    }

    public static void SetServerTime(ulong serverTime)
    {
        // Stores the server timestamp together with the local real time at which it arrived.
        // NowServerTime uses the two as a pair.
        mServerTime = (long)serverTime;
        mServerTimeOff = Time.realtimeSinceStartup;
    }

    public static long NowServerTime()
    {
        // Adds the whole seconds of local time elapsed since SetServerTime, truncated by the int
        // cast. If 1000 was set at realtime 50.0, a call at 53.7 returns 1003.
        // Time.realtimeSinceStartup ignores pause and time scale, so the clock keeps moving
        // regardless of either.
        return mServerTime + (int)(Time.realtimeSinceStartup - mServerTimeOff);
    }


	// 运行模式
	public static bool RunOnWindow = false;
	//log输出
	public static bool LogToFile = false;
    // 使用渠道SDK
	public static SDK_TYPE UseSDKType = SDK_TYPE.TW_ANDROID;
	// 添加打包字节配置
	public static bool NeedSaveByteConfig = false;
	
	public static bool UseUpdate = true;
	// 使用新的等级公式
	public static bool UseNewEquation = false;
    // 打包时，预加载所有的资源
    public static bool bPreLoadResource = true;
	// 多少秒没有从ns_login获取答复后，会弹出重试选择框
	public static float TryLoginOverTime = 4.0f;
	// 客户端版本
	public static string ClientVer = Application.version;
	// 渠道号
	public static string VesionCode = "-1";
	
	// 玩家阵营（默认阵营）
	public static int SelfCamp = 1000;
	
	// 敌人阵营（默认阵营）
	public static int EnemyCamp = 2000;
	
	public static int PlayerLayer = 9;
	/// <summary>
	/// NameToLayer resolves during static initialisation and returns -1 for a layer name missing
	/// from the project settings. Layers given as plain numbers, such as PlayerLayer, are not
	/// looked up.
	/// </summary>
	public static int MonsterLayer = LayerMask.NameToLayer("Monster");
	public static int MonsterBirth = LayerMask.NameToLayer("MonsterBirth");
	public static int StaticLayer = 10;
	public static int OutlineLayer = 30;
	public static int ObstructLayer = 11;
	public static int GroundLayer = LayerMask.NameToLayer("Ground");
	public static int PathPoint = LayerMask.NameToLayer("PathPoint");
	public static int EffectLayer = LayerMask.NameToLayer("Effect");
	public static int AbsorptionLayer = 14;
	public static int CropsLayer = 15;
	public static int UILayer = LayerMask.NameToLayer("UI");
	public static int BirthEditor = LayerMask.NameToLayer("BirthEditor");
	
	public static int WallLayer = LayerMask.NameToLayer("Wall");
	public static int RoleBirth = LayerMask.NameToLayer("RoleBirth");
	public static int PropBirth = LayerMask.NameToLayer("PropBirth");
	public static int StageProp = LayerMask.NameToLayer("StageProp");
	public static int AreaLayer = LayerMask.NameToLayer("Area");		// 起点或终点区域检查
	public static int BossBirth = LayerMask.NameToLayer("BossBirth");
	public static int PNPCBirth = LayerMask.NameToLayer("PNPCBirth");
	public static int VehicleBirth = LayerMask.NameToLayer("VehicleBirth");
	public static int EliteBirth = LayerMask.NameToLayer("EliteBirth");
	public static int YaBiaoLayer = LayerMask.NameToLayer("YaBiao");
	
	// 产出地的配置ID
	public static int CastleConfig = 2000;
	public static int MineConfig = 2002;
	
	//to the distance
	public static float FollowBound = 3.5f;
	public static float LeaveBound = 12.0f;
	public static float BirthBound = 16.0f;
    public static bool StartBirth = false;
	
	//小地图雷达大小
	public static float MiniMapMaskSize = 128.0f;
	//小地图输出大小
	public static float CreateMiniMapSize = 192f;
	//小地图怪物头像尺寸
	public static float MonsterPointTextureSize = 16.0f;
	
	// 玩家阵营
	public static int PlayerCamp = 1000;
	public static int PVP_PET_START_POS = 16;
	
	
	// 是否是网络游戏
	public static bool bIsNetworkGame = true;
	public static int safeCode = StaticDefine.StringID("HomeGame");
	
	//UI文件夹一级目录的名称
	public static string msUIRootName = "UIRoot";   
	// UI文件路径 ( 为了加速在Android上的载入速度，只能读根目录下的文件 )
	public static string strUIPrefabsPath = "UI/Prefab/";
	public static string strUIAtlasPath = "UI/UIAtlas/";
	
	/// <summary>
	/// Written by SetServerTime and read by NowServerTime. mServerTimeOff holds a
	/// Time.realtimeSinceStartup reading in seconds.
	/// </summary>
	public static long mServerTime = 0;
	public static float mServerTimeOff = 0;

	// 待机动作名
	public static string IdleAnimName = "idle_1";
	// 战斗待机动作名
	public static string BattleIdleAnimName = "battle_idle";
	// 跑动动作名
	public static string RunAnimName = "run";
	// 攻击动作名
	public static string AttackAnimName = "attack_1";
	// 跳跃动作名
	public static string JumpAnim_1 = "jump_1";
	public static string JumpAnim_2 = "jump_2";
	public static string JumpDropAnim = "jump_drop";
	public static string JumpEndAnim = "jump_end";
	// 死亡动作名
	public static string DeadAnim = "dead";
	// 受伤动作名
	public static string HitAnim = "hit";
	public static string HitAnim_2 = "hit_2";
	// 招架
	public static string BlockHit = "block";
	// 胜利动作名
	public static string WinAnimName = "victory";
	// 是否手动在MainScene 启动demo
	public static bool IsLocalPlay = false;
	public static bool IsRunLogin = true;
	
	public static int GroundGirdSize = 50;
	
	// 一个区域最大villager刷新数量
	public static int MAX_ACTIVITY_NPC_COUNT = 10;
	
	//技能进阶二期所需
	public static int SKILL_ADVANCE_STEP = 5;

	//技能受击音效处理
	public static int MAX_SKILL_PART_HIT_AUDIO_COUNT = 2;


	//加密公式盒子
	public static byte[] encrypt_sbox = new byte[]{ 
		226, 1, 188, 182, 247, 147, 208, 92, 166, 234, 29, 181, 19, 108, 98, 111, 171, 64, 85, 141, 174, 210, 219, 176, 212, 51, 160, 233, 205, 150, 209, 140,
		132, 211, 52, 146, 177, 197, 97, 110, 89, 67, 10, 129, 84, 163, 15, 74, 238, 162, 13, 227, 244, 198, 175, 24, 56, 255, 230, 109, 83, 158, 120, 169,
		6, 206, 123, 86, 41, 173, 117, 17, 116, 23, 88, 54, 46, 103, 47, 25, 134, 242, 9, 101, 94, 121, 254, 115, 39, 93, 245, 82, 228, 225, 189, 220,
		124, 144, 42, 194, 222, 91, 207, 61, 57, 250, 21, 164, 12, 137, 68, 53, 193, 159, 18, 241, 128, 119, 77, 90, 43, 145, 100, 192, 203, 4, 217, 204,
		152, 95, 104, 34, 37, 155, 80, 131, 223, 33, 49, 50, 249, 133, 153, 11, 231, 183, 58, 2, 30, 224, 40, 161, 201, 71, 70, 170, 107, 105, 112, 59,
		27, 65, 73, 14, 45, 35, 32, 165, 148, 179, 246, 235, 60, 185, 138, 149, 26, 184, 180, 126, 167, 5, 187, 28, 191, 122, 78, 218, 213, 195, 186, 55,
		248, 114, 196, 172, 252, 31, 143, 151, 221, 22, 135, 66, 136, 199, 229, 232, 3, 76, 102, 87, 106, 216, 20, 154, 38, 63, 36, 44, 156, 81, 16, 168,
		7, 130, 178, 142, 214, 202, 239, 251, 8, 118, 79, 157, 215, 0, 62, 96, 190, 237, 113, 240, 139, 253, 200, 236, 69, 99, 48, 72, 243, 125, 127, 75
	};
	//解密公式盒子
	public static byte[] encrypt_invsbox = new byte[]{
		237, 1, 147, 208, 125, 181, 64, 224, 232, 82, 42, 143, 108, 50, 163, 46, 222, 71, 114, 12, 214, 106, 201, 73, 55, 79, 176, 160, 183, 10, 148, 197,
		166, 137, 131, 165, 218, 132, 216, 88, 150, 68, 98, 120, 219, 164, 76, 78, 250, 138, 139, 25, 34, 111, 75, 191, 56, 104, 146, 159, 172, 103, 238, 217,
		17, 161, 203, 41, 110, 248, 154, 153, 251, 162, 47, 255, 209, 118, 186, 234, 134, 221, 91, 60, 44, 18, 67, 211, 74, 40, 119, 101, 7, 89, 84, 129,
		239, 38, 14, 249, 122, 83, 210, 77, 130, 157, 212, 156, 13, 59, 39, 15, 158, 242, 193, 87, 72, 70, 233, 117, 62, 85, 185, 66, 96, 253, 179, 254,
		116, 43, 225, 135, 32, 141, 80, 202, 204, 109, 174, 244, 31, 19, 227, 198, 97, 121, 35, 5, 168, 175, 29, 199, 128, 142, 215, 133, 220, 235, 61, 113,
		26, 151, 49, 45, 107, 167, 8, 180, 223, 63, 155, 16, 195, 69, 20, 54, 23, 36, 226, 169, 178, 11, 3, 145, 177, 173, 190, 182, 2, 94, 240, 184,
		123, 112, 99, 189, 194, 37, 53, 205, 246, 152, 229, 124, 127, 28, 65, 102, 6, 30, 21, 33, 24, 188, 228, 236, 213, 126, 187, 22, 95, 200, 100, 136,
		149, 93, 0, 51, 92, 206, 58, 144, 207, 27, 9, 171, 247, 241, 48, 230, 243, 115, 81, 252, 52, 90, 170, 4, 192, 140, 105, 231, 196, 245, 86, 57
	};
	//秘钥盒子
	public static byte[] encrypt_xor_key = new byte[]{
		0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00
	};



}

public class LOG
{
    public static void log(string info)
    {
        // Messages are dropped unless CommonParam.LogToFile is set. The same check guards logError
        // and logWarn, which differ only in the LOG_LEVEL passed on.
        if (CommonParam.LogToFile)
        {
            Logic.EventCenter.Log(LOG_LEVEL.GENERAL, info);
        }
    }
    public static void logError(string info)
    {
        if (CommonParam.LogToFile)
        {
            Logic.EventCenter.Log(LOG_LEVEL.ERROR, info);
        }
    }
    public static void logWarn(string info)
    {
        if (CommonParam.LogToFile)
        {
            Logic.EventCenter.Log(LOG_LEVEL.WARN, info);
        }
    }

    public static void LogFormat(string info, params object[] param)
    {
        // string.Format runs before the LogToFile check inside log. Formatting therefore always
        // happens, and a placeholder without a matching argument throws FormatException even when
        // logging is off.
        log(string.Format(info, param));
    }
}

/// <summary>
/// Has the same call shape as LOG, but every method body is empty, so anything passed in is
/// ignored.
/// </summary>
public class EditorLOG
{
    public static void log(string info)
    {
    }
    public static void logError(string info)
    {
    }
    public static void logWarn(string info)
    {
    }
}

// 回调定义
public class CallBack
{
    /// <summary>
    /// The target whose method Run looks up by the name in mFunction. mParam becomes that method's
    /// single argument.
    /// </summary>
    public System.Object mObject;
    public string mFunction;
    public System.Object mParam;

    public CallBack(System.Object obj, string fun, System.Object param)
    {
        mObject = obj;
        mFunction = fun;
        mParam = param;
    }
    public CallBack(System.Object obj, string fun)
        : this(obj, fun, null)
    {
    }
    public System.Object Run()
    {
        if (mObject == null)
        {
            LOG.logError("CallBack object is null");
            return null;
        }
        // GetMethod with a name alone finds only a public method of that name on the runtime type.
        // Run always passes exactly one argument, so the target must take one parameter. A wrong
        // parameter count or type, or an exception thrown inside the target, lands in the catch,
        // is logged as a parameter error and yields null. A void method also returns null from
        // Invoke.
        System.Reflection.MethodInfo tempmi = mObject.GetType().GetMethod(mFunction);
        if (tempmi != null)
        {
            object[] Params = new object[1] { mParam };

            try
            {
                return tempmi.Invoke(mObject, Params);
            }
            catch
            {
                LOG.logError("CallBack object function param is error >" + mFunction);
                return null;
            }
        }
        else
        {
            LOG.logError("CallBack object no exist function >" + mFunction);
            return null;
        }
    }
}

public static class GameObjectExt
{
    public static void SetActiveBetter(this GameObject obj, bool value)
    {
        // Compares only activeSelf, so SetActive is skipped whenever the object's own flag already
        // matches, even if a parent keeps the object inactive in the hierarchy.
        if (obj.activeSelf != value)
            obj.SetActive(value);
    }

    public static Coroutine StartCoroutine( this GameObject obj, IEnumerator routine )
    {
        // Reuses a CoroutineHelper already on the object, or adds one on first use, so repeated
        // calls share one component. The coroutine runs on that component, which ties it to this
        // object rather than to the caller.
        CoroutineHelper ch = obj.GetComponent<CoroutineHelper>();

        if ( ch == null )
        {
            ch = obj.AddComponent<CoroutineHelper>();
        }

        return ch.StartCoroutine( routine );
    }
}
