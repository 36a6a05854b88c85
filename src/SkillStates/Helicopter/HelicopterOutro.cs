/*
 * Helicopter intro sequence built on the game's survivor pod states. HelicopterIdle puts the
 * passenger in the main state with the intro buff and, if configured, hidden invincibility, and
 * refills special stock. It first turns the pod camera toward the character model, then eases it
 * to a CameraEnd child, and allows exit after 4 s. An exit request moves to HelicopterExit, which
 * on the server strips the intro buff, ejects the passenger and returns to main once the seat is
 * empty. HelicopterMovementComponent spins the rotors and flies the helicopter down to a drop-off
 * point while seated. Once empty, it hides the model, climbs away and fades its loop sound.
 */
using RoR2;
using M4A1Mod.Survivors.M4A1.Components;
using M4A1Mod.Survivors.M4A1.Constants;
using EntityStates.SurvivorPod;
using R2API.Networking.Interfaces;
using M4A1Mod.Survivors.M4A1.Networking;
using UnityEngine;
using UnityEngine.Networking;

namespace M4A1Mod.Survivors.M4A1.SkillStates.Helicopter
{
    internal class HelicopterExit : SurvivorPodBaseState
    {
        /// <summary>
        /// Raised on every entry, before the server ejects the passenger, so subscribers still see
        /// the body seated; the body is null without a seat.
        /// </summary>
        public static event System.Action<HelicopterExit, CharacterBody> onEnter;

        private CharacterBody currentPassengerBody;
        public override void OnEnter()
        {
            base.OnEnter();
            currentPassengerBody = base.vehicleSeat.currentPassengerBody;
            HelicopterExit.onEnter?.Invoke(this, (base.vehicleSeat != null) ? currentPassengerBody : null);
            // Buff removal and ejection happen only on the server.
            if (NetworkServer.active && currentPassengerBody)
            {
                currentPassengerBody.RemoveBuff(Buffs.introStateBuff);
                base.vehicleSeat.EjectPassenger(currentPassengerBody.gameObject);
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The server leaves once the seat or its passenger is gone.
            if (NetworkServer.active && (!base.vehicleSeat || !base.vehicleSeat.currentPassengerBody))
            {
                outer.SetNextStateToMain();
            }
        }
    }
    internal class HelicopterIdle : SurvivorPodBaseState
    {
        /// <summary>
        /// Measured against fixedAge: the camera tracks the model for 3.5 s, and exit opens after
        /// 3.5 + 0.5 = 4 s.
        /// </summary>
        private float timeBeforeCameraMove = 3.5f;
        private float timeBeforeAllowedExit = 0.5f;
        /// <summary>
        /// SmoothDamp state carried between ticks; resetting it would make the camera jump in
        /// speed.
        /// </summary>
        private Vector3 velocity = Vector3.zero;
        private float positionMovetime = 1f;
        private float rotationDelta = 80f;

        private ChildLocator childLocator;

        public override void OnEnter()
        {
            base.OnEnter();

            // Registered here and removed in OnExit, so the handler only acts while this state is
            // current.
            base.vehicleSeat.handleVehicleExitRequestServer.AddCallback(HandleVehicleExitRequest);

            childLocator = base.survivorPodController?.gameObject.GetComponent<ChildLocator>();

            CharacterBody character = base.vehicleSeat?.currentPassengerBody;
            if (character)
            {
                // Forces the first EntityStateMachine on the body into GenericCharacterMain, so
                // this depends on that machine being listed first.
                EntityStateMachine[] stateMachinesMain = character.GetComponents<EntityStateMachine>();
                if (stateMachinesMain.Length > 0)
                {
                    stateMachinesMain[0].SetState(new EntityStates.GenericCharacterMain());
                }
                character.AddBuff(Buffs.introStateBuff);

                if (Constants.Misc.invincibilityDuringSpawn)
                {
                    character.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
                }

                GenericSkill special = character.skillLocator.special;
                if (special != null)
                {
                    special.stock = special.maxStock;
                }
            }
        }

        public override void FixedUpdate()
        {
            // With no passenger, this returns before base.FixedUpdate, so the base pod logic does
            // not run that tick.
            if (base.vehicleSeat.currentPassengerBody == null)
            {
                return;
            }

            if(base.fixedAge > timeBeforeCameraMove + timeBeforeAllowedExit)
            {
                survivorPodController.exitAllowed = true;
            }

            MoveCamera();
            base.FixedUpdate();
        }

        private void MoveCamera()
        {
            // After 3.5 s, the camera bone moves toward CameraEnd with a 1 s smooth time and turns
            // at most 80 degrees per second. Before that, it stays in place and faces the M4A1
            // child each tick.
            if (base.fixedAge > timeBeforeCameraMove && survivorPodController)
            {
                Transform newCamera = childLocator.FindChild("CameraEnd").transform;
                survivorPodController.cameraBone.transform.position = Vector3.SmoothDamp(survivorPodController.cameraBone.transform.position, newCamera.position, ref velocity, positionMovetime);
                survivorPodController.cameraBone.transform.rotation = Quaternion.RotateTowards(survivorPodController.cameraBone.transform.rotation, newCamera.rotation, rotationDelta * Time.deltaTime);
            }
            else
            {
                Transform m4A1 = childLocator.FindChild("M4A1").transform;
                Vector3 directionToM4A1 = m4A1.position - survivorPodController.cameraBone.transform.position;
                directionToM4A1 /= directionToM4A1.magnitude; // manual Vector3.Normalize for perf lol
                survivorPodController.cameraBone.transform.rotation = Quaternion.LookRotation(directionToM4A1);
            }
        }

        /// <summary>
        /// Removes hidden invincibility whenever the passenger has it, whatever added it. It then
        /// closes exit and queues HelicopterExit, and setting result to true marks the request as
        /// handled.
        /// </summary>
        private void HandleVehicleExitRequest(GameObject gameObject, ref bool? result)
        {
            if (base.vehicleSeat?.currentPassengerBody)
            {
                CharacterBody passengerBody = base.vehicleSeat.currentPassengerBody;
                if (passengerBody.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
                {
                    base.vehicleSeat.currentPassengerBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
                }
            }

            survivorPodController.exitAllowed = false;
            outer.SetNextState(new HelicopterExit());
            result = true;
        }

        public override void OnExit()
        {
            base.vehicleSeat.handleVehicleExitRequestServer.RemoveCallback(HandleVehicleExitRequest);
            survivorPodController.exitAllowed = false;
        }
    }

    [RequireComponent(typeof(NetworkTransform))]
    internal class HelicopterMovementComponent : MonoBehaviour
    {
        /// <summary>
        /// The helicopter starts 80 units behind and 40 above the model and settles 10 units above
        /// it.
        /// </summary>
        float startHorizontalOffset = 80f;
        float startVerticalOffset = 40f;
        float helicopterHeightAboveGround = 10;
        /// <summary>
        /// Initial SmoothDamp velocity of 60 on each axis, so the descent starts already moving.
        /// </summary>
        Vector3 velocity = Vector3.one * 60;

        float soundFadeoutTime = 10;
        float soundFadeoutTimer = 0;

        /// <summary>
        /// Acceleration is added per second, but speed is added to the position once per fixed
        /// tick, so speed is in units per tick: after 10 s the horizontal speed is 1 unit per tick,
        /// and it hits 40 only after 400 s.
        /// </summary>
        float helicopterHorizontalAcceleration = 0.1f; // per second
        float helicopterHorizontalMoveSpeedCurrent = 0;
        float helicopterHorizontalMaxMoveSpeed = 40;

        float helicopterVerticalAcceleration = 0.08f; // per second
        float helicopterVerticalMoveSpeedCurrent = 0;
        float helicopterVerticalMaxMoveSpeed = 30;

        /// <summary>
        /// Degrees per second for each rotor.
        /// </summary>
        float rotorSpeed = 1080;
        float rotorBackSpeed = 1080;

        ChildLocator childLocator;
        VehicleSeat vehicleSeat;
        ModelLocator modelLocator;

        Transform helicopterObject;

        uint loopSound;

        Vector3 dropoffPoint;
        Vector3 rotorOriginalAngles;
        Vector3 rotorBackOriginalAngles;
        float rotorRotation = 0;
        float rotorBackRotation = 0;


        private void Start()
        {
            childLocator = base.gameObject.GetComponent<ChildLocator>();
            vehicleSeat = base.gameObject.GetComponent<VehicleSeat>();
            modelLocator = base.gameObject.GetComponent<ModelLocator>();

            // Playing ID kept so the loop can be stopped on disable or when the fade ends.
            loopSound = Util.PlaySound("m4a1_helicopter", base.gameObject);

            Vector3 heightVerticalOffsetVector = new Vector3(0, helicopterHeightAboveGround, 0);

            // The drop-off point is fixed once at Start, 10 units above the model.
            dropoffPoint = modelLocator.modelTransform.position + heightVerticalOffsetVector;

            // Raises the CameraForward child by the same 10 units as the drop-off point.
            childLocator.FindChild("CameraForward").transform.position += heightVerticalOffsetVector;

            helicopterObject = childLocator.FindChild("HelicopterObject");
            // Starts 80 units behind and 40 units above the model: the vertical offset is
            // subtracted inside the difference, so it raises the helicopter.
            helicopterObject.position -= modelLocator.modelTransform.forward * startHorizontalOffset
                - new Vector3(0, startVerticalOffset, 0);

            rotorOriginalAngles = childLocator.FindChild("HelicopterRotor").localEulerAngles;
            rotorBackOriginalAngles = childLocator.FindChild("HelicopterRotorBack").localEulerAngles;
        }

        private void FixedUpdate()
        {
            MoveRotors();
            MoveHelicopter();
            ModifySound();
        }

        private void OnDisable()
        {
            AkSoundEngine.StopPlayingID(loopSound);
        }

        private void MoveRotors()
        {
            Transform rotor = childLocator.FindChild("HelicopterRotor");
            rotorRotation += rotorSpeed * Time.deltaTime;
            // The main rotor spins about local Y and the tail rotor about local Z, keeping their
            // other starting angles.
            rotor.localRotation = Quaternion.Euler(rotorOriginalAngles.x, rotorRotation, rotorOriginalAngles.z);

            rotorBackRotation += rotorBackSpeed * Time.deltaTime;
            Transform rotorBack = childLocator.FindChild("HelicopterRotorBack");
            rotorBack.localRotation = Quaternion.Euler(rotorBackOriginalAngles.x, rotorBackOriginalAngles.y, rotorBackRotation);
        }

        private void MoveHelicopter()
        {
            // While seated, the helicopter eases toward the drop-off point with a 1 s smooth time
            // and does nothing else.
            if(vehicleSeat.hasPassenger)
            {
                helicopterObject.position = Vector3.SmoothDamp(helicopterObject.position, dropoffPoint, ref velocity, 1);
                return;
            }

            // After the passenger leaves, this hides the M4A1 child again on every tick.
            vehicleSeat.gameObject.GetComponent<ChildLocator>().FindChild("M4A1").gameObject.SetActive(false);

            helicopterHorizontalMoveSpeedCurrent = System.Math.Min(helicopterHorizontalMoveSpeedCurrent + helicopterHorizontalAcceleration * Time.deltaTime
                , helicopterHorizontalMaxMoveSpeed);
            helicopterVerticalMoveSpeedCurrent = System.Math.Min(helicopterVerticalMoveSpeedCurrent + helicopterVerticalAcceleration * Time.deltaTime
                , helicopterVerticalMaxMoveSpeed);

            helicopterObject.position += modelLocator.modelTransform.forward * helicopterHorizontalMoveSpeedCurrent
                + new Vector3(0, helicopterVerticalMoveSpeedCurrent, 0);
        }

        private void ModifySound()
        {
            if (!vehicleSeat.hasPassenger)
                soundFadeoutTimer += Time.deltaTime;

            // Volume falls linearly from 100 to 0 over 10 s after the passenger leaves, e.g. 2.5 s
            // gives 75. The stop call repeats each tick once the ratio passes 1.
            AkSoundEngine.SetRTPCValue("HelicopterVolume", 100 * System.Math.Max(1.0f - soundFadeoutTimer / soundFadeoutTime, 0), gameObject);
            if(soundFadeoutTimer / soundFadeoutTime > 1)
            {
                AkSoundEngine.StopPlayingID(loopSound);
            }
        }
    }
}
