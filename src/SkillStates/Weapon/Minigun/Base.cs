/*
 * Provides the shared base for the minigun skill states. Each subclass implements MinigunUpdate,
 * which is handed the current primary-fire and sprint button states every fixed tick. If soundName
 * is set, the sound starts on entry, and its playing id is stopped on exit. Helpers clamp attack
 * speed and toggle the barrel-spin component on the model.
 */
using M4A1Mod.Survivors.M4A1.Components;
using System;
using EntityStates;

namespace M4A1Mod.Survivors.M4A1.SkillStates.Weapon.Minigun;

internal abstract class Base : BaseSkillState
{
    public string soundName;
    public uint? soundId;

    public override void OnEnter()
    {
        base.OnEnter();

        // Subclasses must set soundName before base.OnEnter runs. Otherwise no sound plays,
        // soundId stays null, and OnExit has nothing to stop.
        if (soundName != null)
            soundId = RoR2.Util.PlaySound(soundName, gameObject);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        MinigunUpdate(inputBank.skill1.down, inputBank.sprint.down);
    }
    
    public abstract void MinigunUpdate(bool fireDown, bool sprintDown);

    public override void OnExit()
    {
        base.OnExit();

        if (soundId.HasValue)
            AkSoundEngine.StopPlayingID(soundId.Value);
    }

    public override InterruptPriority GetMinimumInterruptPriority()
    {
        return InterruptPriority.PrioritySkill;
    }

    /// <summary>
    /// Attack speed below 1 is treated as 1: a slowed body at 0.5 still spins up at the normal
    /// rate, while 2.0 passes through.
    /// </summary>
    protected float GetAttackSpeed()
    {
        return MathF.Max(1f, attackSpeedStat);
    }

    protected void ToggleMinigunBarrelRotation()
    {
        // Does nothing when there is no model transform, or when the "Minigun Barrel" child or its
        // rotator is not found.
        var barrel = modelLocator?.modelTransform
            ?.GetComponent<ChildLocator>().FindChildGameObject("Minigun Barrel")
            ?.GetComponent<M4A1MinigunRotator>();
        barrel?.ToggleRotation();
    }
}
