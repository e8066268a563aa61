/*
 * Holds game settings in two places: an in-memory typed dictionary read through GetData and
 * SetData, and PlayerPrefs accessors that prefix every key. The static constructor copies the
 * saved shake and sound switches from PlayerPrefs into memory, defaulting both to on, so code
 * reading them through GetData sees the stored choice. SetData writes memory only; persisting a
 * change needs the matching PlayerPrefs setter as well.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HitBall{
	public class GameData {
		/// <summary>
		/// 声音控制 ON/OFF
		/// </summary>
		public const string OPT_SOUND = "opt_sound";
		/// <summary>
		/// 震动控制 ON/OFF
		/// </summary>
		public const string OPT_SHAKE = "opt_shake";
		/// <summary>
		/// 语言设置 “cn”/“en”
		/// </summary>
		public const string OPT_LANGUAGE = "opt_language";

		#region static datas
		/// <summary>
		/// In-memory values only; nothing here is written to PlayerPrefs.
		/// </summary>
		static Dictionary<string, object> datas = new Dictionary<string, object>();
        /// <summary>
        /// Every PlayerPrefs key gets this prefix, for example "opt_sound" is stored as
        /// "HIT_BALL_opt_sound".
        /// </summary>
        const string DATA_NAME_PREF = "HIT_BALL_";
		#endregion

		/// <summary>
		/// 定义静态构造函数
		/// </summary>
		static GameData()
		{
			// Runs once, before the first use of GameData, so the two switches are present in
			// memory from the start.
			SetData<bool>(OPT_SHAKE, GetBool(OPT_SHAKE, true));
			SetData<bool>(OPT_SOUND, GetBool(OPT_SOUND, true));
		}

		public static T GetData<T>(string name)
		{
			object value = null;
			datas.TryGetValue(name, out value);
			// A missing name gives default(T), for example false for bool; a stored value of
			// another type throws on the cast.
			return value == null ? default(T) : (T)value;
		}

		public static void SetData<T>(string name, T value)
		{
			// Null values and empty names are ignored, so a name cannot be cleared through this
			// method.
			if (string.IsNullOrEmpty(name) || value == null)
			{
				return;
			}
			datas[name] = value;
		}

		public static int GetInt(string name, int defaultValue = 0)
		{
			return PlayerPrefs.GetInt(DATA_NAME_PREF + name, defaultValue);
		}

		public static void SetInt(string name, int value)
		{
			PlayerPrefs.SetInt(DATA_NAME_PREF + name, value);
		}

		public static bool GetBool(string name, bool defaultValue = false)
		{
			// Bools are stored as ints: only 1 reads as true, any other stored value reads as
			// false.
			return PlayerPrefs.GetInt(DATA_NAME_PREF + name, defaultValue ? 1 : 0) == 1;
		}

		public static void SetBool(string name, bool value)
		{
            PlayerPrefs.SetInt(DATA_NAME_PREF + name, value ? 1 : 0);
		}

		public static float GetFloat(string name, float defaultValue = 0f)
		{
			return PlayerPrefs.GetFloat(DATA_NAME_PREF + name, defaultValue);
		}

		public static void SetFloat(string name, float value)
		{
            PlayerPrefs.SetFloat(DATA_NAME_PREF + name, value);
		}

		public static string GetString(string name, string defaultValue = "")
		{
			return PlayerPrefs.GetString(DATA_NAME_PREF + name, defaultValue);
		}

		public static void SetString(string name, string value)
		{
            PlayerPrefs.SetString(DATA_NAME_PREF + name, value);
		}
	}
}
