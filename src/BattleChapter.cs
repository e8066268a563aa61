using System.Collections.Generic;
using UnityEngine;

namespace HitBall
{
    /// <summary>
    /// Added by BattleCtrl.LoadChapter to the chapter's structure. Holds its goals (descendants
    /// tagged "xxtk_goal*") and decides once whether the chapter is won or lost.
    /// </summary>
    public class BattleChapter : MonoBehaviour
    {
        public static BattleChapter inst;
        public bool haveCheckSuccOrFail;
        private List<GameObject> goals = new List<GameObject>();
        private float failTime;

        void Awake()
        {
            inst = this;
            findGoals(transform);
            // The goals stand still (no gravity, kinematic) until the first shot.
            setGravity(false);
        }

        private void findGoals(Transform trans)
        {
            for (int i = 0; i < trans.childCount; i++)
            {
                Transform c = trans.GetChild(i);
                if (c.tag.StartsWith("xxtk_goal"))
                {
                    goals.Add(c.gameObject);
                    c.gameObject.AddComponent<BattleGoal>();
                }
                findGoals(c);
            }
        }

        /// <summary>
        /// Called by BattleCtrl.Shoot before each shot: from then on the goals fall.
        /// </summary>
        public void SetGoalUseGravity()
        {
            setGravity(true);
        }

        private void setGravity(bool use)
        {
            foreach (var g in goals)
            {
                if (g == null) continue;
                Rigidbody rgb = g.GetComponent<Rigidbody>();
                if (rgb != null)
                {
                    rgb.useGravity = use;
                    rgb.isKinematic = !use;
                }
            }
        }

        // A shell is in flight while it is not nearly at rest.
        private bool isAmmoFlying()
        {
            foreach (var a in FindObjectsOfType<BattleAmmo>())
            {
                if (!BattleCtrl.isLittleVelocity(a.gameObject)) return true;
            }
            return false;
        }

        void Update()
        {
            // FuHuo clears the flag; the fail wait then starts again from zero.
            if (haveCheckSuccOrFail)
            {
                failTime = 0;
                return;
            }
            goals.RemoveAll(g => g == null);
            if (goals.Count == 0)
            {
                haveCheckSuccOrFail = true;
                BattleCtrl.inst.doChapterSucc();
                return;
            }
            if (BattleCtrl.inst.ammoCount > 0 || isAmmoFlying())
            {
                failTime = 0;
                return;
            }
            failTime += Time.deltaTime;
            if (failTime >= BattleCtrl.inst.checkFailWait)
            {
                haveCheckSuccOrFail = true;
                BattleCtrl.inst.doChapterFail();
            }
        }
    }
}
