using UnityEngine;

namespace HitBall
{
    /// <summary>
    /// Removes its object once durationDisapear seconds have passed, and can also shrink it toward
    /// zero over that time.
    /// </summary>
    public class BattleDisappear : MonoBehaviour
    {
        private bool isChangeScale = true;
        private float durationDisapear = 3;
        private float times;
        // Use this for initialization
        void Awake()
        {
            durationDisapear = BattleCtrl.inst.durationDisappear;
            times = 0;
        }
        /// <summary>
        /// A zero or negative duration is ignored, so the default from BattleCtrl stays.
        /// </summary>
        public BattleDisappear SetDuration(float duration){
            if(duration > 0){
                this.durationDisapear = duration;
            }
            return this;
        }
        public BattleDisappear SetChangeScale(bool change)
        {
            isChangeScale = change;
            return this;
        }
        // Update is called once per frame
        void Update()
        {
            if (isChangeScale)
            {
                // Each frame takes its share of the time left, so the scale reaches zero as the
                // duration ends.
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime / (durationDisapear - times));
            }
            times += Time.deltaTime;
            if (times >= durationDisapear)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
