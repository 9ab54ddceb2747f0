/*
 * Static and extension-method entry points to AudioManager.Instance. The extension methods on
 * IEasyAudio types ignore their receiver and forward to FEasyAudio, which forwards each call to
 * the manager. The 3D overloads first create a new GameObject named after the clip and pass it to
 * the manager as the sound's anchor. The anchor is either placed at a world position or parented
 * to a transform.
 */
using UnityEngine;

namespace Easy.Framework
{
    public static class EasyAudioEx
    {
        public static AudioSourceEx PlayAudioEx<T>(this T t, string audioName, bool isLoop = false) where T : IEasyAudio
        {
            return FEasyAudio.PlayAudio(audioName, isLoop);
        }

        /// <summary>
        /// Defaults isLoop to false, unlike FEasyAudio.PlayMusic whose default is true, so omitting
        /// it here plays the music once.
        /// </summary>
        public static AudioSourceEx PlayMusicEx<T>(this T t, string audioName, bool isLoop = false) where T : IEasyAudio
        {
            return FEasyAudio.PlayMusic(audioName, isLoop);
        }

        public static void StopAllAudio<T>(this T t) where T : IEasyAudio
        {
            FEasyAudio.StopAllAudio();
        }
    }

    public static class FEasyAudio
    {
        public static AudioSourceEx PlayAudio(string audioName, bool isLoop = false)
        {
            return AudioManager.Instance.PlayAudio(audioName, isLoop);
        }

        public static AudioSourceEx PlayAudio3D(string audioName, Vector3 position, float minDistance, float maxDistance, bool isLoop = false)
        {
            // A fresh anchor object is created on every call and handed to the manager.
            Transform temp = new GameObject(audioName).transform;
            temp.position = position;
            return AudioManager.Instance.PlayAudio3D(audioName, temp, minDistance, maxDistance, isLoop);
        }

        public static AudioSourceEx PlayAudio3D(string audioName, Transform parent, float minDistance, float maxDistance, bool isLoop = false)
        {
            Transform temp = new GameObject(audioName).transform;
            // Parented so the anchor, and the sound placed on it, moves with the given transform.
            temp.SetParent(parent);
            temp.ResetTransformForLocalEx();
            return AudioManager.Instance.PlayAudio3D(audioName, temp, minDistance, maxDistance, isLoop);
        }

        public static AudioSourceEx PlayMusic(string audioName, bool isLoop = true)
        {
            return AudioManager.Instance.PlayMusic(audioName, isLoop);
        }

        public static void SetAudioState(bool value)
        {
            AudioManager.Instance.AudioState = value;
        }

        public static void SetMusicState(bool value)
        {
            AudioManager.Instance.MusicState = value;
        }

        public static void SetAudioVolume(float value)
        {
            AudioManager.Instance.AudioVolume = value;
        }

        public static void SetMusicVolume(float value)
        {
            AudioManager.Instance.MusicVolume = value;
        }

        public static void StopAllAudio()
        {
            AudioManager.Instance.StopAllAudio();
        }

        public static void UpdatePosition(Vector3 position)
        {
            // Moves the manager's own GameObject to the given world position.
            AudioManager.Instance.transform.position = position;
        }
    }

}
