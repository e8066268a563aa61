using System;

namespace HitBall
{
    /// <summary>
    /// A timed item: turning it on runs it for its duration (or extends it); PlayerData's clock
    /// counts it down. Name and desc come from the strings "(key)Name" and "(key)Desc".
    /// </summary>
    public abstract class ItemBuff
    {
        readonly string key;
        readonly float duration;
        float secondsLeft;

        public string icon { get; private set; }
        public ulong priceDiamond { get; private set; }
        public int needLevel { get; private set; }

        protected ItemBuff(string key, string icon, float duration, ulong priceDiamond, int needLevel)
        {
            this.key = key;
            this.icon = icon;
            this.duration = duration;
            this.priceDiamond = priceDiamond;
            this.needLevel = needLevel;
            secondsLeft = GameData.GetFloat(key + "_left");
        }

        public string name { get { return GameStrings.Get(key + "Name"); } }
        public string desc { get { return GameStrings.Get(key + "Desc"); } }

        public bool actived
        {
            get { return secondsLeft > 0; }
            set
            {
                secondsLeft = value ? Math.Max(secondsLeft, 0) + duration : 0;
                GameData.SetFloat(key + "_left", secondsLeft);
                OnActived(value);
                EventManager.GetInstance.DispatchEvent("PLAYER_INFO_UPDATED");
            }
        }

        protected virtual void OnActived(bool on)
        {
        }

        // The part of the duration left, 0..1.
        public float GetProgress()
        {
            return Math.Min(1f, secondsLeft / duration);
        }

        internal void Tick(float seconds)
        {
            if (secondsLeft <= 0)
            {
                return;
            }
            secondsLeft = Math.Max(0, secondsLeft - seconds);
            GameData.SetFloat(key + "_left", secondsLeft);
            if (secondsLeft <= 0)
            {
                EventManager.GetInstance.DispatchEvent("PLAYER_INFO_UPDATED");
            }
        }
    }

    /// <summary>
    /// Income item: +rate income (shown as gold rain) for 5 minutes.
    /// </summary>
    public class ItemBuffShouYi : ItemBuff
    {
        public static ItemBuffShouYi inst { get; internal set; }

        public readonly float rate = 1f;

        public ItemBuffShouYi() : base("itemShouYi", "item_shouyi", 300, 20, 4)
        {
        }

        protected override void OnActived(bool on)
        {
            if (on)
            {
                EventManager.GetInstance.DispatchEvent("GOLD_RAIN");
            }
        }
    }

    /// <summary>
    /// Speed item: tanks pay rateZengYi times as often for 5 minutes.
    /// </summary>
    public class ItemBuffZengYi : ItemBuff
    {
        public static ItemBuffZengYi inst { get; internal set; }

        public readonly float rateZengYi = 2f;

        public ItemBuffZengYi() : base("itemZengYi", "item_zengyi", 300, 10, 2)
        {
        }
    }
}
