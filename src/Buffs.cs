/*
 * Builds and registers the survivor's buff definitions once, in a static constructor, and exposes
 * them as static fields for other code to apply or check. Each buff goes through
 * Modules.Content.CreateAndAddBuff with a name, a sprite from the shared asset bundle, a tint and
 * two flags. The two equipment buffs share a naming helper.
 */
using RoR2;
using M4A1Mod.Modules;
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1
{
    public static class Buffs
    {
        public static BuffDef introStateBuff;
        public static BuffDef particleCannonBuff;
        public static BuffDef minigunBuff;
        public static BuffDef dummyLinkSpawnCooldown;
        public static BuffDef smokeGrenadeBuff;
        public static BuffDef smokeGrenadeDebuff;
        public static BuffDef respawnSicknessDebuff;

        /// <summary>
        /// Runs on the first access to any field of this class and reads Assets.assetBundle, so the
        /// bundle has to be loaded before that first access.
        /// </summary>
        static Buffs()
        {
            MakeEquipBuff("ParticleCannon", out particleCannonBuff);
            MakeEquipBuff("Minigun", out minigunBuff);

            //#####################################
            // BUFFS
            introStateBuff = Modules.Content.CreateAndAddBuff("M4A1IntroStateBuff",
                Assets.assetBundle.LoadAsset<Sprite>("dummyLink"),
                Color.clear,
                false, false);

            smokeGrenadeBuff = Modules.Content.CreateAndAddBuff("M4A1SmokeGrenadeBuff",
                Assets.assetBundle.LoadAsset<Sprite>("grenadeSmoke"),
                Color.white,
                false, false);

            smokeGrenadeDebuff = Modules.Content.CreateAndAddBuff("M4A1SmokeGrenadeDebuff",
                Assets.assetBundle.LoadAsset<Sprite>("grenadeSmoke"),
                new Color(110, 0, 0),
                false, false);

            // Unlike the buffs above, this one and the spawn cooldown below pass true as the last
            // flag.
            respawnSicknessDebuff = Modules.Content.CreateAndAddBuff("M4A1RespawnSicknessDebuff",
                Assets.assetBundle.LoadAsset<Sprite>("respawnSickness"),
                Color.white,
                false, true);

            dummyLinkSpawnCooldown = Modules.Content.CreateAndAddBuff("M4A1dummyLinkSpawnCooldown",
                Assets.assetBundle.LoadAsset<Sprite>("dummyLink"),
                new Color(110, 0, 0),
                false, true);
        }

        private static void MakeEquipBuff(string name, out BuffDef buffDef)
        {
            // Buff name and sprite follow one pattern, so "Minigun" gives the buff
            // "M4A1EquipMinigunBuff" with the sprite "equipMinigun".
            buffDef = Modules.Content.CreateAndAddBuff("M4A1Equip" + name + "Buff",
                Assets.assetBundle.LoadAsset<Sprite>("equip" + name),
                Color.white,
                false, false);
        }
    }
}
