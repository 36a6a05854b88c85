/*
 * Gathers the sound names for death and the dummy link spawn, stored as static strings instead of
 * constants.
 */
namespace M4A1Mod.Survivors.M4A1.Content
{
    static class Sound
    {
        public static string Death = "m4a1_quote_true_death";
        public static string SpawnDummyLink = "m4a1_spawn_dummy_link";
        public static string SpawnDummyLinkMuzzle = "m4a1_spawn_dummy_link_muzzle";
    }
}
