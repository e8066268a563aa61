/*
 * Shows the player header: currency labels, yield and income rates, income per second and level
 * progress. It redraws on each PLAYER_INFO_UPDATED event. Every redraw also checks for a newly
 * unlockable ammo and opens its notice window.
 */
using FairyGUI;

namespace HitBall
{
    public class PlayerInfos : BaseComponent
    {
        PlayerGoldDiam goldDiam;

        public PlayerInfos(GObject obj) : base(obj)
        {
            goldDiam = AddComp(new PlayerGoldDiam(GetChild("gold_diam"), showGold: true)).asComponent<PlayerGoldDiam>();

            SetPlayerInfos();

            AddEventListener("PLAYER_INFO_UPDATED", SetPlayerInfos);
        }

        public void SetPlayerInfos(object data = null)
        {
            PlayerData p = PlayerData.me;

            goldDiam.SetPlayerInfos();

            // Rates are stored as fractions and shown as percentages, so 0.25 becomes 25.
            GetChild("shouyilv").asLabel.title = string.Format(GameStrings.Get("fmtPlayerShouYi"), p.rateShouYi * 100);
            GetChild("shengchanlv").asLabel.title = string.Format(GameStrings.Get("fmtPlayerIncomeRate"), p.GetRateIncome() * 100);
            GetChild("shouru").asLabel.title = string.Format(GameStrings.Get("fmtPlayerIncome"), LargeNum.ToShortString((ulong)p.GetIncomePerSeconds()));

            GetChild("level").asCom.GetChild("txt").text = PlayerData.me.level.ToString();
            GetChild("level").asCom.GetChild("exp").asProgress.max = p.expNextLevel;
            GetChild("level").asCom.GetChild("exp").asProgress.value = p.exp;

            checkNewAmmo();

            if (GameTest.isEnabled)
            {
	            AddComp(new _Test(GetChild("level")));
            }
        }

        void checkNewAmmo()
        {
            var info = PlayerPaoDan.inst.GetTipCanUnlock();
            if (info != null)
            {
                new NewAmmoWin(info);

                // The tip is recorded through DoGiveTip as soon as its window opens, because this
                // check runs on every refresh.
                PlayerPaoDan.inst.DoGiveTip(info.id);
            }
        }
    }
}
