/*
 * Registers each entity state type the survivor's skills and helicopter use with Modules.Content,
 * one call per type, grouped by weapon, grenade, equip, dummy link and helicopter.
 */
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
    public static class States
    {
        public static void Init()
        {
            // Weapon
            Modules.Content.AddEntityState(typeof(AssaultRifle));
            Modules.Content.AddEntityState(typeof(Shotgun));
            // The name is fully qualified because both the Weapon and Equip namespaces are
            // imported and each has a ParticleCannon type, so the short name would be ambiguous.
            Modules.Content.AddEntityState(typeof(M4A1Mod.Survivors.M4A1.SkillStates.Weapon.ParticleCannon));
            // Windup is the minigun skill's entry state in SkillDefs; Fire, Revved and Winddown
            // come from the same Minigun namespace.
            Modules.Content.AddEntityState(typeof(Windup));
            Modules.Content.AddEntityState(typeof(Fire));
            Modules.Content.AddEntityState(typeof(Revved));
            Modules.Content.AddEntityState(typeof(Winddown));

            // Grenades
            Modules.Content.AddEntityState(typeof(ThrowStun));
            Modules.Content.AddEntityState(typeof(ThrowSmoke));
            Modules.Content.AddEntityState(typeof(ThrowExplosive));
            Modules.Content.AddEntityState(typeof(ThrowIncendiary));

            // Equip
            Modules.Content.AddEntityState(typeof(M4A1Mod.Survivors.M4A1.SkillStates.Equip.ParticleCannon)); // Calling Equip.ParticleCannon over and over gets messy
            // This type is qualified the same way to pick the Equip type.
            Modules.Content.AddEntityState(typeof(M4A1Mod.Survivors.M4A1.SkillStates.Equip.Minigun));

            // Dummy Link
            Modules.Content.AddEntityState(typeof(Default));
            Modules.Content.AddEntityState(typeof(Scepter));

            // Helicopter
            Modules.Content.AddEntityState(typeof(HelicopterExit));
            Modules.Content.AddEntityState(typeof(HelicopterIdle));
        }
    }
}
