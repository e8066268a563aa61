using UnityEngine;

namespace HitBall
{
    /// <summary>
    /// Turns its object around the vertical axis (the shown tank on the main screen).
    /// </summary>
    public class TurnAround : MonoBehaviour
    {
        public float speed = 30; // degrees per second

        void Update()
        {
            Vector3 e = transform.localEulerAngles;
            // Only the yaw changes, so a tilt in x is kept.
            transform.localEulerAngles = new Vector3(e.x, (e.y + speed * Time.deltaTime) % 360, e.z);
        }
    }
}
