/*
 * Animates the marker that appears when a dummy link spawns, then removes the object two levels
 * above it. One timer, advanced each frame, drives up to four phases, and later phases run
 * alongside earlier ones. Until the spawn teleporter's initial delay the marker grows from a flat
 * disc toward its active size. After the delay it turns green and spins. Ten seconds later it
 * starts fading, and one second after that the grandparent object is scheduled for destruction
 * three seconds out. All colour changes go through the renderer's material under the "_TintColor"
 * property.
 */
using RoR2;
using UnityEngine;
using EntityStates;

namespace M4A1Mod.Survivors.M4A1.Controllers
{
    class DummyLinkSpawnEffect : MonoBehaviour
    {
        /// <summary>
        /// Seconds since the component started; every phase boundary below is compared against this
        /// single accumulated value.
        /// </summary>
        float timer = 0;
        /// <summary>
        /// Copied from the spawn teleporter state, so the growth phase ends when that state's
        /// initial delay does.
        /// </summary>
        private readonly float timeBeforeTeleportIn = EntityStates.SpawnTeleporterState.initialDelay;
        /// <summary>
        /// SmoothDamp smoothing time for the growth phase, not a hard end time.
        /// </summary>
        private readonly float teleportTransitionTime = 1f;

        private readonly Vector3 offsetPosition = new Vector3(0f, 0f, -0.05f);

        private readonly float rotationVelocity = 540f;

        /// <summary>
        /// Zero x and y with a fixed z, so the marker starts invisible and keeps its depth while it
        /// grows to 0.2 by 0.2.
        /// </summary>
        private readonly Vector3 scaleStart = new Vector3(0f, 0f, 0.11f);
        private readonly Vector3 scaleActiveSize = new Vector3(0.2f, 0.2f, 0.11f);
        private readonly Color colourStart = new Color(0f, 0.5f, 0.8f);
        private readonly Color colourEnd = new Color(0f, 0.75f, 0f);

        private readonly float activeDuration = 10;

        private readonly float transitionOutTime = 5;
        /// <summary>
        /// Only x is used, as the alpha value; a Vector3 is used so that Vector3.SmoothDamp can
        /// ease it from 1 to 0.
        /// </summary>
        private Vector3 transparencyCurrent = new Vector3(1, 0f);
        private Vector3 transparencyOut = new Vector3(0, 0f);
        private Vector3 scaleVelocity;
        private Vector3 transparencyVelocity;

        private readonly float cleanUpAfterTime = 1;

        public void Start()
        {
            // Sets the starting pose before the first Update, so the growth phase always eases
            // from scaleStart.
            transform.localPosition = offsetPosition;
            transform.localScale = scaleStart;
            transform.GetComponent<MeshRenderer>().material.SetColor("_TintColor", colourStart);
        }
        public void OnDestroy()
        {
            // Reading material gave this object its own copy, which goes with it.
            Destroy(transform.GetComponent<MeshRenderer>().material);
        }
        public void Update()
        {
            timer += Time.deltaTime;
            // Growth phase, which lasts up to and including the delay; the scale eases toward
            // scaleActiveSize over a smoothing time of about 1 second.
            if (timer <= timeBeforeTeleportIn) 
            {
                gameObject.transform.localScale = Vector3.SmoothDamp(gameObject.transform.localScale, scaleActiveSize, ref scaleVelocity, teleportTransitionTime);
            }
            // Runs every frame after the delay. Setting colourEnd also resets alpha to 1, because
            // the three-argument Color has full alpha.
            if (timer > timeBeforeTeleportIn)
            {
                var mat = transform.GetComponent<MeshRenderer>().material;
                mat.SetColor("_TintColor", colourEnd);

                // The angle comes from the total elapsed time rather than being added to each
                // frame. At 540 degrees per second, timer 2 gives 1080 degrees, which is three
                // full turns.
                transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, timer * rotationVelocity));
            }
            // Fade phase. It runs after the block above in the same frame, so its alpha overwrites
            // the 1 that colourEnd has just written; reversing the two blocks would undo the fade
            // every frame.
            if (timer > (timeBeforeTeleportIn + activeDuration))
	        {
                // Eases the alpha from 1 toward 0 with a 5 second smoothing time, and the result
                // is written into the tint's alpha channel.
                transparencyCurrent = Vector3.SmoothDamp(transparencyCurrent, transparencyOut, ref transparencyVelocity, transitionOutTime);
                var mat = transform.GetComponent<MeshRenderer>().material;
                
                var colour = mat.GetColor("_TintColor");
                colour.a = transparencyCurrent.x;
                mat.SetColor("_TintColor", colour);
	        }
            // Starts one second into the fade. Destroy is called again every frame from then on,
            // each time with a three second delay.
            if (timer > (timeBeforeTeleportIn + activeDuration + cleanUpAfterTime))
            {
                // cleanup time!
                /* 
                 * ik its horrifying im treating outer parents normally im so funny
                 * later me here, tbh every "parent" piece of a rigidbody should be considered outerparent aigjnsgwasf
                 */

                GameObject.Destroy(gameObject.transform.parent.parent.gameObject, 3);
            }
        }
    }
}
