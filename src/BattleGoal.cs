/*
 * Lets a goal object survive a trip into a hole: SaveBeforeGoHole records its parent and rigidbody
 * mass, and RestoreOutHole puts the parent back and recreates the Rigidbody with that mass if it
 * was removed. Touching an object tagged "xxtk_ground", by collision or trigger, starts its
 * disappearance.
 */
using UnityEngine;

namespace HitBall
{
    public class BattleGoal : MonoBehaviour
    {
        Transform myParent;
        float mass;

        public void SaveBeforeGoHole()
        {
            myParent = transform.parent;
            // A mass of -1 records that there was no Rigidbody, so the restore then adds none.
            mass = -1;
            Rigidbody rgb = GetComponent<Rigidbody>();
            if (rgb != null)
            {
                mass = rgb.mass;
            }
        }

        public void RestoreOutHole()
        {
            transform.SetParent(myParent);
            if (mass >= 0)
            {
                Rigidbody rgb = GetComponent<Rigidbody>();
                if(rgb == null){
                    rgb = gameObject.AddComponent<Rigidbody>();
                }
                rgb.mass = mass;
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            string cTag = collision.transform.tag;
            if (cTag == "xxtk_ground")
            {
                doDisappear();
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag == "xxtk_ground")
            {
                doDisappear();
            }
        }

        void doDisappear()
        {
            if (GetComponent<BattleDisappear>() == null)
            {
                gameObject.AddComponent<BattleDisappear>();
                // Only this component is removed. Later ground contacts then do nothing, while the
                // object fades out through BattleDisappear.
                Destroy(this);
            }
        }
    }
}
