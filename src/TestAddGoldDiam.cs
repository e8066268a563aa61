/*
 * Test panel that grants diamonds or gold in one of six fixed amounts.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class TestAddGoldDiam : BaseComponent
    {
        private Controller ctrl;
        /// <summary>
        /// Amounts run from 10^3 to 10^18 in steps of a thousand. The 'amount' controller's
        /// selectedIndex picks one, so it must be 0 to 5.
        /// </summary>
        private LargeNum[] nums = new LargeNum[6];

        public TestAddGoldDiam(GObject obj) : base(obj)
        {
            ctrl = comp.GetController("amount");
            nums[0] = new LargeNum("1,000");
            nums[1] = new LargeNum("1,000,000");               
            nums[2] = new LargeNum("1,000,000,000");            
            nums[3] = new LargeNum("1,000,000,000,000");        
            nums[4] = new LargeNum("1,000,000,000,000,000");    
            nums[5] = new LargeNum("1,000,000,000,000,000,000");

            GetChild("btnAddDiam").onClick.Set(onClickAddDiam);
            GetChild("btnAddGold").onClick.Set(onClickAddGold);
        }

        private void onClickAddDiam()
        {
            PlayerData.me.AddDiamond(nums[ctrl.selectedIndex]);
            // Passing -1 makes TipFloatWin use its default stay time.
            new TipFloatWin("已增加钻石", -1);
        }
        private void onClickAddGold()
        {
            PlayerData.me.AddGold(nums[ctrl.selectedIndex]);
            new TipFloatWin("已增加金币", -1);
        }


    }
}
