/*
 * Persistent game controller MonoBehaviour: the first instance becomes the static singleton, loads
 * strings and language, sets up UI scaling and fonts, and survives scene loads, while any later
 * instance destroys itself. It runs a 100 ms loop that advances player data and saves PlayerPrefs,
 * and it handles focus events and the Escape key. Effects, ammo, tanks, chapters and audio clips
 * are loaded asynchronously from Resources and kept in static caches, with callbacks receiving the
 * result. Its static sound helpers first fetch a clip through these caches and then hand it to
 * GameAudio.
 */
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI.Utils;
using UnityEngine.SceneManagement;

namespace HitBall
{
    public class GameCtrl : MonoBehaviour
	{
		/// <summary>
		/// Global feature switches read elsewhere, for example isChouJiangEnabled hides the replay
		/// button on the defeat window and isOverSeaVersion picks the default language.
		/// </summary>
		static public bool isAdEnabled = true;
		static public bool isOverSeaVersion = false;
		static public bool isFpsToolEnabled = false;
		static public bool isChouJiangEnabled = true;

		/// <summary>
		/// Static caches keyed by name or id; entries are added only after a load completes and are
		/// never removed.
		/// </summary>
		static private Dictionary<string, GameObject> effectPrefabs = new Dictionary<string, GameObject>();
		static private Dictionary<string, GameObject> battleEffectPrefabs = new Dictionary<string, GameObject>();
		static private Dictionary<int, GameObject> ammoPrefabs = new Dictionary<int, GameObject>();
		static private Dictionary<int, GameObject> tankPrefabs = new Dictionary<int, GameObject>();
		static private Dictionary<int, GameObject> chapterPrefabs = new Dictionary<int, GameObject>();

		static private string resSourndPath = "hitball/sounds/";
		static private Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();

		const string resEffectPath = "hitball/effects/";
		const string resBattleEffectPath = "hitball/effects_battle/";
		const string resAmmoPath = "hitball/ammos/";
		const string resTankPath = "hitball/tanks/";
		const string resChapterPath = "hitball/chapters/";

		#region static variables
		static public bool isShowingLayerGuide
		{
			// A layer counts as showing when it holds at least one child; the Escape handler uses
			// the Guide check to avoid opening the exit prompt over a guide.
			get { return LayerManager.getInst().getLayer("Guide").numChildren > 0; }
		}
		static public bool isShowingLayerTop
		{
			get { return LayerManager.getInst().getLayer("Top").numChildren > 0; }
		}
		static public bool isShowingLayerUpperWindow
		{
			get { return isShowingLayerTop || isShowingLayerGuide; }
		}
		#endregion

		#region properties
		static public GameCtrl inst
		{
			get;
			private set;
		}
		#endregion

		LoadingWin loadingWin;

        #region initialization

        void Awake()
		{
			// Keeps a single controller: a duplicate arriving with a later scene destroys its
			// whole GameObject before any setup runs.
			if (inst != null)
			{
				DestroyImmediate(gameObject);
				return;
			}
			inst = this;
			GameStrings.Load();
            // The saved key matches GameData.OPT_LANGUAGE; with none saved, the default is "en"
            // for the overseas build and "cn" otherwise. GameStrings.Load runs first so the
            // strings exist before the UI language is applied.
            InitLanguage(GameData.GetString("opt_language", GameCtrl.isOverSeaVersion ? "en" : "cn"));
			// Windows raise this event name when opened; the result windows listen for it to close
			// their ads.
			BaseWindow.eventNameOnOpen = "WINDOW_OPENED";
			PlayerData.Init();
			init();
		}

        public static void InitLanguage(string lan)
        {
            Languages.SetLanguage(lan);
            HitBallUI.SetCurrentLanguage();
        }

        public static void SetLanguage(string lan)
        {
            InitLanguage(lan);
            // Unlike InitLanguage, this also refreshes the shown UI, so it suits switching
            // language at runtime.
            HitBallUI.ShowUI();
        }

        private void init()
        {
            Input.multiTouchEnabled = false;
            //只竖屏
            GRoot.inst.SetContentScaleFactor(750, 1334, UIContentScaler.ScreenMatchMode.MatchWidthOrHeight);
            //适配pc绘制区域
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // On a Windows player the window is forced to 540x960 so the portrait layout keeps
                // its shape.
                Screen.SetResolution(540, 960, false);
            }
            UIConfig.defaultFont = FontManager.GetFont("DIN-Medium").name;
            DontDestroyOnLoad(gameObject);

            // Starts the player data timer; because the object is DontDestroyOnLoad, the coroutine
            // keeps running across scene changes.
            StartCoroutine(procPlayerDataTimer());
            // Sound is stored as "on", so mute is its inverse; GameData's static constructor
            // defaults it to true, leaving sound unmuted on first run.
            GameAudio.inst.isMute = !GameData.GetData<bool>(GameData.OPT_SOUND);
        }

        #endregion

        #region gameplay methods

        /// <summary>
        /// Broadcasts focus changes as GET_FOCUS or LOSS_FOCUS with no payload.
        /// </summary>
        void OnApplicationFocus(bool isFocus)
		{
			if (isFocus)
			{
				EventManager.GetInstance.DispatchEvent("GET_FOCUS", null);
			}
			else
			{
				EventManager.GetInstance.DispatchEvent("LOSS_FOCUS", null);
			}
		}

		void Update()
		{
			// On Android, Escape (the back key) uses the platform exit dialog when supported;
			// otherwise the in-game exit prompt opens unless a guide layer is showing.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (AndroidManager.IsSupportExit())
				{
					AndroidManager.OpenExitGame();
				}
				else if (!isShowingLayerGuide)
				{
					TipExitGameWin.Show();
				}
			}
		}

		IEnumerator procPlayerDataTimer()
		{
			// Endless loop, roughly every 0.1 s: advances player timers by one tick and writes
			// PlayerPrefs to disk each time.
			while (true)
			{
				PlayerData.me.procTime100ms();
				PlayerPrefs.Save();
				yield return new WaitForSeconds(0.1f);
			}
		}

		#endregion

		#region resource methods

		public void LoadSceneAsync(string sceneName, Callback callback = null)
		{
			StartCoroutine(doLoadSceneAsync(sceneName, callback));
		}

		private IEnumerator doLoadSceneAsync(string sceneName, Callback callback = null)
		{

            // The loading window is created before the load starts and updated each frame with
            // AsyncOperation.progress; it is closed only after isDone, then the optional callback
            // runs.
            loadingWin = new LoadingWin();
			AsyncOperation opr = SceneManager.LoadSceneAsync(sceneName);
			while (!opr.isDone)
			{
				if (loadingWin != null)
				{
					loadingWin.Set(opr.progress);
				}
				yield return new WaitForEndOfFrame();
			}
			loadingWin.Close();
			loadingWin = null;
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Polls the request once per frame and then passes req.asset to the callback.
		/// </summary>
		private IEnumerator loadResource(string path, Callback<UnityEngine.Object> callback)
		{
			ResourceRequest req = Resources.LoadAsync(path);
			while (!req.isDone)
			{
				yield return new WaitForEndOfFrame();
			}
			if (callback != null)
			{
				callback(req.asset);
			}
		}

		/// <summary>
		/// Returns a cached prefab synchronously through the callback, otherwise loads it and
		/// stores it under the given name; two calls for the same name before the first load
		/// finishes both start a load and the later result replaces the cached one.
		/// </summary>
		public void GetEffectPrefab(string name, Callback<GameObject> callback = null)
		{
			GameObject prefab = null;
			if (effectPrefabs.TryGetValue(name, out prefab))
			{
				if (callback != null)
				{
					callback(prefab);
				}
				return;
			}
			StartCoroutine(loadResource(resEffectPath + name, o =>
			{
				prefab = o as GameObject;
				// Renames the loaded asset to the lookup key; the battle effect loader below does
				// not do this.
				prefab.name = name;
				effectPrefabs[name] = prefab;
				if (callback != null)
				{
					callback(prefab);
				}
			}));
		}

		public void GetBattleEffectPrefab(string name, Callback<GameObject> callback = null)
		{
			GameObject prefab = null;
			if (battleEffectPrefabs.TryGetValue(name, out prefab))
			{
				if (callback != null)
				{
					callback(prefab);
				}
				return;
			}
			StartCoroutine(loadResource(resBattleEffectPath + name, o =>
			{
				prefab = o as GameObject;
				battleEffectPrefabs[name] = prefab;
				if (callback != null)
				{
					callback(prefab);
				}
			}));
		}

		public void GetAmmoPrefab(int id, Callback<GameObject> callback = null)
		{
			GameObject prefab = null;
			if (ammoPrefabs.TryGetValue(id, out prefab))
			{
				if (callback != null)
				{
					callback(prefab);
				}
				return;
			}
			string name = id.ToString();
			StartCoroutine(loadResource(resAmmoPath + name, o =>
			{
				prefab = o as GameObject;
				prefab.name = name;
				ammoPrefabs[id] = prefab;
				if (callback != null)
				{
					callback(prefab);
				}
			}));
		}

		public void GetTankPrefab(int id, Callback<GameObject> callback = null)
		{
			GameObject prefab = null;
			if (tankPrefabs.TryGetValue(id, out prefab))
			{
				if (callback != null)
				{
					callback(prefab);
				}
				return;
			}
			// Tank resource names are zero-padded to two digits, for example id 7 loads
			// "hitball/tanks/07" and id 12 loads "hitball/tanks/12"; ammo and chapter ids are not
			// padded.
			string name = string.Format("{0:00}", id);
			StartCoroutine(loadResource(resTankPath + name, o =>
			{
				prefab = o as GameObject;
				prefab.name = name;
				tankPrefabs[id] = prefab;
				if (callback != null)
				{
					callback(prefab);
				}
			}));
		}

		public void GetChapterPrefab(int id, Callback<GameObject> callback = null)
		{
			GameObject prefab = null;
			if (chapterPrefabs.TryGetValue(id, out prefab))
			{
				if (callback != null)
				{
					callback(prefab);
				}
				return;
			}
			string name = id.ToString();
			StartCoroutine(loadResource(resChapterPath + name, o =>
			{
				prefab = o as GameObject;
				prefab.name = name;
				chapterPrefabs[id] = prefab;
				if (callback != null)
				{
					callback(prefab);
				}
			}));
		}
		#endregion

		#region gameplay methods

		/// <summary>
		/// Same cache-then-load pattern as the prefab getters, using the sounds folder and keyed by
		/// clip name.
		/// </summary>
		public void GetAudioClip(string name, Callback<AudioClip> callback = null)
		{
			AudioClip clip;
			if (audioClips.TryGetValue(name, out clip))
			{
				if (callback != null)
				{
					callback(clip);
				}
				return;
			}
			StartCoroutine(loadResource(resSourndPath + name, o =>
			{
				clip = o as AudioClip;
				audioClips[name] = clip;
				if (callback != null)
				{
					callback(clip);
				}
			}));
		}

		/// <summary>
		/// Playback waits for the clip to arrive, so the first play of an uncached sound starts a
		/// frame or more after the call.
		/// </summary>
		public static void PlayShortSound(string soundName)
		{
			inst.GetAudioClip(soundName, clip =>
			{
				GameAudio.PlayShortSound(clip);
			});
		}

		public static void PlayMusic(string soundName)
		{
			inst.GetAudioClip(soundName, clip =>
			{
				// The sound name doubles as the GameAudio track name, so StopMusic with the same
				// name stops it.
				GameAudio.PlayMusic(soundName, clip);
			});
		}

		public static void StopMusic(string soundName)
		{
			GameAudio.StopMusic(soundName);
		}

		public static void StopAllMusic()
		{
			GameAudio.StopAllMusic();
		}

		public static void StopAll()
		{
			GameAudio.StopAll();
		}

		/// <summary>
		/// Tries the Android vibration call first and falls back to Unity's Handheld.Vibrate if it
		/// throws.
		/// </summary>
		public static void Shock()
		{
			try
			{
				AndroidManager.ShockPhone();
			}
			catch(Exception)
			{
				Handheld.Vibrate();
			}
		}

		#endregion
	}
}
