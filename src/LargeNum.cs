using System.Numerics;

namespace HitBall
{
    /// <summary>
    /// A non-negative whole number of any size (gold, diamonds), shown in a short form with a unit
    /// suffix: 999, 1.23K, 45.6M, then B, T, aa, ab ... az, ba ...
    /// </summary>
    public class LargeNum
    {
        BigInteger value;

        public LargeNum(ulong v)
        {
            value = v;
        }

        public LargeNum(LargeNum other)
        {
            value = other.value;
        }

        // Digits with optional thousands separators, e.g. "1,000,000"; bad text gives 0.
        public LargeNum(string text)
        {
            BigInteger v;
            BigInteger.TryParse((text ?? "").Replace(",", "").Trim(), out v);
            value = v < 0 ? 0 : v;
        }

        public LargeNum Add(LargeNum other)
        {
            value += other.value;
            return this;
        }

        public LargeNum Add(ulong v)
        {
            value += v;
            return this;
        }

        // Subtracts, stopping at 0.
        public LargeNum Sub(LargeNum other)
        {
            value = value > other.value ? value - other.value : 0;
            return this;
        }

        public bool LitterThan(ulong v)
        {
            return value < v;
        }

        public override string ToString()
        {
            return value.ToString();
        }

        public static string ToShortString(ulong v)
        {
            return new LargeNum(v).ToShortString();
        }

        // Groups of three digits become a unit; two decimals are kept (cut, not rounded) and
        // trailing zeros dropped: 1234 gives "1.23K", 1500000 gives "1.5M".
        public string ToShortString()
        {
            if (value < 1000)
            {
                return value.ToString();
            }
            int group = (value.ToString().Length - 1) / 3;
            BigInteger hundredths = value * 100 / BigInteger.Pow(1000, group);
            int frac = (int)(hundredths % 100);
            string s = (hundredths / 100).ToString();
            if (frac != 0)
            {
                s += frac % 10 == 0 ? "." + frac / 10 : "." + frac.ToString("00");
            }
            return s + Unit(group);
        }

        static string Unit(int group)
        {
            if (group <= 4)
            {
                return "KMBT".Substring(group - 1, 1);
            }
            int i = group - 5;
            return "" + (char)('a' + i / 26 % 26) + (char)('a' + i % 26);
        }
    }
}
