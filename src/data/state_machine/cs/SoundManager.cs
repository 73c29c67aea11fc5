/*
 * Keeps the rates for sound and for background music, reads them from PlayerPrefs, and pushes them
 * into Sound's camera sources and its music source. It also caches loaded clips by resource name.
 * The Init methods derive each rate from its saved open state and the one shared saved rate. The
 * Change methods clamp a new rate to 0..1 and apply it at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 音量设置(本地保存) 和 声音资源的缓存
/// </summary>
public class SoundManager
{
    // 本地保存的设置
    static public string msVolumeRateKey = "VOLUME_RATE";
    static public string msSoundOpenStateKey = "SOUND_OPEN_STATE";
    static public string msBgMusicOpenStateKey = "BG_MUSIC_OPEN_STATE";

    // 音效和背景音乐的音量 关闭时为0
    static float msSoundVolumeRate = 1.0f;
    static float msBgMusicVolumeRate = 1.0f;

    static Dictionary<string, AudioClip> msClipCache = new Dictionary<string, AudioClip>();

    /// <summary>
    /// 按本地保存的设置初始音效音量
    /// </summary>
    static public void InitSoundLocalInfo()
    {
        // When sound is turned off the rate is 0; otherwise it takes the shared saved rate, which
        // is 1 when nothing has been saved.
        msSoundVolumeRate = LocalOpenState(msSoundOpenStateKey) ? LocalVolumeRate() : 0.0f;
        Sound.SetCameraSoundVolume(msSoundVolumeRate);
    }

    /// <summary>
    /// 按本地保存的设置初始背景音乐音量
    /// </summary>
    static public void InitBgMusicLocalInfo()
    {
        msBgMusicVolumeRate = LocalOpenState(msBgMusicOpenStateKey) ? LocalVolumeRate() : 0.0f;
        Sound.SetBgMusicVolume(msBgMusicVolumeRate);
    }

    static bool LocalOpenState(string key)
    {
        // A key that was never saved counts as on; a saved value of 0 or less counts as off.
        return !PlayerPrefs.HasKey(key) || PlayerPrefs.GetInt(key) > 0;
    }

    static float LocalVolumeRate()
    {
        return PlayerPrefs.HasKey(msVolumeRateKey) ? PlayerPrefs.GetFloat(msVolumeRateKey) : 1.0f;
    }

    static public void ChangeVolumeRate(float volumeRate)
    {
        ChangeSoundVolumeRate(volumeRate);
        ChangeBgMusicVolumeRate(volumeRate);
    }

    static public void ChangeSoundVolumeRate(float volumeRate)
    {
        msSoundVolumeRate = Mathf.Clamp01(volumeRate);
        Sound.SetCameraSoundVolume(msSoundVolumeRate);
    }

    static public void ChangeBgMusicVolumeRate(float volumeRate)
    {
        msBgMusicVolumeRate = Mathf.Clamp01(volumeRate);
        Sound.SetBgMusicVolume(msBgMusicVolumeRate);
    }

    static public float GetVolume(eVolumeType type)
    {
        // The type is ignored, so every type gets the sound rate.
        return msSoundVolumeRate;
    }

    static public float GetBgMusicVolume()
    {
        return msBgMusicVolumeRate;
    }

    /// <summary>
    /// 取声音资源 有资源包时从包里取 取过的缓存起来
    /// </summary>
    static public AudioClip GetClip(string resName, string bundleName)
    {
        AudioClip clip;
        // A null stored earlier is also returned, so a missing clip is looked up and warned about
        // only once until ClearCachSound runs.
        if (msClipCache.TryGetValue(resName, out clip))
            return clip;

        if (!string.IsNullOrEmpty(bundleName))
        {
            AssetBundle bundle = Core.ResourceManager.LoadBundle(bundleName, true);
            if (bundle != null)
                clip = bundle.LoadAsset("Assets/Resources/" + resName + ".ogg", typeof(AudioClip)) as AudioClip;
        }
        // Falls back to Resources when there is no bundle name, the bundle fails to load, or the
        // asset is not in it.
        if (clip == null)
            clip = Resources.Load<AudioClip>(resName);

        if (clip == null)
            LOG.logWarn("No exist sound >" + resName);
        msClipCache[resName] = clip;
        return clip;
    }

    /// <summary>
    /// 切换场景时释放缓存的声音
    /// </summary>
    static public void ClearCachSound()
    {
        msClipCache.Clear();
    }
}
