/*
 * Exposes the item and equipment filter settings as strings, re-read on every access through
 * Entry.get<string>.
 */
using R2API;
using UnityEngine;
using RoR2;

namespace M4A1Mod.Survivors.M4A1.Constants.DummyLink
{
    class InventoryFilter
    {
        public static string items => Config.Entry.get<string>(Config.DummyLink.InventoryFilter.items);
        public static string equipment => Config.Entry.get<string>(Config.DummyLink.InventoryFilter.equipments);
    }
}
