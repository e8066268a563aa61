/*
 * Scene bootstrap and UI helpers. On Start it builds the UI that fits the active scene and
 * restarts the background music. Static helpers resolve FairyGUI package item URLs and audio
 * clips, and reload the translated UI strings for the current language.
 */
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using FairyGUI.Utils;

namespace HitBall
{
    public class HitBallUI : MonoBehaviour
    {        
        /// <summary>
        /// Set in Awake to the most recent instance.
        /// </summary>
        public static HitBallUI inst;
        private void Awake()
        {
            Debug.Log("@@@@@@@@@@@@@@@@@ HitBallUI Awake");
            inst = this;
        }
        
        private void Start()
        {
            Debug.Log("@@@@@@@@@@@@@@@@@ HitBallUI Start");
            ShowUI();
        }

        public static void ShowUI()
        {
            // The main scene resets gravity, builds MainUI and plays 'bgm'. A scene whose name
            // starts with 'Hitball_Battle' builds BattleUI and takes its music from the last
            // character, so 'Hitball_Battle2' plays 'Sound_environment_02'. Any other scene gets
            // no UI and an empty music name.
            string scene = SceneManager.GetActiveScene().name;
            string music = "";
            if (scene == "Hitball_Main")
            {
                Physics.gravity = new Vector3(0, -9.8f, 0);
                new MainUI();
                music = "bgm";
            }
            else if (scene.StartsWith("Hitball_Battle"))
            {
                new BattleUI();
                music = "Sound_environment_0" + scene.Substring(scene.Length - 1);
            }

            GameCtrl.StopAllMusic();
            GameCtrl.PlayMusic(music);
        }
        

        public static string UI_ItemUrl(string uiName)
        {
            return UI_ItemUrl("HitBall", uiName);
        }

        public static string UI_ItemUrl(string pkgName,string uiName)
        {
            return UIPackage.GetItemURL(pkgName, uiName);
        }

        public static AudioClip UI_AudioUrl(string uiName)
        {
            return UI_AudioUrl("HitBall", uiName);
        }

        public static AudioClip UI_AudioUrl(string pkgName, string uiName)
        {
            var o = UIPackage.GetItemAsset(pkgName, uiName);
            NAudioClip a = o as NAudioClip;
            // Null when the item is missing or is not an NAudioClip.
            return a != null ? a.nativeClip : null;
        }

        public static void SetCurrentLanguage()
        {
            // Returns without any change when no strings file exists for the current language.
            TextAsset txt = Resources.Load<TextAsset>("UIStrings_" + Languages.currLang);
            if (txt == null)
            {
                return;
            }

            UIPackage.SetStringsSource(new XML(txt.text));

            // Every package item is marked untranslated, so the new strings are applied again when
            // items are next built.
            foreach (var pkg in UIPackage.GetPackages())
            {
                foreach (var item in pkg.GetItems())
                {
                    item.translated = false;
                }
            }
        }
    }
}
