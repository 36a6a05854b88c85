using HarmonyLib;
using RoR2;
using RoR2.CharacterAI;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Hooks
{
    /// <summary>
    /// Makes M4A1 clones fall and bounce along the ground and occasionally jump.
    /// </summary>
    internal static class JumpPatch
    {
        [HarmonyPatch(typeof(BaseAI), nameof(BaseAI.UpdateBodyInputs), new Type[] { })]
        private static class UpdateBodyInputs
        {
            private static void Postfix(BaseAI __instance)
            {
                CharacterBody body = __instance.body;
                if (body == null || !IsM4A1Clone(body)) return;

                CharacterMotor motor = body.characterMotor;
                if (motor == null) return;

                JumpState state;
                // State is kept per body in a weak table so entries disappear when a clone body is
                // destroyed.
                if (!states.TryGetValue(body, out state))
                {
                    state = new JumpState();
                    states.Add(body, state);
                }

                if (motor.isGrounded)
                {
                    // track the ground plane (recorded even while repositioning so a later chain-jump
                    // can't keep climbing to the original hover height)
                    state.groundY = body.transform.position.y;
                    if (state.airborne)
                    {
                        // touched down after a jump or fall, reset the jump count
                        state.used = 0;
                        // Clearing these on landing lets the next airborne phase begin with a
                        // fresh press on the first tick.
                        state.pressedLastFrame = false;
                        state.groundJumpCooldown = 0f;
                    }
                    state.airborne = false;

                    if (state.groundJumpCooldown > 0f)
                    {
                        // Decremented by the fixed step because UpdateBodyInputs is assumed to run
                        // once per physics tick.
                        state.groundJumpCooldown -= Time.fixedDeltaTime;
                    }
                    else if (!IsRepositioning(__instance)
                        && UnityEngine.Random.value < GroundJumpChance)
                    {
                        // chance to make an unprompted ground jump, subject to the cooldown
                        __instance.bodyInputBank.jump.PushState(true);
                        state.used++;
                        state.groundJumpCooldown = GroundJumpCooldown;
                    }
                }
                else
                {
                    state.airborne = true;

                    // Stops pressing once every available jump is spent; the count only resets on
                    // landing.
                    if (state.used >= body.maxJumpCount) return;

                    if (IsRepositioning(__instance))
                    {
                        // repositioning: jump only when about to take fall damage
                        float fallDamageCeiling = body.jumpPower
                            + FallDamageOverspeed - FallDamageMargin;
                        if (motor.velocity.y >= -fallDamageCeiling) return;
                    }
                    else
                    {
                        // bouncing only counts while descending, so a new bounce doesn't chain into
                        // the apex of the previous one and buzz up the wall
                        if (motor.velocity.y >= 0f) return;

                        // refresh the ground plane, only bouncing while the clone is
                        // still at or near the height it last spent on the ground
                        float probedGround;
                        // If the ray hits nothing, the last recorded ground height is kept.
                        if (TryProbeGround(body, out probedGround)) state.groundY = probedGround;
                        // Above 5 units over the ground the clone just falls, which stops bounce
                        // jumps from carrying it upward.
                        if (body.transform.position.y > state.groundY + BounceHeight) return;
                    }

                    if (state.pressedLastFrame)
                    {
                        // the game only watches rising edges of jump input, so
                        // release the input before pressing it again
                        state.pressedLastFrame = false;
                    }
                    else
                    {
                        // the game counts a second, third, ... air jump only on a rising edge of the
                        // jump input (PushState), so alternate a held press with a release
                        __instance.bodyInputBank.jump.PushState(true);
                        state.used++;
                        state.pressedLastFrame = true;
                    }
                }
            }
        }

        private class JumpState
        {
            public int used;
            public bool pressedLastFrame;
            public bool airborne;
            public float groundY;
            public float groundJumpCooldown;
        }

        public static void Init()
        {
            // PatchAll applies every Harmony-attributed class in this assembly, not only the
            // nested patch here.
            Harmony patcher = new Harmony("Torvifen.M4A1.JumpPatch");
            patcher.PatchAll();
        }

        /// <summary>Height above the ground to probe from (starts the ray above any uneven geometry).</summary>
        private const float GroundProbeOffset = 0.1f;

        /// <summary>Distance below to cast when probing for the ground.</summary>
        private const float GroundProbeDistance = 100f;

        /// <summary>
        /// How far above the recorded ground a clone may rise before it stops
        /// bounce-jumping.
        /// </summary>
        private const float BounceHeight = 5f;

        /// <summary>
        /// Downward speed beyond jumpPower at which fall damage is applied.
        /// </summary>
        private const float FallDamageOverspeed = 20f;

        /// <summary>
        /// Margin below that threshold: a fall jump is fired while the clone is still this much
        /// short of really taking damage, so timing jitter can't let it land over the line.
        /// </summary>
        private const float FallDamageMargin = 2f;

        /// <summary>Chance per grounded tick to fire an unprompted ground jump.</summary>
        private const float GroundJumpChance = 0.002f;

        /// <summary>Seconds after a jump before another unprompted ground jump can fire.</summary>
        private const float GroundJumpCooldown = 0.5f;

        private static bool IsRepositioning(BaseAI ai)
        {
            // the patched UpdateBodyInputs Postfix runs after the skill drivers have been
            // evaluated this tick, so dominantSkillDriver reflects the
            // movement the AI is acting on right now
            AISkillDriver dominant = ai.skillDriverEvaluation.dominantSkillDriver;
            // A driver with no skill slot is treated as pure movement, meaning the AI is
            // repositioning rather than attacking.
            return dominant != null && dominant.skillSlot == SkillSlot.None;
        }

        /// <summary>
        /// True when the body is a minion owned by an M4A1 body, so its
        /// jumping does not leak into unrelated enemies.
        /// </summary>
        private static bool IsM4A1Clone(CharacterBody body)
        {
            CharacterMaster owner = body.master?.minionOwnership?.ownerMaster;
            if (owner == null) return false;
            CharacterBody ownerBody = owner.GetBody();
            // Reads characterBody from the AI class, so that class must be initialised before
            // clones are checked.
            return ownerBody != null && ownerBody.bodyIndex == M4A1Mod.Survivors.M4A1.AI.characterBody.bodyIndex;
        }

        /// <summary>
        /// Casts down from just above the clone to find the floor, returning false if
        /// nothing is hit (over a void ledge).
        /// </summary>
        private static bool TryProbeGround(CharacterBody body, out float groundY)
        {
            Vector3 origin = body.transform.position + Vector3.up * GroundProbeOffset;
            RaycastHit hit;
            // Only world geometry counts, and triggers are ignored, so other characters and zones
            // never count as ground.
            if (Physics.Raycast(origin, Vector3.down, out hit,
                GroundProbeDistance, LayerIndex.world.mask,
                QueryTriggerInteraction.Ignore))
            {
                groundY = hit.point.y;
                return true;
            }
            groundY = 0f;
            return false;
        }

        private static readonly ConditionalWeakTable<CharacterBody, JumpState> states =
            new ConditionalWeakTable<CharacterBody, JumpState>();
    }
}
