using M4A1Mod.Modules.Characters;
using RoR2;
using System.Collections.Generic;

namespace M4A1Mod.Survivors.M4A1
{
    /// <summary>
    /// M4A1's item display rules. None are known yet, so items show nothing on her model.
    /// </summary>
    public class ItemDisplays : ItemDisplaysBase
    {
        protected override void SetItemDisplayRules(List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules)
        {
        }
    }
}
