/*
 * Plays one-shot sound effects and a looping background track through two AudioSource objects,
 * each created on first use as a child of this manager. PlayAudio is the name-based entry point.
 * It checks the matching on/off switch, takes the clip from a name-keyed cache or loads it from
 * the "Audio/" resource folder, then passes it to PlaySound or PlayBGM. The last requested
 * background name is kept even while music is off, so turning EnableBGM back on lets ResumeBGM
 * load and start it later.
 */
using System.Collections.Generic;
using RaldaDor;
using UnityEngine;


public class AudioManager : SingletonMono<AudioManager>
{
    public enum SoundType
    {
        Normal = 0,
        BGM
    }

    private bool mEnableBGM = true;
    private bool mEnableSound = true;

    /// <summary>
    /// Set before the enable check in PlayAudio, so it holds the requested track even while music
    /// is off; ResumeBGM replays from this name when the BGM source has no clip.
    /// </summary>
    private string mBGMName;

    private UnityEngine.AudioSource mAudioSourceBGM;
    private UnityEngine.AudioSource mAudioSourceSound;

    /// <summary>
    /// Clip cache keyed by the name given to PlayAudio; entries are only added or replaced, and a
    /// null entry counts as a miss and is reloaded.
    /// </summary>
    private Dictionary<string, AudioClip> mAudioClipMap = new Dictionary<string, AudioClip>();


    public bool EnableWork
    {
        set
        {
            // Turning this on resumes or starts music; turning it off pauses music and stops the
            // current sound.
            EnableBGM = value;
            EnableSound = value;
        }
    }

    /// <summary>
    /// 是否开启背景音乐
    /// </summary>
    public bool EnableBGM
    {
        get { return mEnableBGM; }
        set
        {
            // The field is stored before ResumeBGM runs, because ResumeBGM may call PlayAudio,
            // which returns early unless EnableBGM already reads true.
            mEnableBGM = value;
            if (mEnableBGM)
                ResumeBGM();
            else
                PauseBGM();
        }
    }

    /// <summary>
    /// 是否开启环境音
    /// </summary>
    public bool EnableSound
    {
        get { return mEnableSound; }
        set
        {
            mEnableSound = value;
            // Disabling only stops what is playing; enabling does not replay anything.
            if (!mEnableSound)
                StopSound();
        }
    }

    public AudioSource AudioSourceBGM
    {
        get
        {
            // Unity's overloaded null check also catches a destroyed child, so a fresh #BGM object
            // is built then; any read, even from PauseBGM, creates the object on first use.
            if (mAudioSourceBGM == null)
            {
                GameObject go = new GameObject("#BGM");
                go.transform.SetParent(transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                mAudioSourceBGM = go.AddComponent<AudioSource>();
            }
            return mAudioSourceBGM;
        }
    }

    public AudioSource AudioSourceSound
    {
        get
        {
            if (mAudioSourceSound == null)
            {
                GameObject go = new GameObject("#Sound");
                go.transform.SetParent(transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                mAudioSourceSound = go.AddComponent<AudioSource>();
            }
            return mAudioSourceSound;
        }
    }

    public void PlayAudio(string name, SoundType st = SoundType.Normal)
    {
        switch (st)
        {
            case SoundType.Normal:
                if (!EnableSound) return;
                break;

            case SoundType.BGM:
                mBGMName = name;
                if (!EnableBGM) return;    //背景音乐开关关闭
                break;
        }

        AudioClip ac = null;
        if (mAudioClipMap.ContainsKey(name)
            && null != mAudioClipMap[name])
        {
            ac = mAudioClipMap[name];
        }

        if (null == ac)
        {
            // Example: the name "btnclick" loads "Audio/btnclick"; a failed load returns without
            // caching, so the next call tries again.
            string path = "Audio/" + name;
            ac = Singleton<ResourceManager>.Instance.LoadAsset<AudioClip>(path);
            if (null == ac) return;

            if (mAudioClipMap.ContainsKey(name))
                mAudioClipMap[name] = ac;
            else
                mAudioClipMap.Add(name, ac);
        }


        switch (st)
        {
            case SoundType.Normal:
                PlaySound(ac);
                break;

            case SoundType.BGM:
                mBGMName = name;
                PlayBGM(ac);
                break;
        }
    }

    public void PlayBGM(AudioClip ac, float volume = 1f, float pitch = 1f)
    {
        if (!EnableBGM) return;

        if (null != ac) AudioSourceBGM.clip = ac;

        if (AudioSourceBGM.clip != null)
        {
            AudioSourceBGM.volume = volume;
            AudioSourceBGM.pitch = pitch;
            AudioSourceBGM.loop = true;
            AudioSourceBGM.Play();
        }
    }

    public void PauseBGM()
    {
        if (AudioSourceBGM.clip != null)
        {
            AudioSourceBGM.Pause();
        }
    }

    public void ResumeBGM()
    {
        if (AudioSourceBGM.clip != null)
        {
            AudioSourceBGM.Play();
        }
        else
        {
            if(!string.IsNullOrEmpty(mBGMName))
                 PlayAudio(mBGMName, SoundType.BGM);
        }
    }

    public void PlaySound(AudioClip ac, float volume = 1f, float pitch = 1f)
    {
        if (!EnableSound) return;

        // One source serves all effects, so a new sound cuts off any that is still playing.
        AudioSourceSound.clip = ac;
        AudioSourceSound.volume = volume;
        AudioSourceSound.pitch = pitch;
        AudioSourceSound.loop = false;
        AudioSourceSound.Play();
    }

    public void StopSound()
    {
        if (AudioSourceSound.clip != null && AudioSourceSound.isPlaying)
        {
            AudioSourceSound.Stop();
        }
    }
}
