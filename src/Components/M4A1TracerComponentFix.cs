/*
 * For the first minDuration seconds, caps the sibling Tracer's travelled distance at one unit
 * short of its total distance, so the tracer can't reach its end during that time.
 */
using RoR2;
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Components {
    internal class M4A1TracerComponentFix : MonoBehaviour {
        public Tracer tracer;
        public float minDuration = 5f;

        private float timer = 0;

        public void OnEnable() {
            tracer = GetComponent<Tracer>();
        }

        public void FixedUpdate() {
            // Counts physics time, while the cap is applied after each rendered frame.
            timer += Time.deltaTime;
        }

        public void LateUpdate() {
            if(timer >= minDuration) return;
            tracer.distanceTraveled = Mathf.Min(tracer.distanceTraveled, tracer.totalDistance - 1);
        }
    }
}
