/*
 * Maps each FairyGUI blend mode to a pair of Unity blend factors and a flag, and writes them into
 * a material's blend and color-option shader properties. Apply reads the shared static Factors
 * table by the enum's numeric value. Override edits an entry of that same table in place, so it
 * changes what every later Apply call writes for that mode.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace FairyGUI
{
    public class BlendModeUtils
    {
        /// <summary>
        /// One table entry. It holds the source and destination factors, which Apply writes to the
        /// material as floats, plus pma, which only decides whether _ColorOption is set to 1 or 0.
        /// </summary>
        public class BlendFactor
        {
            public UnityEngine.Rendering.BlendMode srcFactor;
            public UnityEngine.Rendering.BlendMode dstFactor;
            public bool pma;

            public BlendFactor(UnityEngine.Rendering.BlendMode srcFactor, UnityEngine.Rendering.BlendMode dstFactor, bool pma = false)
            {
                this.srcFactor = srcFactor;
                this.dstFactor = dstFactor;
                this.pma = pma;
            }
        }

        /// <summary>
        /// Indexes Factors by the enum cast to int, so the enum order must match the table order.
        /// For example, Add (index 2) writes SrcAlpha and One with _ColorOption 0. Multiply (index
        /// 3) writes DstColor and OneMinusSrcAlpha with _ColorOption 1.
        /// </summary>
        public static void Apply(Material mat, BlendMode blendMode)
        {
            BlendFactor bf = Factors[(int)blendMode];
            mat.SetFloat(ShaderConfig._properyIDs._BlendSrcFactor, (float)bf.srcFactor);
            mat.SetFloat(ShaderConfig._properyIDs._BlendDstFactor, (float)bf.dstFactor);
            if (bf.pma)
                mat.SetFloat(ShaderConfig._properyIDs._ColorOption, 1);
            else
                mat.SetFloat(ShaderConfig._properyIDs._ColorOption, 0);
        }

        /// <summary>
        /// Changes only the two factors and leaves the entry's pma flag as it was. Materials
        /// already configured keep their old values until Apply runs on them again.
        /// </summary>
        public static void Override(BlendMode blendMode, UnityEngine.Rendering.BlendMode srcFactor, UnityEngine.Rendering.BlendMode dstFactor)
        {
            BlendFactor bf = Factors[(int)blendMode];
            bf.srcFactor = srcFactor;
            bf.dstFactor = dstFactor;
        }

        /// <summary>
        /// Each position is addressed by a BlendMode value, so inserting or reordering entries
        /// shifts every mode after it.
        /// </summary>
        public static BlendFactor[] Factors = new BlendFactor[]{
        new BlendFactor(UnityEngine.Rendering.BlendMode.SrcAlpha, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha), //Blend.Normal
        new BlendFactor(UnityEngine.Rendering.BlendMode.One, UnityEngine.Rendering.BlendMode.One),  //Blend.None
        new BlendFactor(UnityEngine.Rendering.BlendMode.SrcAlpha, UnityEngine.Rendering.BlendMode.One), //Blend.Add
        new BlendFactor(UnityEngine.Rendering.BlendMode.DstColor, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, true), //Blend.Multiply
        new BlendFactor(UnityEngine.Rendering.BlendMode.One, UnityEngine.Rendering.BlendMode.OneMinusSrcColor, true), //Blend.Screen
        new BlendFactor(UnityEngine.Rendering.BlendMode.Zero, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha), //Blend.Erase
        new BlendFactor(UnityEngine.Rendering.BlendMode.Zero, UnityEngine.Rendering.BlendMode.SrcAlpha), //Blend.Mask
        new BlendFactor(UnityEngine.Rendering.BlendMode.OneMinusDstAlpha, UnityEngine.Rendering.BlendMode.DstAlpha), //Blend.Below
        new BlendFactor(UnityEngine.Rendering.BlendMode.One, UnityEngine.Rendering.BlendMode.Zero),
        new BlendFactor(UnityEngine.Rendering.BlendMode.One, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha),
        new BlendFactor(UnityEngine.Rendering.BlendMode.SrcAlpha, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha),
        new BlendFactor(UnityEngine.Rendering.BlendMode.SrcAlpha, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha),
        };
    }
}
