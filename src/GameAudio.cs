/*
 * Singleton audio player built on Unity AudioSources: one shared source plays fire-and-forget
 * clips, while named music and sound clips each get their own AudioSource on the attach object,
 * tracked in audioList by name. Music and sound have separate on/off switches and volume scales,
 * and a mute flag overrides both by forcing volumes to zero until it is cleared. Static helpers
 * load clips from Resources under resourcePath and forward to the instance. The instance is
 * created lazily, so FairyGUI's Stage must exist before first use.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HitBall
{
	public class GameAudio
	{
		private static GameAudio _inst = null;
		private static string _resourcePath = "";
		/// <summary>
		/// Never read in this class.
		/// </summary>
		private string _defaultButtonSound = "";
		private float _volumeScale = 1f;
		private float _volumeSoundScale = 1f;
		private bool _isPlaySound = true;
		private bool _isPlayMusic = true;
		private AudioClip _defaultButtonSoundAudio;
		private bool _isMute;
		private GameObject attachTo;
		private AudioSource audio;
		/// <summary>
		/// One entry per distinct audio name; Play reuses an existing entry instead of adding a
		/// second source for the same name.
		/// </summary>
		private List<AudioInfo> audioList = new List<AudioInfo>();

		private GameAudio()
		{
            attachTo = FairyGUI.Stage.inst.gameObject;
			// Uses whatever AudioSource already sits on the stage object; unlike SetAttachTo, none
			// is added here if missing.
			audio = FairyGUI.Stage.inst.gameObject.GetComponent<AudioSource>();
		}

		public static GameAudio inst
		{
			get
			{
				if (_inst == null)
				{
					_inst = new GameAudio();
				}
				return _inst;
			}
		}

		/// <summary>
		/// Redirects new per-name sources to obj and makes it the one-shot source, adding an
		/// AudioSource if it has none; a null obj is ignored. Sources already in audioList stay on
		/// the previous object.
		/// </summary>
		public void SetAttachTo(GameObject obj)
		{
			if (obj != null)
			{
				attachTo = obj;
				audio = obj.GetComponent<AudioSource>();
				if (audio == null)
				{
					audio = obj.AddComponent<AudioSource>();
				}
			}
		}

		public float volumeScale
		{
			get
			{
				return _volumeScale;
			}
			set
			{
				_volumeScale = value;
				UpdateSoundVolume();
			}
		}

		public float volumeSoundScale
		{
			get
			{
				return _volumeSoundScale;
			}
			set
			{
				_volumeSoundScale = value;
				UpdateSoundVolume();
			}
		}

		public bool isPlaySound
		{
			get
			{
				return _isPlaySound;
			}
			set
			{
				_isPlaySound = value;
				// Turning sounds back on restarts every tracked sound source with Play, including
				// non-looping ones, not only those that were playing when switched off.
				foreach (AudioInfo info in audioList)
				{
					if (info.type == AudioType.Sound)
					{
						if (_isPlaySound)
						{
							info.audio.Play();
						}
						else
						{
							info.audio.Stop();
						}
					}
				}
			}
		}

		public bool isPlayMusic
		{
			get
			{
				return _isPlayMusic;
			}
			set
			{
				_isPlayMusic = value;
				foreach (AudioInfo info in audioList)
				{
					if (info.type == AudioType.Music)
					{
						if (_isPlayMusic)
						{
							info.audio.Play();
						}
						else
						{
							info.audio.Stop();
						}
					}
				}
			}
		}

		public bool isMute
		{
			get
			{
				return _isMute;
			}
			set
			{
				_isMute = value;
				// Muting zeros the one-shot source and every tracked source directly; unmuting
				// restores the one-shot source to the sound scale and recomputes tracked volumes
				// from their stored per-entry scale.
				if (_isMute)
				{
					audio.volume = 0;
					foreach (AudioInfo info in audioList)
					{
						info.audio.volume = 0;
					}
				}
				else
				{
					audio.volume = volumeSoundScale;
					UpdateSoundVolume();
				}
			}
		}

		public void PlayOneShotSound(AudioClip sound, float volScale = 1f)
		{
			if (isPlaySound && sound != null)
			{
				// Example: volumeSoundScale 0.5 and volScale 0.8 give a one-shot volume of 0.4;
				// when muted it is 0 but the clip is still played.
				float vol = _isMute ? 0 : volumeSoundScale * volScale;
				audio.PlayOneShot(sound, vol);
			}
		}

		public void PlayMusic(string audioName, AudioClip clip, bool isLoop = true, float volScale = 1f)
		{
			Play(AudioType.Music, audioName, clip, isLoop, volScale);
		}

		public void PlaySound(string audioName, AudioClip clip, bool isLoop = false, float volScale = 1f)
		{
			Play(AudioType.Sound, audioName, clip, isLoop, volScale);
		}

		/// <summary>
		/// An empty name or null clip is ignored. A known name reuses its source and keeps its
		/// original clip and stored volume, so a different clip passed later under the same name is
		/// not used.
		/// </summary>
		public void Play(AudioType type, string audioName, AudioClip clip, bool isLoop = false, float volScale = 1f)
		{
			if (string.IsNullOrEmpty(audioName) || clip == null)
			{
				return;
			}
			AudioSource audio = null;
			AudioInfo info = audioList.Find(o =>
			{
				return o.url == audioName;
			});

			if (info != null)
			{
				audio = info.audio;
			}
			else
			{
				// Each new name gets its own AudioSource on attachTo, and the volScale given on
				// first play is stored for UpdateSoundVolume.
				audio = attachTo.AddComponent<AudioSource>();
				audio.playOnAwake = true;
				audio.clip = clip;
				audioList.Add(new AudioInfo(type, audioName, audio, isLoop, volScale));
			}
			audio.loop = isLoop;
			bool isPlay = false;
			switch (type)
			{
				case AudioType.Sound:
					isPlay = isPlaySound;
					// Example: a sound with volScale 0.5 and volumeSoundScale 0.6 plays at 0.3;
					// music uses volumeScale instead.
					audio.volume = volScale * volumeSoundScale;
					break;
				case AudioType.Music:
					isPlay = isPlayMusic;
					audio.volume = volScale * volumeScale;
					break;
			}
			if (_isMute)
			{
				audio.volume = 0;
			}
			// Restarts only if not already playing, so calling Play again for a running loop does
			// not reset it to the start.
			if (isPlay && !audio.isPlaying)
			{
				audio.Play();
			}
		}

		/// <summary>
		/// Removes just the first entry with that name and destroys its AudioSource component, so
		/// the next Play with that name creates a fresh source.
		/// </summary>
		public void Stop(string audioName)
		{
			for (int i = 0; i < audioList.Count; i++)
			{
				AudioInfo info = audioList[i];
				if (info.url == audioName)
				{
					info.audio.Stop();
					UnityEngine.Object.Destroy(info.audio);
					audioList.RemoveAt(i);
					return;
				}
			}
		}

		public void StopAll(AudioType type)
		{
			// Walks backwards because entries are removed during the loop; a forward walk would
			// skip the element that shifts into a removed slot.
			for (int i = audioList.Count - 1; i >= 0; i--)
			{
				AudioInfo info = audioList[i];
				if (info.type == type)
				{
					info.audio.Stop();
					UnityEngine.Object.Destroy(info.audio);
					audioList.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// While muted the tracked sources stay silent; unmuting recomputes them.
		/// </summary>
		private void UpdateSoundVolume()
		{
			if (_isMute)
			{
				return;
			}
			foreach (AudioInfo info in audioList)
			{
				if (info.type == AudioType.Music)
				{
					info.audio.volume = info.volume * volumeScale;
				}
				else if (info.type == AudioType.Sound)
				{
					info.audio.volume = info.volume * volumeSoundScale;
				}
			}
		}

		public static string resourcePath
		{
			get
			{
				return _resourcePath;
			}

			// Normalises to a trailing slash: "audio" becomes "audio/", "audio/" stays, and null
			// or empty becomes "" so names resolve from the Resources root.
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					_resourcePath = "";
					return;
				}
				if (!value.EndsWith("/"))
				{
					_resourcePath = value + "/";
				}
				else
				{
					_resourcePath = value;
				}
			}
		}

		public static void PlayShortSound(AudioClip clip)
		{
			inst.PlayOneShotSound(clip);
		}

		public static void PlayShortSound(string resName)
		{
			PlayShortSound(Resources.Load<AudioClip>(resourcePath + resName));
		}

		public static void PlayMusic(string resName)
		{
			PlayMusic(resName, Resources.Load<AudioClip>(resourcePath + resName));
		}

		public static void PlayMusic(string resName, AudioClip clip)
		{
			inst.PlayMusic(resName, clip);
		}

		public static void StopMusic(string resName)
		{
			inst.Stop(resName);
		}

		public static void StopAllMusic()
		{
			inst.StopAll(AudioType.Music);
		}

		public static void PlaySound(string resName)
		{
			PlaySound(resName, Resources.Load<AudioClip>(resourcePath + resName));
		}

		public static void PlaySound(string resName, AudioClip clip)
		{
			inst.PlaySound(resName, clip);
		}

		public static void StopSound(string resName)
		{
			inst.Stop(resName);
		}

		public static void StopAllSound()
		{
			inst.StopAll(AudioType.Sound);
		}

		public static void StopAll()
		{
			inst.StopAll(AudioType.Music);
			inst.StopAll(AudioType.Sound);
		}
	}
}
