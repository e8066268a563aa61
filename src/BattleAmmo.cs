using System.Collections.Generic;
using UnityEngine;

namespace HitBall
{
    /// <summary>
    /// Added by BattleCtrl.Shoot to each shell (to both bodies of shell 4). It launches the shell
    /// and does what the goals it touches and the shell id call for.
    /// </summary>
    public class BattleAmmo : MonoBehaviour
    {
        public bool isSkill;
        private int ammoId;
        private Rigidbody body;
        private FixedJoint joint;
        private float lifeLeft;
        private bool gone;

        public void Shoot(int ammoId, float mass, bool isSkill)
        {
            BattleCtrl ctrl = BattleCtrl.inst;
            this.ammoId = ammoId;
            this.isSkill = isSkill;
            body = GetComponent<Rigidbody>();
            if (body == null)
            {
                body = gameObject.AddComponent<Rigidbody>();
            }
            body.mass = mass;
            // The skill shell is a big slow hole that flies straight; other shells fall.
            body.useGravity = !isSkill;
            if (isSkill)
            {
                transform.localScale = transform.localScale * ctrl.ammoScaleSkill;
            }
            body.velocity = transform.forward * (isSkill ? ctrl.shootVelocitySkill : ctrl.shootVelocity);
            // Shell 4: the body that holds the joint turns the pair.
            joint = GetComponent<FixedJoint>();
            // Flight end: on touching the ground, or at the latest after the time a fallen goal
            // takes to disappear plus 3 s (the engine may not move the shell to the ground).
            lifeLeft = ctrl.durationDisappear + 3;
        }

        void Update()
        {
            lifeLeft -= Time.deltaTime;
            if (lifeLeft <= 0)
            {
                endFlight();
                return;
            }
            if (joint != null && joint.connectedBody != null)
            {
                // Both bodies spin around the flight axis through their middle.
                Transform other = joint.connectedBody.transform;
                Vector3 mid = (transform.position + other.position) * 0.5f;
                Vector3 axis = transform.forward;
                float angle = BattleCtrl.inst.ammo4TurnSpeed * Time.deltaTime;
                transform.RotateAround(mid, axis, angle);
                other.RotateAround(mid, axis, angle);
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            onContact(collision.transform.gameObject);
        }

        void OnTriggerEnter(Collider other)
        {
            onContact(other.gameObject);
        }

        private void onContact(GameObject obj)
        {
            if (gone || obj == null) return;
            string tag = obj.tag;
            if (tag == "xxtk_ground")
            {
                endFlight();
                return;
            }
            if (!tag.StartsWith("xxtk_goal")) return;
            if (isSkill)
            {
                intoHole(obj);
                return;
            }
            hitGoal(obj, tag);
            BattleCtrl ctrl = BattleCtrl.inst;
            Vector3 pos = transform.position;
            if (ammoId == 2)
            {
                // Shell 2 explodes at the first goal it touches and goes.
                ctrl.doExplosion(pos, ctrl.ammo2ExplosionForce, ctrl.ammo2ExplosionRaduis);
                showEffect("Effect_Ammo_2_explosion", pos);
                GameCtrl.PlayShortSound("Sound_ammo2_explosion");
                endFlight();
            }
            else if (ammoId == 3)
            {
                // Shell 3 is heavy and pierces: the goals within ammo3Raduis take on its
                // velocity and it flies on. The touched goal is always among them.
                List<GameObject> goals = goalsNear(obj, pos, ctrl.ammo3Raduis);
                foreach (var g in goals)
                {
                    Rigidbody rgb = g.GetComponent<Rigidbody>();
                    if (rgb != null)
                    {
                        rgb.velocity = body.velocity;
                    }
                }
            }
            else if (ammoId == 5)
            {
                // Shell 5 clears the goals within ammo5Raduis (the touched one too) and goes.
                List<GameObject> goals = goalsNear(obj, pos, ctrl.ammo5Raduis);
                goals.RemoveAll(g => g.GetComponent<BattleAmmo5Clear>() != null);
                ctrl.doClearGoals(goals, transform);
                showEffect("Effect_Ammo_5_dis", pos);
                foreach (var g in goals)
                {
                    showEffect("Effect_Ammo_5_dis2", g.transform.position);
                }
                GameCtrl.PlayShortSound("Sound_ammo5_disappearance");
                endFlight();
            }
        }

        // The touched goal and the goals within radius of pos, each once.
        private static List<GameObject> goalsNear(GameObject touched, Vector3 pos, float radius)
        {
            List<GameObject> goals = new List<GameObject> { touched };
            foreach (var c in Physics.OverlapSphere(pos, radius))
            {
                if (c.tag.StartsWith("xxtk_goal") && !goals.Contains(c.gameObject))
                {
                    goals.Add(c.gameObject);
                }
            }
            return goals;
        }

        private void hitGoal(GameObject obj, string tag)
        {
            if (tag.StartsWith("xxtk_goal_bomb"))
            {
                BattleCtrl.inst.doBombExplosion(obj);
            }
            else if (tag.StartsWith("xxtk_goal_glass"))
            {
                // A glass already breaking has its BattleDisappear.
                if (obj.GetComponent<BattleDisappear>() == null)
                {
                    BattleCtrl.inst.doGlassBreak(obj);
                }
            }
            else if (tag.StartsWith("xxtk_goal_stone"))
            {
                GameCtrl.PlayShortSound("Sound_knockStone");
            }
            else if (tag.StartsWith("xxtk_goal_wood"))
            {
                GameCtrl.PlayShortSound("Sound_knockWood");
            }
        }

        // The skill shell itself is the hole: the goal orbits it and disappears after durationInHole.
        private void intoHole(GameObject obj)
        {
            if (obj.GetComponent<BattleSkillHole>() != null) return;
            BattleGoal goal = obj.GetComponent<BattleGoal>();
            if (goal == null)
            {
                goal = obj.AddComponent<BattleGoal>();
            }
            goal.SaveBeforeGoHole();
            obj.AddComponent<BattleSkillHole>().GoHole(transform);
        }

        private static void showEffect(string name, Vector3 pos)
        {
            GameCtrl.inst.GetBattleEffectPrefab(name, prefab =>
            {
                GameObject eff = Instantiate(prefab);
                eff.transform.position = pos;
                eff.AddComponent<BattleDisappear>().SetChangeScale(false);
            });
        }

        private void endFlight()
        {
            if (gone) return;
            gone = true;
            // Goals still in the skill hole come back out to their parent and fall; their
            // BattleDisappear still removes them.
            foreach (var h in GetComponentsInChildren<BattleSkillHole>())
            {
                h.GetComponent<BattleGoal>().RestoreOutHole();
                Destroy(h);
            }
            // Shell 4 goes as a whole: both bodies and their parent.
            Destroy(ammoId == 4 && transform.parent != null ? transform.parent.gameObject : gameObject);
        }
    }
}
