/*
 * Exposes the dummy-link respawn timings as floats, read from config on each access with
 * Entry.get<float> and returned unchanged.
 */
using R2API;
using UnityEngine;
using RoR2;

namespace M4A1Mod.Survivors.M4A1.Constants.DummyLink
{
    static class Passive
    {
        public static float respawnInvincibilityTime => Config.Entry.get<float>(Config.DummyLink.Passive.respawnInvincibilityTime);
        public static float respawnSicknessTime => Config.Entry.get<float>(Config.DummyLink.Passive.respawnSicknessTime);
    }
}
