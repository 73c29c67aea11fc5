/*
 * Plays sounds looked up by index in the sound table. Interface sounds and background music play
 * on child objects of the main camera, and model sounds play on the AudioSource of an object's
 * main model. Camera sounds are kept as one AudioSource per name in a static dictionary, and
 * background music uses one static source, so the volume setters and stop calls reach all of them.
 * SoundManager supplies both the clips and the volume rates.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 播放声音: 声音表 SoundConfig 的 RES_NAME(资源) RES_BUNDLE(资源包)
/// 界面音效和背景音乐放在主相机下, 模型音效放在模型上
/// </summary>
public class Sound
{
    const string BG_MUSIC_NAME = "_BgMusic";

    static AudioSource msBgMusic = null;

    // 主相机下正在用的音效
    static Dictionary<string, AudioSource> msCameraSounds = new Dictionary<string, AudioSource>();

    static public AudioClip GetClip(int soundIndex)
    {
        // An index of 0 or below means no sound and returns null without a warning; an index with
        // no record logs a warning.
        if (soundIndex <= 0)
            return null;

        DataTable.DataRecord record = DataCenter.mSoundConfig.GetRecord(soundIndex);
        if (record == null)
        {
            LOG.logWarn("SoundConfig DataRecord is null >>> " + soundIndex);
            return null;
        }
        return SoundManager.GetClip((string)record["RES_NAME"], (string)record["RES_BUNDLE"]);
    }

    /// <summary>
    /// 在主相机上播放音效 同名的音效只留一个
    /// bManagerVolume 为真时使用设置里的音效音量, 否则用 volume
    /// </summary>
    static public AudioSource PlayAudioInMainCamera(int soundIndex, string name, float volume = 0.0f, bool bManagerVolume = true)
    {
        return PlayAudioInMainCamera(GetClip(soundIndex), name, volume, bManagerVolume);
    }

    static public AudioSource PlayAudioInMainCamera(AudioClip clip, string name, float volume, bool bManagerVolume)
    {
        if (clip == null || Camera.main == null)
            return null;

        AudioSource source;
        // A source that Unity has destroyed compares equal to null, so it is replaced by one found
        // or created under the current main camera.
        if (!msCameraSounds.TryGetValue(name, out source) || source == null)
        {
            source = GetSource(Camera.main.gameObject, name);
            msCameraSounds[name] = source;
        }
        source.clip = clip;
        source.loop = false;
        // When bManagerVolume is true, the saved event rate is used and the volume argument is
        // ignored.
        source.volume = bManagerVolume ? SoundManager.GetVolume(eVolumeType.eEventMusic) : volume;
        source.Play();
        return source;
    }

    /// <summary>
    /// 在对象的模型上播放音效 volume 不大于0时使用设置里的音效音量
    /// </summary>
    static public AudioSource PlayAudioOnModel(BaseObject obj, int soundIndex, float volume = 0.0f)
    {
        return PlayOnModel(obj, GetClip(soundIndex), volume);
    }

    static public AudioSource PlayModelSound(BaseObject obj, AudioClip clip)
    {
        return PlayOnModel(obj, clip, 0.0f);
    }

    static AudioSource PlayOnModel(BaseObject obj, AudioClip clip, float volume)
    {
        if (obj == null || obj.mMainObject == null || clip == null)
            return null;

        // The model has a single AudioSource, so a new model sound cuts off the one already
        // playing on it.
        AudioSource source = obj.mMainObject.GetComponent<AudioSource>();
        if (source == null)
            source = obj.mMainObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = false;
        // A volume of 0 or less, which PlayModelSound always passes, falls back to the event rate;
        // for example, 0.5 plays at 0.5 whatever the setting.
        source.volume = volume > 0.0f ? volume : SoundManager.GetVolume(eVolumeType.eEventMusic);
        source.Play();
        return source;
    }

    /// <summary>
    /// 播放背景音乐 替换正在播放的
    /// </summary>
    static public AudioSource PlayBackGroundMusic(int soundIndex, bool bLoop = true)
    {
        AudioClip clip = GetClip(soundIndex);
        if (clip == null || Camera.main == null)
            return null;

        // The music source is created once and then reused, so a new track replaces the one
        // playing.
        if (msBgMusic == null)
            msBgMusic = GetSource(Camera.main.gameObject, BG_MUSIC_NAME);
        msBgMusic.clip = clip;
        msBgMusic.loop = bLoop;
        msBgMusic.volume = SoundManager.GetBgMusicVolume();
        msBgMusic.Play();
        return msBgMusic;
    }

    static public void StopBgSound()
    {
        if (msBgMusic != null)
            msBgMusic.Stop();
    }

    /// <summary>
    /// 停止主相机上的音效 (背景音乐除外)
    /// </summary>
    static public void StopAllCameraSound()
    {
        foreach (AudioSource source in msCameraSounds.Values)
        {
            if (source != null)
                source.Stop();
        }
    }

    /// <summary>
    /// Only the named camera sounds are set here; the music source is not in the dictionary and
    /// goes through SetBgMusicVolume.
    /// </summary>
    static public void SetCameraSoundVolume(float volume)
    {
        foreach (AudioSource source in msCameraSounds.Values)
        {
            if (source != null)
                source.volume = volume;
        }
    }

    static public void SetBgMusicVolume(float volume)
    {
        if (msBgMusic != null)
            msBgMusic.volume = volume;
    }

    /// <summary>
    /// Reuses a child that already has this name, so the same name maps to the same object and
    /// AudioSource on every call.
    /// </summary>
    static AudioSource GetSource(GameObject parent, string name)
    {
        Transform child = parent.transform.Find(name);
        GameObject obj = child != null ? child.gameObject : new GameObject(name);
        obj.transform.parent = parent.transform;
        AudioSource source = obj.GetComponent<AudioSource>();
        return source != null ? source : obj.AddComponent<AudioSource>();
    }
}
