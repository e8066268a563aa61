namespace HitBall
{
    public enum TankState
    {
        Normal,
        // A random gift box.
        Boxed,
        // A gold box: a tank given by the shop, the lottery or the airdrop.
        GoldBoxed,
    }

    /// <summary>
    /// Main-screen guide steps, in the order they are shown.
    /// </summary>
    public enum GuideId
    {
        GUIDE01_START_BATTLE = 1,
        GUIDE02_BUY_TANK = 2,
        GUIDE03_NEW_TANK = 3,
        GUIDE04_SELL = 4,
    }

    /// <summary>
    /// The value is the page of the "itemType" controller in the reward views.
    /// </summary>
    public enum CongratulationItemType
    {
        GOLD,
        DIAMOND,
        ITEM_SHOUYI,
        ITEM_ZENGYI,
        ITEM_TIME,
        TANK,
    }

    /// <summary>
    /// A tank on a grid plane. unlockSeconds counts a box down to its opening.
    /// </summary>
    public class PlayerTank
    {
        public int tankId;
        public TankState state;
        public int unlockSeconds;
        // Seconds gathered towards the next output.
        internal float outputTime;
        // Gold earned but not paid yet (under one piece).
        internal double goldLeft;

        public PlayerTank(int tankId, TankState state, int unlockSeconds)
        {
            this.tankId = tankId;
            this.state = state;
            this.unlockSeconds = unlockSeconds;
        }

        public DOTank tank
        {
            get { return DataConfig.GetTank(tankId); }
        }
    }

    /// <summary>
    /// Data of the "TANK_OUTPUT" event.
    /// </summary>
    public class PlayerTankOutput
    {
        public int planeId;
        public ulong outputGold;
    }
}
