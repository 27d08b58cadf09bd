/*
 * Plays background music and sound effects through two AudioSource components that Init adds,
 * along with the AudioListener, to one GameObject kept across scene loads. Clips are loaded by
 * name from a bundle through ResLoader, and each load callback passes the clip to the overload
 * that takes a clip and does the playback. The loop flag and volumes are stored on the manager and
 * applied when a clip starts. Update must be called every frame to restart looping music that has
 * stopped. Init must run before the calls that use the sources without a null check, and DeInit
 * destroys the object so Init can build it again.
 */
using System;
using Common.Res;
using UnityEngine;
using Common.Log;
using Logger = Common.Log.Logger;

namespace Common.Audio
{
    public class AudioMgr
    {
        private float  _seVolume = 1f;
        private float  _bgmVolume = 1f;

        /// <summary>
        /// Loop choice from the latest PlayBgm-by-name call, read when the clip starts and again by
        /// Update when it restarts playback.
        /// </summary>
        private Boolean _bgmLoop;

        private AudioSource _bgm;
        private AudioSource _se;

        public AudioMgr()
        {

        }

        /// <summary>
        /// The loop flag is stored before the load starts, because OnBgmLoad receives only the
        /// clip.
        /// </summary>
        public void PlayBgm(String audioName, String bundleName, Boolean isLoop)
        {
            if (string.IsNullOrEmpty(audioName)) return;

            _bgmLoop = isLoop;

            ResLoader.LoadRes<AudioClip>(audioName, ResPath.GetResUrl(bundleName), OnBgmLoad, () => Logger.Error("cannot load Audio, name=" + audioName));
        }

        public void PlayBgm(AudioClip clip, float volume)
        {
            if (clip == null) return;

            // Asking for the clip that is already playing does nothing, so repeated calls don't
            // restart the music; a different or stopped clip is started.
            if (_bgm.clip != clip || !_bgm.isPlaying)
            {
                _bgm.clip = clip;
                // While the music is disabled the clip is only stored; DisableBgm(false) starts it
                // later.
                if (_bgm.enabled)
                {
                    _bgm.loop = _bgmLoop;

                    if (_bgmLoop)
                    {
                        _bgm.Play();
                    }
                    else
                    {
                        _bgm.PlayOneShot(clip);
                    }

                    _bgm.volume = volume;
                }
            }
        }

        private void OnBgmLoad(AudioClip sound)
        {
            // _bgm is null here if DeInit ran before the load finished.
            if (!_bgm) return;

            if (sound)
                PlayBgm(sound, _bgmVolume);
        }

        public void StopBgm()
        {
            if (_bgm)
            {
                _bgm.Stop();
                _bgm.clip = null;
            }
        }

        public void PlaySe(String audioName, String bundleName = "audio/normal.bundle")
        {
            if (string.IsNullOrEmpty(audioName)) return;

            PlaySe(audioName, bundleName, _seVolume);
        }

        public void PlaySe(String audioName, String bundleName, float volumeScale)
        {
            if (string.IsNullOrEmpty(audioName)) return;

            ResLoader.LoadRes<AudioClip>(audioName, ResPath.GetResUrl(bundleName), sound => PlaySe(sound, volumeScale), () => Logger.Error("cannot load Audio, name=" + audioName));
        }

        private void PlaySe(AudioClip sound, float volumeScale)
        {
            // These checks run when the clip arrives, so if effects are disabled or the scale is
            // exactly 0 at that moment, the effect is dropped whatever the state was when it was
            // requested.
            if (_se == null) return;
            if (!_se.enabled) return;
            if (volumeScale == 0f) return;

            if (sound)
                _se.PlayOneShot(sound, volumeScale);
        }

        public void SetBgmVolume(float volume)
        {
            _bgmVolume = volume;
            // The new volume is applied at once only while the music is playing; otherwise it
            // takes effect when the music next starts (OnBgmLoad, DisableBgm).
            if (_bgm.isPlaying)
                _bgm.volume = volume;
        }

        public void SetSeVolume(float volume)
        {
            _seVolume = volume;
        }

        public void DisableBgm(Boolean flag)
        {
            // flag true means disable; the method returns when the source is already in that
            // state, e.g. flag true while enabled is already false.
            if (_bgm.enabled == !flag) return;
            if (!flag)
            {
                // Re-enabling replays the stored clip at the stored volume if it isn't playing;
                // PlayBgm returns at once when no clip is stored.
                _bgm.enabled = !flag;
                if (!_bgm.isPlaying)
                    PlayBgm(_bgm.clip, _bgmVolume);
            }
            else
            {
                // The source is paused while still enabled, then disabled, so Update's enabled
                // check keeps it from restarting.
                _bgm.Pause();
                _bgm.enabled = !flag;
            }
        }

        public void DisableSe(Boolean flag)
        {
            if (_se.enabled == !flag) return;

            _se.enabled = !flag;
        }

        public void Init()
        {
            GameObject go = new GameObject("Audio");
            MonoBehaviour.DontDestroyOnLoad(go);
            go.AddComponent<AudioListener>();

            if (_bgm == null)
            {
                _bgm = go.AddComponent<AudioSource>();
                _bgm.loop = true;
                _bgm.clip = null;
                _bgm.playOnAwake = false;
            }

            if (_se == null)
            {
                _se = go.AddComponent<AudioSource>();
                _se.loop = false;
                _se.clip = null;
                _se.playOnAwake = false;
            }
        }

        public void Update()
        {
            if (_bgm)
            {
                if (_bgm.enabled && _bgm.clip)
                {
                    // Restarts looping music that has stopped; a disabled source, a missing clip
                    // (as after StopBgm) or one-time music is left alone.
                    if (!_bgm.isPlaying && _bgmLoop)
                        _bgm.Play();
                }
            }
        }

        public void DeInit()
        {
            // Destroying the object removes both sources and the listener, so both fields are
            // cleared to let Init create new ones.
            if (_bgm != null)
                GameObject.Destroy(_bgm.gameObject);

            _bgm = null;
            _se = null;
        }
    }
}
