/*
 * Spins the object about its local x axis, speeding up toward 2070 degrees per second or slowing
 * to a stop. ToggleRotation switches between the two by negating the acceleration.
 */
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Components {
    internal class M4A1MinigunRotator : MonoBehaviour {
        public void ToggleRotation() {
            acceleration *= -1;
        }

        public void FixedUpdate() {
            velocity = Mathf.Clamp(velocity + Time.deltaTime * acceleration, 0, maxVelocity);
            rotation = (rotation + velocity * Time.deltaTime) % 360;

            transform.localRotation = Quaternion.Euler(rotation, 0, 0);
        }

        /// <summary>
        /// Starts negative, so the barrel stays still until the first toggle. Going from rest to
        /// full speed takes 3 seconds.
        /// </summary>
        private float acceleration = -maxVelocity/3;
        private float velocity = 0;
        private float rotation = 0;

        private static float maxVelocity = 2070f;
    }
}
