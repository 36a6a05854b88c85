using EntityStates;
using M4A1Mod.Modules;
using M4A1Mod.Survivors.M4A1.SkillStates.Grenades;
using M4A1Mod.Survivors.M4A1.SkillStates.Helicopter;
using M4A1Mod.Survivors.M4A1.SkillStates.Weapon;
using M4A1Mod.Survivors.M4A1.SkillStates.SpawnDummyLink;
using M4A1Mod.Survivors.M4A1.SkillStates.Weapon.Minigun;
using M4A1Mod.Survivors.M4A1.SkillStates.Equip;

namespace M4A1Mod.Survivors.M4A1
{
    /// <summary>
    /// Every entity state a skill or another state can enter must be registered here. A state type
    /// that is not registered cannot be resolved from its serialized type.
    /// </summary>
    public static class States
    {
        /// <summary>
        /// Fire, Revved, Winddown and the two helicopter states are registered even though no
        /// SkillDef above activates them directly.
        /// </summary>
        public static void Init()
        {
            // Weapon
            Content.AddEntityState(typeof(AssaultRifle));
            Content.AddEntityState(typeof(Shotgun));
            // Written with the full namespace because Weapon and Equip both define ParticleCannon,
            // and Minigun exists as both a type and a namespace. A short name here would be
            // ambiguous.
            Content.AddEntityState(typeof(M4A1Mod.Survivors.M4A1.SkillStates.Weapon.ParticleCannon));
            Content.AddEntityState(typeof(Windup));
            Content.AddEntityState(typeof(Fire));
            Content.AddEntityState(typeof(Revved));
            Content.AddEntityState(typeof(Winddown));

            // Grenades
            Content.AddEntityState(typeof(ThrowStun));
            Content.AddEntityState(typeof(ThrowSmoke));
            Content.AddEntityState(typeof(ThrowExplosive));
            Content.AddEntityState(typeof(ThrowIncendiary));

            // Equip
            Content.AddEntityState(typeof(M4A1Mod.Survivors.M4A1.SkillStates.Equip.ParticleCannon)); // Calling Equip.ParticleCannon over and over gets messy
            Content.AddEntityState(typeof(M4A1Mod.Survivors.M4A1.SkillStates.Equip.Minigun));

            // Dummy Link
            Content.AddEntityState(typeof(Default));
            Content.AddEntityState(typeof(Scepter));

            // Helicopter
            Content.AddEntityState(typeof(HelicopterExit));
            Content.AddEntityState(typeof(HelicopterIdle));
        }
    }
}
