/*
 * Draws an object into a hole. GoHole reparents it under the hole, removes its Rigidbody, disables
 * its Collider and adds a BattleDisappear with the hole duration. Update then orbits it around the
 * hole's forward axis and pulls it toward the hole's center.
 */
using UnityEngine;

namespace HitBall
{
    public class BattleSkillHole : MonoBehaviour
    {
        float turnSpeed = 60;
        Transform hole;
        float durationDisapear = 3;

        public BattleSkillHole GoHole(Transform hole)
        {
            durationDisapear = BattleCtrl.inst.durationInHole;
            turnSpeed = BattleCtrl.inst.turnSpeedInHole;

            this.hole = hole;
            transform.SetParent(hole);
            Rigidbody rgb = GetComponent<Rigidbody>();
            if(rgb != null){
                rgb.useGravity = false;
                rgb.velocity = Vector3.zero;
                Destroy(rgb);
                rgb = null;
            }
            // Requires a Collider on the object. With the collider disabled, later physics
            // contacts no longer touch it.
            this.GetComponent<Collider>().enabled = false;
            if(this.GetComponent<BattleDisappear>() == null){
                gameObject.AddComponent<BattleDisappear>().SetDuration(durationDisapear);
            }
            return this;
        }

        void Update()
        {
            if (hole != null)
            {
                transform.RotateAround(hole.position, hole.forward, turnSpeed * Time.deltaTime);
                // The lerp factor is deltaTime times the duration. For example, a duration of 2 s
                // at 60 fps moves the object about 3.3% of the way toward the center each frame.
                this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, Vector3.zero, Time.deltaTime * durationDisapear);
            }
        }
    }
}
