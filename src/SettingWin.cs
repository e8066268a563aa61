/*
 * Settings window for sound, shake and language. It loads the saved options into the controls and
 * then attaches change handlers. Each change writes the option through both a typed GameData
 * setter and GameData.SetData.
 */
using FairyGUI;

namespace HitBall
{
    public class SettingWin : BaseWindow
    {
        private GButton chkSound;
        private GButton chkShake;
        private GComboBox combo;

        public SettingWin()
        {
            createUI("HitBall", "SettingWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GetChild("win/btnClose").onClick.Set(Close);

            chkSound = GetChild("chkSound").asButton;
            chkShake = GetChild("chkShake").asButton;
            combo = GetChild("lang").asComboBox;

            // Display names and codes pair up by index; combo.value is matched against the codes,
            // so Languages.currLang selects by 'en' or 'cn'.
            combo.items = new string[] { GameStrings.English, GameStrings.Chinese };
            combo.values = new string[] { "en", "cn" };

            chkSound.selected = GameData.GetData<bool>("opt_sound");
            chkShake.selected = GameData.GetData<bool>("opt_shake");
            combo.value = Languages.currLang;

            chkSound.onChanged.Set(onChangeSound);
            chkShake.onChanged.Set(onChangeShake);
            combo.onChanged.Set(onChangeLanguage);
        }

        private void onChangeSound()
        {
            GameData.SetBool("opt_sound", chkSound.selected);
            GameData.SetData<bool>("opt_sound", chkSound.selected);
            // Mute is the inverse of the sound checkbox.
            GameAudio.inst.isMute = !chkSound.selected;
        }

        private void onChangeShake()
        {
            GameData.SetBool("opt_shake", chkShake.selected);
            GameData.SetData<bool>("opt_shake", chkShake.selected);
        }

        private void onChangeLanguage()
        {
            string lang = combo.value;
            GameData.SetString("opt_language", lang);
            GameData.SetData<string>("opt_language", lang);

            // The window closes before GameCtrl.SetLanguage runs.
            Close();

            GameCtrl.SetLanguage(lang);
        }
    }
}
