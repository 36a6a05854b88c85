/*
 * Exposes the dummy-link bool toggles as read-only properties. Each access calls Entry.get<bool>
 * on the matching entry, so it returns the current setting and throws InvalidCastException if that
 * entry is not a bool.
 */
using R2API;
using UnityEngine;
using RoR2;

namespace M4A1Mod.Survivors.M4A1.Constants.DummyLink
{
    class Dummy
    {
        public static bool autoEquipmentUsage => Config.Entry.get<bool>(Config.DummyLink.Dummy.autoEquipmentUsage);
        public static bool copyPowerWeaponUsage => Config.Entry.get<bool>(Config.DummyLink.Dummy.copyPowerWeaponUsage);
        public static bool keepUpdatingInventory => Config.Entry.get<bool>(Config.DummyLink.Dummy.keepUpdatingInventory);
        public static bool teleportOnTeleporterStart => Config.Entry.get<bool>(Config.DummyLink.Dummy.teleportOnTeleporterStart);
    }
}
