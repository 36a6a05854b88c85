/*
 * Static helpers shared by the survivor's skills. One group tests whether a body or master is
 * player-controlled. Another walks the minion group to find living clones of the same body type,
 * directly or through nested links, and can reassign their leader, cull the extras, or copy the
 * owner's skills onto them. The rest read comma-separated item and equipment blacklists from
 * configuration. They also swap the primary skill for a power weapon and send a sound to clients.
 * Finally, they turn a fractional stock count into whole charges plus recharge progress.
 */
using System.Collections.Generic;
using System.Linq;
using M4A1Mod.Survivors.M4A1.Components;
using M4A1Mod.Survivors.M4A1.Networking;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Skills;
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Utils;

public static class M4A1
{
    public static bool isPlayer(CharacterBody characterBody)
    {
        if (characterBody == null) return false;
        return isPlayer(characterBody.master);
    }

    /// <summary>
    /// A master counts as a player only when it carries a PlayerCharacterMasterController. Null or
    /// AI-only masters return false.
    /// </summary>
    public static bool isPlayer(CharacterMaster characterMaster)
    {
        if (characterMaster == null) return false;
        return characterMaster.GetComponent<PlayerCharacterMasterController>() != null;
    }

    public static CharacterMaster GetSomeChildDummyLink(CharacterBody mainBody)
    {
        var links = GetChildDummyLinks(mainBody);
        // Random.Range with integers excludes the upper bound, so any index from 0 to Count-1 can
        // be picked. An empty list returns null.
        return links.Count == 0 ? null : links[UnityEngine.Random.Range(0, links.Count)];
    }

    /// <summary>
    /// Returns the direct links of one body. These are living minions owned by its master whose
    /// body shares mainBody's bodyIndex. Minions with no master, no body or no live health
    /// component are skipped. The list is empty when mainBody or its master is missing.
    /// </summary>
    public static List<CharacterMaster> GetChildDummyLinks(CharacterBody mainBody)
    {
        var links = new List<CharacterMaster>();

        if (!mainBody || !mainBody.master)
        {
            Log.DebugConditional("M4A1 mainBody, mainBody's master, or mainBody's master netId is invalid!", Log.DebugLevel.Spammy);
            return links;
        }

        Log.DebugConditional("Finding minion group...", Log.DebugLevel.ReallySpammy);
        // Minion groups are looked up by the owner master's network id, so only minions registered
        // under this master are found.
        var minionGroup = MinionOwnership.MinionGroup.FindGroup(mainBody.master.netId);
        if (minionGroup != null && minionGroup.members != null)
        {
            Log.DebugConditional("Does minionGroup members exist??", Log.DebugLevel.Spammy);
            foreach (var minion in minionGroup.members)
            {
                Log.DebugConditional("test minion null or character mter", Log.DebugLevel.Spammy);
                if (minion == null || minion.GetComponent<CharacterMaster>() == null) continue;

                Log.DebugConditional("test minion master getting component", Log.DebugLevel.Spammy);
                var master = minion.GetComponent<CharacterMaster>();
                if (master.GetBody() == null) continue;

                Log.DebugConditional("test minion body", Log.DebugLevel.Spammy);
                var body = master.GetBody();

                Log.DebugConditional("test health component and body index", Log.DebugLevel.Spammy);
                if (body.healthComponent && body.healthComponent.alive && body && body.bodyIndex == mainBody.bodyIndex)
                {
                    links.Add(master);
                }
            }
        }

        return links;
    }

    /// <summary>
    /// Collects every link below mainBody, including links owned by links. It walks depth-first
    /// with the list used as a stack: each popped master is recorded, and its own children are
    /// pushed. The result is empty if mainBody has no direct links.
    /// </summary>
    public static List<CharacterMaster> GetAllDummyLinks(CharacterBody mainBody)
    {
        var allLinks = new List<CharacterMaster>();
        var pending = GetChildDummyLinks(mainBody);

        while (pending.Count > 0)
        {
            var master = pending.Last();
            pending.RemoveAt(pending.Count - 1);
            allLinks.Add(master);

            foreach (var child in GetChildDummyLinks(master.GetBody()))
            {
                pending.Add(child);
            }
        }

        return allLinks;
    }

    public static CharacterMaster GetDummyLinkOwner(CharacterMaster dummyLinkMaster)
    {
        if (dummyLinkMaster == null) return null;
        return dummyLinkMaster.minionOwnership?.ownerMaster;
    }

    /// <summary>
    /// Only the first maximumDeployed direct links, in minion-group order, keep following mainBody.
    /// Each later one is killed through its death behavior. With a maximum of 2 and 3 links, the
    /// third dies.
    /// </summary>
    public static void ReassignDummyLinks(CharacterBody mainBody)
    {
        var links = GetChildDummyLinks(mainBody);

        for (var index = 0; index < links.Count; index++)
        {
            var master = links[index];
            if (index < M4A1Mod.Survivors.M4A1.Constants.DummyLink.Skill.maximumDeployed)
            {
                // All three leader fields are pointed at mainBody so the AI follows and protects
                // the same body.
                master.gameObject.GetComponent<BaseAI>().leader.gameObject = mainBody.gameObject;
                master.gameObject.GetComponent<BaseAI>().leader.characterBody = mainBody;
                master.gameObject.GetComponent<BaseAI>().leader.healthComponent = mainBody.healthComponent;
            }
            else
            {
                master.GetBody().GetComponent<CharacterDeathBehavior>().OnDeath();
            }
        }
    }

    /// <summary>
    /// Copies skills from the child's owner master. It does nothing when the child has no owner.
    /// </summary>
    public static void ResyncDummySkills(CharacterMaster child)
    {
        var owner = GetDummyLinkOwner(child);
        if (owner != null)
        {
            ResyncDummySkills(child, owner);
        }
    }

    /// <summary>
    /// Copies each base skill slot from parent to child. A slot is skipped when either side lacks
    /// it or the parent's slot has no base skill, so a missing slot leaves the child's existing
    /// skill in place.
    /// </summary>
    public static void ResyncDummySkills(CharacterMaster child, CharacterMaster parent)
    {
        var parentBody = parent?.GetBody();
        var parentSkills = parentBody?.skillLocator;
        if (parentSkills == null) return;

        var primary = parentSkills.primary?.baseSkill;
        var secondary = parentSkills.secondary?.baseSkill;
        var utility = parentSkills.utility?.baseSkill;
        var special = parentSkills.special?.baseSkill;

        var childSkills = child.GetBody()?.skillLocator;
        if (childSkills != null)
        {
            if (primary && childSkills.primary) childSkills.primary.SetBaseSkill(primary);
            if (secondary && childSkills.secondary) childSkills.secondary.SetBaseSkill(secondary);
            if (utility && childSkills.utility) childSkills.utility.SetBaseSkill(utility);
            if (special && childSkills.special) childSkills.special.SetBaseSkill(special);
        }
    }

    public static List<ItemIndex> GetBlacklistedItems()
    {
        var items = new List<ItemIndex>();
        // Every comma-separated entry is looked up by name in the item catalog. Entries that do
        // not match a known item are dropped without error.
        foreach (var name in M4A1Mod.Survivors.M4A1.Constants.DummyLink.InventoryFilter.items.Split(',', System.StringSplitOptions.None))
        {
            var itemIndex = ItemCatalog.FindItemIndex(name);
            if (itemIndex != ItemIndex.None)
            {
                items.Add(itemIndex);
            }
        }

        return items;
    }

    /// <summary>
    /// Rebuilds the blacklist on every call, so configuration changes are picked up without
    /// caching.
    /// </summary>
    public static bool IsBlacklistedItem(ItemIndex itemIndex)
    {
        return GetBlacklistedItems().Contains(itemIndex);
    }

    public static List<EquipmentIndex> GetBlacklistedEquipment()
    {
        var equipment = new List<EquipmentIndex>();
        // Works like the item blacklist, but against the equipment catalog.
        foreach (var name in M4A1Mod.Survivors.M4A1.Constants.DummyLink.InventoryFilter.equipment.Split(',', System.StringSplitOptions.None))
        {
            var equipmentIndex = EquipmentCatalog.FindEquipmentIndex(name);
            if (equipmentIndex != EquipmentIndex.None)
            {
                equipment.Add(equipmentIndex);
            }
        }

        return equipment;
    }

    public static bool IsBlacklistedEquipment(EquipmentIndex equipmentIndex)
    {
        return GetBlacklistedEquipment().Contains(equipmentIndex);
    }

    /// <summary>
    /// Turns the power weapon on or off as a Replacement override on the primary skill slot.
    /// Nothing happens without a body, model locator and model transform. The override is set only
    /// if the primary is not already the power weapon, and removed only if it is, so repeat calls
    /// change nothing. Weapon visibility is refreshed on every call. The equip sound is sent to
    /// clients only when the skill actually changed.
    /// </summary>
    public static void TogglePowerWeaponMode(CharacterBody body, SkillDef powerWeapon, bool active)
    {
        if (!(body && body.modelLocator) || !body.modelLocator.modelTransform) return;

        Log.DebugConditional(powerWeapon.skillName + " toggled: " + (active ? "yes" : "no"), Log.DebugLevel.Spammy);

        var changed = false;
        if (active)
        {
            if (body.skillLocator.primary.skillDef.skillIndex != powerWeapon.skillIndex)
            {
                changed = true;
                body.skillLocator.primary.SetSkillOverride(body, powerWeapon, GenericSkill.SkillOverridePriority.Replacement);
            }
        }
        else
        {
            if (body.skillLocator.primary.skillDef.skillIndex == powerWeapon.skillIndex)
            {
                changed = true;
                body.skillLocator.primary.UnsetSkillOverride(body, powerWeapon, GenericSkill.SkillOverridePriority.Replacement);
            }
        }

        body.gameObject.GetComponent<M4A1WeaponVisibility>()?.UpdateBody(body);

        if (changed)
        {
            new PlaySoundNetworkRequest(body.netId, "m4a1_equip_particle_cannon").Send(NetworkDestination.Clients);
        }
    }

    /// <summary>
    /// Applies only when the special slot holds either dummy-link spawn skill. The whole part of
    /// value becomes the stock, and the fraction becomes recharge progress. For example, 2.25 with
    /// a 20-second interval gives 2 stocks and 5 seconds already recharged.
    /// </summary>
    public static void SetDummyLinkStocks(CharacterBody body, float value)
    {
        var special = body.skillLocator?.special;
        var skillIndex = special?.skillDef?.skillIndex;

        if (skillIndex == SkillDefs.dummyLinkSpawn.skillIndex ||
            skillIndex == SkillDefs.dummyLinkSpawnScepter.skillIndex)
        {
            var stock = Mathf.FloorToInt(value);
            special.stock = stock;
            special.rechargeStopwatch = special.finalRechargeInterval * (value - stock);
        }
    }
}
