/*
 * Skill button driven by an energy value stored in GameData, which counts as full at 100, and by
 * an optional rewarded video. Energy arrives through ENERGY_GET events, capped at 25 per event.
 * Reaching full hides the play badge and spawns a one-time effect. Clicking at full energy fires
 * the skill. While the play badge is visible, a click starts the video instead, after a confirm
 * window when the language is en; a finished video fires the skill with true. Both paths reset
 * energy to 0.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class BattleUI_BtnSkill : BaseComponent
    {
        private bool isAdReady;
        private AD_VideoButtion ad;
        private GObject play;
        private GObject dark;
        private GImage energy;
        private GGraph effect;

        /// <summary>
        /// Lazily loaded: _energy starts at -1 as a not-loaded marker, so the first get reads
        /// GameData. Every set persists the value and redraws.
        /// </summary>
        private int skillEnergy
        {
            get
            {
                if (_energy < 0)
                {
                    _energy = GameData.GetInt("skillEnergy", 0);
                }

                return _energy;
            }
            set
            {
                _energy = value;
                GameData.SetInt("skillEnergy", value);
                refreshEnergy();
            }
        }

        private int _energy = -1;

        public BattleUI_BtnSkill(GObject obj) : base(obj)
        {
            play = GetChild("play");
            dark = GetChild("dark");
            energy = GetChild("energy").asImage;
            effect = GetChild("effect").asGraph;
            obj.onClick.Set(onClickMe);
            AddEventListener("ENERGY_GET", onEnergyGet);
            AddEventListener("CHAPTER_LOADED", refreshVisible);
            AddEventListener("FU_HUO", refreshVisible);
            AddEventListener("SHOOTED", onShooted);

            init();
            // Passed a null object, so this video component has no button of its own and is
            // triggered through ad.onClickMe.
            ad = AddComp(new AD_VideoButtion(null,
                "dj_mfzs",
                onAdPlayed, onAdReady)).asComponent<AD_VideoButtion>();
        }

        private void init(object data = null)
        {
            effect.visible = false;
            refreshEnergy();
        }

        private void onAdReady(bool isReady)
        {
            if (!isReady)
            {
                return;
            }

            // Readiness is remembered even when the badge stays hidden, so refreshEnergy can show
            // the badge later while energy is below full.
            isAdReady = true;
            if (play.visible)
            {
                return;
            }

            if (BattleCtrl.inst.isUseSkill)
            {
                return;
            }

            if (energy.fillAmount >= 1)
            {
                return;
            }

            play.visible = true;
        }

        private void onAdPlayed()
        {
            GameCtrl.PlayMusic("Sound_skillReady");
            skillEnergy = 0;
            showSkillEffect();
            BattleCtrl.inst.UseSkill(true);
            play.visible = false;
        }

        private void onClickMe()
        {
            if (BattleCtrl.inst.isUseSkill)
            {
                return;
            }

            if (play.visible)
            {
                if (Languages.currLang == "en")
                {
                    new ConfirmSkillWin(delegate()
                    {
                        ad.onClickMe();
                    });
                }
                else
                {
                    ad.onClickMe();
                }

                return;
            }

            if (energy.fillAmount >= 1)
            {
                GameCtrl.PlayMusic("Sound_skillReady");
                skillEnergy = 0;
                showSkillEffect();
                BattleCtrl.inst.UseSkill(false);
                play.visible = false;
            }
            else
            {
                new TipFloatWin(GameStrings.Get("needMoreEnergy"), 0.5f);
            }
        }

        private void refreshEnergy()
        {
            // Example: energy 60 gives 0.6, keeping dark shown and the play badge tied to ad
            // readiness; energy 130 is clamped to 1.
            float fillAmount = (float) skillEnergy / 100;
            if (fillAmount >= 1)
            {
                fillAmount = 1;
                play.visible = false;
                dark.visible = false;
            }
            else
            {
                play.visible = isAdReady;
                dark.visible = true;
            }

            // The effect spawns only on the change from below full to full, so repeated refreshes
            // at full do not respawn it.
            bool effectStart = energy.fillAmount < 1;
            energy.fillAmount = fillAmount;
            if (effectStart && fillAmount >= 1)
            {
                GameObject effectObj = GameObject.Instantiate(
                    Resources.Load<GameObject>("hitball/effects/Effect_tankAtBirth"), null);
                effectObj.transform.localPosition = new Vector3(0, 0, 1000);
                effectObj.transform.localScale = Vector3.one * 80;
                effect.SetPivot(0.5f, 0.5f);

                effect.displayObject.Dispose();
                effect.SetNativeObject(new GoWrapper(effectObj));
                effect.visible = true;
            }
        }

        private void onShooted(object data = null)
        {
            // Shooting stops the ready sound, hides the effect, and redraws energy and visibility.
            GameCtrl.StopMusic("Sound_skillReady");
            effect.visible = false;
            refreshEnergy();
            refreshVisible();
        }

        private void refreshVisible(object data = null)
        {
            SetVisible(BattleCtrl.inst.ammoCount > 0);
        }

        private void onEnergyGet(object data = null)
        {
            // The payload must be a boxed int; for example, 40 adds only 25.
            int eng = (int) data;
            if (eng > 25)
            {
                eng = 25;
            }

            skillEnergy += eng;
        }

        private void showSkillEffect()
        {
            GameObject effectObj = GameObject.Instantiate(
                    Resources.Load<GameObject>("hitball/effects_battle/Effect_Skill_button"), null);
                effectObj.transform.localPosition = new Vector3(0, 0, 1000);
                effectObj.transform.localScale = Vector3.one * 90;

                effect.displayObject.Dispose();
                effect.SetNativeObject(new GoWrapper(effectObj));
                effect.visible = true;
        }
    }
}
