/*
 * Displays the player's gold and diamond totals as two labels and plays the currency feedback,
 * which is icons flying into a label and a particle effect over it. SetPlayerInfos reads from
 * PlayerData.me, while SetGold and SetDiamond let callers show any other value. The fly and effect
 * methods only animate and never change PlayerData.
 */
using UnityEngine;
using FairyGUI;

namespace HitBall
{
    public class PlayerGoldDiam : BaseComponent
    {
        GLabel coin;
        GLabel diam;

        public PlayerGoldDiam(GObject obj, bool showDiamond = true, bool showGold = false) : base(obj)
        {
            coin = GetChild("coin").asLabel;
            diam = GetChild("diam").asLabel;
            SetPlayerInfos();
            SetShow(showDiamond, showGold);
        }

        public void SetPlayerInfos()
        {
            PlayerData p = PlayerData.me;
            coin.title = p.gold.ToShortString();
            diam.title = p.diamond.ToShortString();
        }

        public void SetDiamond(LargeNum num)
        {
            diam.title = num.ToShortString();
        }

        public void SetGold(LargeNum num)
        {
            coin.title = num.ToShortString();
        }


        /// <summary>
        /// The whole component is hidden when neither label is shown, for example after
        /// SetShow(false, false).
        /// </summary>
        public void SetShow(bool showDiamond, bool showGold)
        {
            diam.visible = showDiamond;
            coin.visible = showGold;

            SetVisible(diam.visible || coin.visible);
        }

        public void flyDiamond(GLoader objFly, Callback callback = null)
        {
            fly(objFly, diam.GetChild("icon"), callback);
        }

        public void flyGold(GLoader objFly, Callback callback = null)
        {
            fly(objFly, coin.GetChild("icon"), callback);
        }

        /// <summary>
        /// Spawns ten copies of objFly in its parent and schedules them through doOnce at growing
        /// delays from 0.1 s to 1.0 s. Each copy tweens linearly over 0.3 s to the target icon's
        /// position and size, then disposes itself. Only the last copy invokes callback, so the
        /// callback runs about 1.3 s after the call.
        /// </summary>
        void fly(GLoader objFly, GObject objFlyTo, Callback callback = null)
        {
            int count = 10;
            float flyDuration = 0.3f;
            float durDelay = 0;

            for (int i = 0; i < count; i++)
            {
                var load = new GLoader();
                objFly.parent.AddChild(load);

                load.size = objFly.size;
                load.xy = objFly.xy;
                load.scale = objFly.scale;
                load.visible = true;
                load.url = objFly.url;

                // The end scale is the ratio of target size to source size, so a 40 px icon
                // reached from an 80 px loader ends at 0.5.
                Vector2 endScale = new Vector2(objFlyTo.width / objFly.width, objFlyTo.height / objFly.height);
                // The target's position is taken to global space and then back into the loader's
                // parent, so both positions use one coordinate system.
                Vector2 endPos = load.parent.GlobalToLocal(objFlyTo.parent.LocalToGlobal(objFlyTo.xy));

                durDelay += 0.1f;
                if (i + 1 == count)
                {
                    doOnce(durDelay, o =>
                    {
                        GameCtrl.PlayShortSound("Sound_flyGoldOrDiamond");
                        load.TweenScale(endScale, flyDuration).SetEase(EaseType.Linear);
                        load.TweenMove(endPos, flyDuration)
                            .SetEase(EaseType.Linear)
                            .OnComplete(t =>
                            {
                                (t.target as GObject).Dispose();
                                callback?.Invoke();
                            });
                    });
                }
                else
                {
                    doOnce(durDelay, o =>
                    {
                        GameCtrl.PlayShortSound("Sound_flyGoldOrDiamond");
                        load.TweenScale(endScale, flyDuration).SetEase(EaseType.Linear);
                        load.TweenMove(endPos, flyDuration)
                            .SetEase(EaseType.Linear)
                            .OnComplete(t =>
                            {
                                (t.target as GObject).Dispose();
                            });
                    });
                }
            }
        }

        public void ShowEffectDiamond(Callback callback = null)
        {
            GameCtrl.PlayShortSound("Sound_diamondUp");
            showEffect(diam.GetChild("icon"), "hitball/effects/Effect_currencyUp_1", callback);
        }

        public void ShowEffectGold(Callback callback = null)
        {
            GameCtrl.PlayShortSound("Sound_goldUp");
            showEffect(coin.GetChild("icon"), "hitball/effects/Effect_currencyUp", callback);
        }

        /// <summary>
        /// Places a zero-size graph at the icon's centre, converted into this component's space,
        /// and swaps the graph's display object for a wrapper around the instantiated effect
        /// prefab.
        /// </summary>
        void showEffect(GObject icon, string effectPath, Callback callback = null)
        {
            var go = new GGraph();
            comp.AddChild(go);
            go.size = Vector2.zero;
            go.SetPivot(0.5f, 0.5f);
            go.xy = go.parent.GlobalToLocal(icon.parent.LocalToGlobal(icon.xy + icon.size / 2));

            GameObject effect = GameObject.Instantiate(Resources.Load<GameObject>(effectPath));
            // The z of 1000 and the scale of 120 apply to the prefab inside the wrapper.
            effect.transform.localPosition = new Vector3(0, 0, 1000);
            effect.transform.localScale = Vector3.one * 120;

            go.displayObject.Dispose();
            go.SetNativeObject(new GoWrapper(effect));

            // The callback runs 0.5 s after the effect starts, however long the effect itself
            // lasts.
            doOnce(0.5f, o =>
            {
                callback?.Invoke();
            });
        }
    }
}
