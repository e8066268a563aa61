/*
 * Drives the player tank's visuals. Awake publishes the static inst and caches the head and
 * barrel. Shoot turns the head toward the touch point, jolts the tank and barrel back, and spawns
 * a muzzle effect. Update then eases both back over 0.3 s. ammoMass gives the shell mass that
 * BattleCtrl passes to each shot.
 */
using UnityEngine;

namespace HitBall
{
    public class BattleTank : MonoBehaviour
    {
        public static BattleTank inst;
        private int tankId;
        private Transform head;
        private Transform paoTong;
        private Vector3 posTank;
        private Vector3 posPaoTong;
        private float timeLeft = 0;
        private Vector3 back = new Vector3(0, 0, 0.2f);
        private float duration = 0.3f;
        void Awake()
        {
            inst = this;
            gameObject.isStatic = true;
            // The object's name must match its children: the head is name+"_a" and the barrel sits
            // under it as name+"_b".
            head = transform.Find(gameObject.name + "_a");
            paoTong = head.Find(gameObject.name + "_b");
            posPaoTong = paoTong.localPosition;
            posTank = transform.localPosition;
        }
        public BattleTank SetTankId(int tankId){
            this.tankId = tankId;
            return this;
        }

        public float ammoMass{
            get{
                // The product is computed in integers, then divided as a float. For example,
                // tankId 5 gives 10 × 80 / 100 = 8.
                return 10 * (75 + tankId) / 100.0f;
            }
        }

        public void Shoot()
        {
            Vector3 pos3dCur = new Vector3(Input.mousePosition.x, Input.mousePosition.y, BattleCtrl.inst.shootDistance);
            pos3dCur = Camera.main.ScreenToWorldPoint(pos3dCur);
            Vector3 pos3dLeft = new Vector3(Screen.width / 2, Input.mousePosition.y, BattleCtrl.inst.shootDistance);
            pos3dLeft = Camera.main.ScreenToWorldPoint(pos3dLeft);

            // Unsigned angle between the ray to the point at screen center on the touch's row and
            // the ray to the touch itself. It is negated when the touch is left of center, so the
            // sign gives the turn direction.
            Vector3 v1 = pos3dLeft - transform.position;
            Vector3 v2 = pos3dCur - transform.position;
            float angle = Vector3.Angle(v1, v2);
            if(Input.mousePosition.x < Screen.width/2){
                angle = -angle;
            }
            head.localRotation = Quaternion.Euler(0, angle, 0);

            // Recoil: both parts jump back by the offset. Update then shrinks the offset linearly
            // to zero, for example half of it at 0.15 s.
            paoTong.localPosition = posPaoTong - back;
            this.transform.localPosition = posTank - back;
            timeLeft = duration;

            showShootEffect();
        }
        private void Update()
        {
            if(timeLeft > 0)
            {
                timeLeft = Mathf.Clamp(timeLeft - Time.deltaTime, 0, duration);
                var _pos = back * timeLeft / duration;
                paoTong.localPosition = posPaoTong - _pos;
                this.transform.localPosition = posTank - _pos;
            }
        }

        void showShootEffect()
        {
            var _prefab = Resources.Load<GameObject>("hitball/effects_battle/Effect_Tank_fire");
            var shootEffect = GameObject.Instantiate(_prefab).transform;
            shootEffect.SetParent(head);
            // The muzzle effect is attached to the head, so it turns with the aim, and
            // BattleDisappear removes it without shrinking.
            shootEffect.localPosition = new Vector3(0, 0.6f, 0.8f);
            shootEffect.localScale = Vector3.one * 0.5f;
            shootEffect.gameObject.AddComponent<BattleDisappear>().SetChangeScale(false);
        }
    }
}
