/*
 * Plays sounds and background music and keeps them in step with global on/off and volume settings.
 * AudioManager hands out AudioSourceEx wrappers. 2D sounds and music reuse idle AudioSource
 * components pooled on the manager's GameObject, while 3D sounds get a new AudioSource on a target
 * object, and destroying that object disposes the wrapper through AudioHolder. Every play call
 * first prunes wrappers that have stopped playing, then loads the clip by name and starts it with
 * the mute state and volume the current settings give. Changing a state or volume property pushes
 * the new value to the tracked wrappers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Easy.Framework
{
    /// <summary>
    /// Sits next to a 3D AudioSource and runs the stored callback at most once, when its GameObject
    /// is destroyed.
    /// </summary>
    public class AudioHolder : BaseBehaviour
    {
        private Action onDestroy;

        public void Initialize(Action action)
        {
            onDestroy = action;
        }
        private void OnDestroy()
        {
            if (onDestroy != null)
            {
                onDestroy();
                onDestroy = null;
            }
        }
    }
    /// <summary>
    /// Wraps one AudioSource so callers keep a usable handle after the sound ends. Once IsDispose
    /// is set, the reads return fixed defaults (not looping, ready, muted, volume 0, length 0,
    /// pitch 1) and the setters do nothing.
    /// </summary>
    public class AudioSourceEx
    {
        public AudioSource audioSource { get; private set; }
        public AudioHolder audioHolder { get; private set; }

        public bool IsDispose { get; private set; }
        public bool IsLoop { get { return IsDispose || audioSource == null ? false : audioSource.loop; } }
        /// <summary>
        /// True when nothing is playing, including after disposal. AudioManager.ClearAudioSourceEx
        /// uses it to decide which wrappers to drop.
        /// </summary>
        public bool IsReady { get { return IsDispose || audioSource == null ? true : !audioSource.isPlaying; } }
        public bool Mute
        {
            get { return IsDispose || audioSource == null ? true : audioSource.mute; }
            set { if (!IsDispose && audioSource != null) audioSource.mute = value; }
        }

        public float Length { get { return IsDispose || audioSource == null ? 0 : audioSource.clip.length; } }

        public float Volume
        {
            get { return IsDispose ? 0 : audioSource.volume; }
            set { if (!IsDispose && audioSource != null) audioSource.volume = value; }
        }
        public float Pitch
        {
            get { return IsDispose || audioSource == null ? 1 : audioSource.pitch; }
            set { if (!IsDispose && audioSource != null) audioSource.pitch = value; }
        }

        public AudioSourceEx()
        {
            IsDispose = true;
        }
        public AudioSourceEx(AudioSource audioSource, AudioClip clip, float volume, bool isLoop, bool isMute)
        {
            if (audioSource == null)
            {
                IsDispose = true;
                return;
            }
            this.audioSource = audioSource;
            this.audioSource.clip = clip;
            this.audioSource.loop = isLoop;
            // spatialBlend 0 makes the source fully 2D. Pitch is reset because the pooled source
            // may have been changed through an earlier wrapper's Pitch.
            this.audioSource.spatialBlend = 0;
            this.audioSource.pitch = 1;
            this.audioSource.mute = isMute;
            this.audioSource.volume = volume;
            IsDispose = false;
            Play();
        }
        public AudioSourceEx(Transform target,AudioClip clip, float volume, bool isLoop, bool isMute,float minDistance, float maxDistance)
        {
            if (target == null)
            {
                IsDispose = true;
                return;
            }
            audioSource = target.gameObject.AddComponentEx<AudioSource>();
            audioHolder = target.gameObject.AddComponentEx<AudioHolder>();
            // When the target GameObject is destroyed, the holder calls Dispose(false). This marks
            // the wrapper disposed without trying to destroy that object a second time.
            audioHolder.Initialize(() => { Dispose(false); });

            audioSource.clip = clip;
            audioSource.loop = isLoop;
            // spatialBlend 1 makes the sound fully 3D: it plays at full loudness inside
            // minDistance and grows quieter with distance up to maxDistance.
            audioSource.spatialBlend = 1;
            audioSource.minDistance = minDistance;
            audioSource.maxDistance = maxDistance;
            audioSource.pitch = 1;
            audioSource.mute = isMute;
            audioSource.volume = volume;
            IsDispose = false;
            Play();
        }
        private void Play()
        {
            audioSource.Play();
        }

        /// <summary>
        /// Stopping is the same as disposal. The handle cannot be restarted, and for a 3D sound the
        /// target GameObject is destroyed as well.
        /// </summary>
        public void Stop()
        {
            if (IsDispose)
                return;
            Dispose(true);
        }
        /// <summary>
        /// Fades from 0 to the given volume over one second.
        /// </summary>
        public void FadeIn(float volume)
        {
            // Unmutes first so the fade can be heard even if the sound was started muted.
            Mute = false;
            if (audioSource != null)
            {
                Volume = 0;
                audioSource.DOFade(volume, 1);
            }
        }
        /// <summary>
        /// This only tweens the volume to 0 over one second. The source keeps playing, stays
        /// unmuted and is not disposed.
        /// </summary>
        public void FadeOut()
        {
            if (audioSource != null)
            {
                audioSource.DOFade(0, 1);
            }
        }

        /// <summary>
        /// isInitiative true means the caller is ending the sound, so a 3D target GameObject is
        /// destroyed too. AudioHolder passes false because that object is already being destroyed,
        /// so only the reference is dropped.
        /// </summary>
        public void Dispose(bool isInitiative = true)
        {
            if (audioSource != null)
            {
                // Kills running fades without completing them, so a tween cannot keep changing the
                // volume of a source the pool may later give to another sound.
                audioSource.DOKill(false);
                audioSource.Stop();
                // Dropping the reference makes IsReady true, so the wrapper is removed at the next
                // ClearAudioSourceEx.
                audioSource = null;
            }
            if (isInitiative)
            {
                if (audioHolder != null)
                {
                    GameObject.Destroy(audioHolder.gameObject);
                    audioHolder = null;
                }
            }
            else
            {
                audioHolder = null;
            }
            IsDispose = true;
        }
    }
    /// <summary>
    /// Unity adds an AudioListener to this GameObject if it lacks one.
    /// </summary>
    [RequireComponent(typeof(AudioListener))]
    public class AudioManager : MonoSingleton<AudioManager>
    {
        public enum EAudioType
        {
            Sound,
            Music,
        }

        //是否允许播放声音
        private bool _AudioState;
        //是否允许播放音乐
        private bool _MusicState;
        //声音大小
        private float _AudioVolume;
        //音乐大小
        private float _MusicVolume;
        //音频组
        private List<AudioSource> audioSourceList = new List<AudioSource>();
        //音乐组
        private List<AudioSource> musicSourceList = new List<AudioSource>();
        /// <summary>
        /// Wrappers handed out for sounds and for music. Entries are removed only by
        /// ClearAudioSourceEx, so disposed wrappers stay in the lists until the next play call.
        /// </summary>
        private List<AudioSourceEx> audioList = new List<AudioSourceEx>();
        private List<AudioSourceEx> musicList = new List<AudioSourceEx>();

        public bool AudioState
        {
            get { return _AudioState; }
            set { _AudioState = value; RefreshAudioState();}
        }
        public bool MusicState
        {
            get { return _MusicState; }
            set { _MusicState = value; RefreshMusicState(); }
        }

        /// <summary>
        /// Both volumes start at 1 (full), as both states start on.
        /// </summary>
        public float AudioVolume
        {
            get { return _AudioVolume; }
            set { _AudioVolume = value; RefreshAudioVolume(); }
        }
        public float MusicVolume
        {
            get { return _MusicVolume; }
            set { _MusicVolume = value; RefreshMusicVolume(); }
        }

        protected override void Awake()
        {
            base.Awake();
            _AudioState = true;
            _MusicState = true;
            _AudioVolume = 1;
            _MusicVolume = 1;
        }

        protected override void AddListeners()
        {
            base.AddListeners();
        }
        protected override void RemoveListeners()
        {
            base.RemoveListeners();
        }
        //刷新声音开关
        public void RefreshAudioState()
        {
            Log.Print("------------- RefreshAudioState! AudioState: " + AudioState);

            foreach (var item in audioList)
            {
                if (item != null)
                    item.Mute = !AudioState;
            }
        }
        //刷新音乐开关
        public void RefreshMusicState()
        {
            Log.Print("------------- RefreshMusicState! MusicState: " + MusicState);

            // Music is switched with a one-second fade rather than with mute. Turning it off fades
            // to 0; turning it on unmutes and fades from 0 to MusicVolume.
            foreach (var item in musicList)
            {
                if (item != null)
                    if (MusicState)
                        item.FadeIn(MusicVolume);
                    else
                        item.FadeOut();
            }
        }
        //刷新声音大小
        public void RefreshAudioVolume()
        {
            // Unlike music, sound volume is applied even while AudioState is off, because sounds
            // are silenced through Mute rather than through volume.
            foreach (var item in audioList)
            {
                if (item != null)
                    item.Volume = AudioVolume;
            }
        }
        //刷新音乐大小
        public void RefreshMusicVolume()
        {
            // Switched-off music stays at volume 0; turning it back on fades to the new volume.
            if (!MusicState)
                return;
            foreach (var item in musicList)
            {
                if (item != null)
                    item.Volume = MusicVolume;
            }
        }

        #region 播放audio

        public AudioSourceEx PlayAudio(string audioName, bool isLoop = false)
        {
            return PlayAudioEx(audioName, isLoop);
        }
        public AudioSourceEx PlayAudio3D(string audioName,Transform target, float minDistance, float maxDistance, bool isLoop = false)
        {
            return PlayAudio3DEx(audioName, target, minDistance, maxDistance, isLoop);
        }

        public AudioSourceEx PlayMusic(string audioName, bool isLoop = true)
        {
            return PlayMusicEx(audioName, isLoop);
        }

        /// <summary>
        /// Disposes every wrapper but leaves them in the lists. They are pruned on the next play
        /// call because disposed wrappers report IsReady.
        /// </summary>
        public void StopAllAudio()
        {
            foreach (var item in audioList)
            {
                item.Dispose(true);
            }
            foreach (var item in musicList)
            {
                item.Dispose(true);
            }
        }
        private AudioSourceEx PlayAudioEx(string audioName, bool isLoop = false)
        {
            // Pruning before GetAudioSource disposes wrappers whose source has gone idle. The idle
            // source handed out next therefore cannot be stopped later through an old wrapper's
            // Dispose.
            ClearAudioSourceEx(EAudioType.Sound);

            var clip = Res.LoadAudioClip(audioName);
            if (clip != null)
            {
                // Starts muted when sounds are switched off, so the sound plays silently and
                // becomes audible if AudioState is turned on while it runs.
                var audioSourceEx = new AudioSourceEx(GetAudioSource(), clip, AudioVolume, isLoop, !AudioState);
                audioList.Add(audioSourceEx);
                return audioSourceEx;
            }
            return null;
        }

        private AudioSourceEx PlayAudio3DEx(string audioName, Transform target, float minDistance, float maxDistance, bool isLoop = false)
        {
            ClearAudioSourceEx(EAudioType.Sound);

            var clip =Res.LoadAudioClip(audioName);
            if (clip != null)
            {
                var audioSourceEx = new AudioSourceEx(target,clip, AudioVolume, isLoop, !AudioState,minDistance,maxDistance);
                audioList.Add(audioSourceEx);
                return audioSourceEx;
            }
            // The target belongs to this call. If the clip fails to load, its GameObject is
            // destroyed here; on success, Dispose(true) destroys it later.
            Destroy(target.gameObject);
            return null;
        }
        private AudioSourceEx PlayMusicEx(string audioName, bool isLoop = true)
        {
            ClearAudioSourceEx(EAudioType.Music);

            var clip = Res.LoadAudioClip(audioName);
            if (clip != null)
            {
                var audioSourceEx = new AudioSourceEx(GetMusicSource(), clip, MusicVolume, isLoop, !MusicState);
                musicList.Add(audioSourceEx);
                return audioSourceEx;
            }
            return null;
        }

        private void ClearAudioSourceEx(EAudioType type)
        {
            switch (type)
            {
                case EAudioType.Sound:
                    // RemoveAt shifts later items down, so i-- makes the loop check the same index
                    // again. For example, with [A ready, B], A is removed at i=0, i becomes -1 and
                    // then 0, and B is checked next.
                    for (int i = 0; i < audioList.Count; i++)
                    {
                        var item = audioList[i];
                        if (item.IsReady)
                        {
                            item.Dispose(true);
                            audioList.RemoveAt(i);
                            i--;
                        }
                    }
                    break;
                case EAudioType.Music:
                    for (int i = 0; i < musicList.Count; i++)
                    {
                        var item = musicList[i];
                        if (item.IsReady)
                        {
                            item.Dispose(true);
                            musicList.RemoveAt(i);
                            i--;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        //获取Sound the Source
        private AudioSource GetAudioSource()
        {
            // Returns the first pooled source that is not playing, or else adds a new AudioSource
            // to this GameObject. The pool only grows, reaching one source for each sound that was
            // ever playing at the same time.
            foreach (var player in audioSourceList)
            {
                if (!player.isPlaying)
                {
                    return player;
                }
            }
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();
            audioSourceList.Add(audioSource);
            return audioSource;
        }

        //获取Music Source
        private AudioSource GetMusicSource()
        {
            foreach (var player in musicSourceList)
            {
                if (!player.isPlaying)
                {
                    return player;
                }
            }
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();
            musicSourceList.Add(audioSource);
            return audioSource;
        }
        #endregion
    }
}
