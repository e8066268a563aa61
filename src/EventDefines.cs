namespace HitBall
{
    /// <summary>
    /// Battle event names; each value is the literal the listeners use.
    /// </summary>
    public static class EventDefineCS
    {
        public const string CHAPTER_LOADED = "CHAPTER_LOADED";
        public const string CHAPTER_VICTORY = "CHAPTER_VICTORY";
        public const string CHAPTER_CLEAR = "CHAPTER_CLEAR";
        public const string CHAPTER_FAIL = "CHAPTER_FAIL";
        public const string SHOOTED = "SHOOTED";
        public const string ENERGY_GET = "ENERGY_GET";
        public const string FU_HUO = "FU_HUO";
    }

    /// <summary>
    /// Player and application event names.
    /// </summary>
    public static class EventCallBack
    {
        public const string PLAYER_INFO_UPDATED = "PLAYER_INFO_UPDATED";
        public const string PLAYER_LEVEL_UP = "PLAYER_LEVEL_UP";
        public const string PLAYER_UNLOCK_TANK = "PLAYER_UNLOCK_TANK";
        public const string GET_FOCUS = "GET_FOCUS";
        public const string LOSS_FOCUS = "LOSS_FOCUS";
    }

    /// <summary>
    /// Option keys of GameData.
    /// </summary>
    public static class GameDataDefine
    {
        public const string opt_shake = "opt_shake";
    }

    public enum AudioType
    {
        Sound,
        Music
    }
}
