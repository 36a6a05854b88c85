/*
 * Moves a bone procedurally each frame, based on how far it travelled since the last frame. That
 * movement becomes a velocity, which is damped, pulled down by gravity and pushed away by nearby
 * colliders of other objects. The velocity is then turned into pitch and roll offsets from the
 * bone's starting local rotation. LateUpdate reads the position after animation has placed the
 * bone that frame.
 */
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Components {
    public class M4A1JiggleBone : MonoBehaviour {
        [Header("Jiggle Settings - Crank these for big bouncy tits")]
        public float bounce = 20f;
        public float sway = 0;
        public float stiffness = 0.8f;
        public float gravity = 15;
        public float damping = 0.8f;

        [Header("Anti-Clip Collision")]
        public float collisionRadius = 0.15f;
        public LayerMask collisionMask = ~0;

        private Vector3 lastPosition;
        private Vector3 velocity = Vector3.zero;
        private Quaternion initialLocalRotation;

        void Start() {
            lastPosition = transform.position;
            initialLocalRotation = transform.localRotation;
        }

        void LateUpdate() {
            // A paused frame has no time to divide the movement by, so the bone keeps its pose.
            if(Time.deltaTime == 0f) return;
            Vector3 moveDelta = transform.position - lastPosition;
            // warbling issue prevention
            velocity = Vector3.Lerp(velocity, moveDelta / Time.deltaTime, (1 - stiffness) * 20);
            velocity *= damping;

            // gravity
            velocity.y -= gravity * Time.deltaTime;

            // Collider calculations
            Vector3 collisionForce = Vector3.zero;
            Collider[] hits = Physics.OverlapSphere(transform.position, collisionRadius, collisionMask);
            foreach(var col in hits) {
                // Colliders under the same hierarchy root belong to this character, so they don't
                // push its own bone.
                if(col.transform.root == transform.root) continue;
                Vector3 pushDir = (transform.position - col.transform.position).normalized;
                float dist = Vector3.Distance(transform.position, col.transform.position);
                if(dist < collisionRadius) {
                    // The push grows as a collider's centre gets closer. With radius 0.15 and
                    // distance 0.05, the force is (0.15 - 0.05) * 8 = 0.8 away from that collider.
                    collisionForce += pushDir * (collisionRadius - dist) * 8f;
                }
            }

            velocity += collisionForce;

            // With the default bounce of 20, a downward speed of 1 unit per second tilts the bone
            // by -20 degrees of pitch.
            float pitch = velocity.y * bounce + velocity.z * sway * 0.5f;
            float roll = velocity.x * sway;

            Quaternion targetRot = initialLocalRotation * Quaternion.Euler(pitch, 0, roll);
            // Moves 1 - stiffness of the way toward the target each frame, which is 20% at the
            // default.
            transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRot, 1 - stiffness);

            lastPosition = transform.position;
        }
    }
}
