/*
 * Reports whether optional companion plugins are loaded. Each property checks the loader's plugin
 * table by identifier every time it is read.
 */
using BepInEx.Bootstrap;

namespace M4A1Mod.Survivors.M4A1.Utils;

internal static class PluginAvailability
{
    public static bool CustomEmotesAPI => Chainloader.PluginInfos.ContainsKey("com.weliveinasociety.CustomEmotesAPI");

    public static bool AncientScepter => Chainloader.PluginInfos.ContainsKey("com.DestroyedClone.AncientScepter");

    public static bool RiskOfOptions => Chainloader.PluginInfos.ContainsKey("com.rune580.riskofoptions");
}
