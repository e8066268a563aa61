using UnityEngine;

namespace HitBall
{
    /// <summary>
    /// Added by BattleCtrl.doClearGoals to each goal shell 5 clears: after a delay the goal
    /// shrinks to nothing and is removed.
    /// </summary>
    public class BattleAmmo5Clear : MonoBehaviour
    {
        private float delay;
        private float duration;
        private float times;
        private Vector3 startScale;

        /// <summary>
        /// delay: seconds before the shrink starts. duration: seconds the shrink takes; 0 or less
        /// keeps BattleCtrl.ammo5ClearDuration. Physics stops at once, so the goal waits in place.
        /// </summary>
        public BattleAmmo5Clear SetStartDelay(float delay, float duration)
        {
            this.delay = delay;
            this.duration = duration > 0 ? duration : BattleCtrl.inst.ammo5ClearDuration;
            times = 0;
            startScale = transform.localScale;
            Rigidbody rgb = GetComponent<Rigidbody>();
            if (rgb != null)
            {
                Destroy(rgb);
            }
            return this;
        }

        void Update()
        {
            times += Time.deltaTime;
            if (times < delay) return;
            float t = (times - delay) / duration;
            if (t >= 1)
            {
                Destroy(gameObject);
                return;
            }
            transform.localScale = startScale * (1 - t);
        }
    }
}
