using BepInEx;
using M4A1Mod.Survivors.M4A1;
using M4A1Mod.Survivors.M4A1.Networking;
using R2API.Networking;

namespace M4A1Mod
{
    /// <summary>
    /// The mod loader's entry point: BepInEx finds this class by its attribute and Unity calls
    /// Awake, which builds the survivor and hands its content to the game.
    /// </summary>
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.rune580.riskofoptions", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("com.weliveinasociety.CustomEmotesAPI", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("com.DestroyedClone.AncientScepter", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInPlugin(GUID, MODNAME, VERSION)]
    public class M4A1Plugin : BaseUnityPlugin
    {
        public const string GUID = "com.Torvifen.M4A1";
        public const string MODNAME = "M4A1";
        public const string VERSION = "1.0.0";

        /// <summary>
        /// Set first in Awake; Modules.Config reads this instance's Config when it is first used.
        /// </summary>
        public static M4A1Plugin instance;

        private void Awake()
        {
            instance = this;

            new M4A1Survivor().Initialize();

            NetworkingAPI.RegisterMessageType<PlaySoundNetworkRequest>();

            new Modules.ContentPacks().Initialize();
        }
    }
}
