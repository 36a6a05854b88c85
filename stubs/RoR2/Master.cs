// Stand-in for the game's masters (RoR2): CharacterMaster spawning and respawning its body and
// keeping minions and deployables, PlayerCharacterMasterController, MinionOwnership with its groups,
// and Inventory with permanent and temporary item stacks.
using System;
using System.Collections.Generic;
using System.Linq;
using R2API;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum DeployableSlot { EngiMine, EngiTurret }

    public class Deployable : MonoBehaviour
    {
        public CharacterMaster ownerMaster;
    }

    /// <summary>The local player's controls: what the host holds down is pushed into the body's input
    /// bank every step, as the game does with the player's input.</summary>
    public class PlayerCharacterMasterController : MonoBehaviour
    {
        /// <summary>
        /// These buttons are plain fields set from outside here. The game reads them from the local
        /// user's input each frame.
        /// </summary>
        public bool primary, secondary, utility, special, sprint, jump;
        /// <summary>The chosen variant per slot, given to each body this master spawns.</summary>
        public readonly Dictionary<SkillSlot, int> loadout = new Dictionary<SkillSlot, int>();
        public Vector3 aimDirection = Vector3.forward;

        void FixedUpdate()
        {
            var body = GetComponent<CharacterMaster>().GetBody();
            var bank = body ? body.inputBank : null;
            if (!bank) return;
            bank.skill1.PushState(primary);
            bank.skill2.PushState(secondary);
            bank.skill3.PushState(utility);
            bank.skill4.PushState(special);
            bank.sprint.PushState(sprint);
            bank.jump.PushState(jump);
            bank.aimDirection = aimDirection;
        }
    }

    public class CharacterMaster : NetworkBehaviour
    {
        static readonly List<CharacterMaster> instances = new List<CharacterMaster>();
        public static IReadOnlyList<CharacterMaster> readOnlyInstancesList => instances;

        public GameObject bodyPrefab;
        public TeamIndex teamIndex = TeamIndex.Monster;
        public bool preventGameOver;
        CharacterBody body;
        readonly List<(Deployable deployable, DeployableSlot slot)> deployables = new List<(Deployable, DeployableSlot)>();

        public Inventory inventory => GetComponent<Inventory>();
        public MinionOwnership minionOwnership => GetComponent<MinionOwnership>() ?? gameObject.AddComponent<MinionOwnership>();

        void OnEnable() => instances.Add(this);
        void OnDisable() => instances.Remove(this);

        public CharacterBody GetBody() => body ? body : null;
        public GameObject GetBodyObject() => body ? body.gameObject : null;

        /// <summary>Creates this master's body from bodyPrefab at the point.</summary>
        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            var obj = Instantiate(bodyPrefab, position, rotation);
            body = obj.GetComponent<CharacterBody>();
            lostBodyToDeath = false;
            body.master = this;
            var team = obj.GetComponent<TeamComponent>();
            if (team) team.teamIndex = teamIndex;
            body.RecalculateStats();
            var player = GetComponent<PlayerCharacterMasterController>();
            if (player)
            {
                foreach (var choice in player.loadout)
                {
                    var skill = body.skillLocator.GetSkill(choice.Key);
                    skill.SetBaseSkill(skill.skillFamily.variants[choice.Value].skillDef);
                }
                AchievementManager.LocalBodyChanged(body);
            }
            return body;
        }

        public CharacterBody Respawn(Vector3 footPosition, Quaternion rotation, bool wasRevivedMidStage = false)
        {
            if (body) Destroy(body.gameObject);
            body = null;
            return SpawnBody(footPosition, rotation);
        }

        static readonly On.RoR2.CharacterMaster.orig_OnBodyDeath onBodyDeath = (self, b) => self.HandleBodyDeath(b);
        static readonly On.RoR2.CharacterMaster.orig_RespawnExtraLife respawnExtraLife = self => self.DoRespawnExtraLife();
        static readonly On.RoR2.CharacterMaster.orig_RespawnExtraLifeShrine respawnExtraLifeShrine = self => self.DoRespawnExtraLife();
        static readonly On.RoR2.CharacterMaster.orig_AddDeployable addDeployable = (self, d, s) => self.DoAddDeployable(d, s);

        public void OnBodyDeath(CharacterBody deadBody) => On.HookEndpoints.Chain<On.RoR2.CharacterMaster.hook_OnBodyDeath, On.RoR2.CharacterMaster.orig_OnBodyDeath>(onBodyDeath)(this, deadBody);
        public void RespawnExtraLife() => On.HookEndpoints.Chain<On.RoR2.CharacterMaster.hook_RespawnExtraLife, On.RoR2.CharacterMaster.orig_RespawnExtraLife>(respawnExtraLife)(this);
        public void RespawnExtraLifeShrine() => On.HookEndpoints.Chain<On.RoR2.CharacterMaster.hook_RespawnExtraLifeShrine, On.RoR2.CharacterMaster.orig_RespawnExtraLifeShrine>(respawnExtraLifeShrine)(this);
        public void AddDeployable(Deployable deployable, DeployableSlot slot) => On.HookEndpoints.Chain<On.RoR2.CharacterMaster.hook_AddDeployable, On.RoR2.CharacterMaster.orig_AddDeployable>(addDeployable)(this, deployable, slot);

        Vector3 deathFootPosition;
        public int extraLivesUsed;
        /// <summary>Set when its body dies, cleared when a body spawns; the run ends once every player
        /// master has lost its body and none prevents game over (Run.FixedUpdate).</summary>
        public bool lostBodyToDeath;

        /// <summary>The game's own rule: a body with the shrine's extra-life buff, or a master with an
        /// extra life (spent), comes back where it died 2 s later, game over held off meanwhile; an AI
        /// master without either goes with its body.</summary>
        void HandleBodyDeath(CharacterBody deadBody)
        {
            if (deadBody != body) return;
            deathFootPosition = deadBody.transform.position;
            bool shrine = deadBody.HasBuff(DLC2Content.Buffs.ExtraLifeBuff);
            if (shrine || inventory && inventory.GetItemCountPermanent(RoR2Content.Items.ExtraLife) > 0)
            {
                if (!shrine)
                {
                    inventory.RemoveItemPermanent(RoR2Content.Items.ExtraLife);
                    inventory.GiveItemPermanent(RoR2Content.Items.ExtraLifeConsumed);
                }
                preventGameOver = true;
                Invoke(shrine ? "RespawnExtraLifeShrine" : "RespawnExtraLife", 2f);
                return;
            }
            // Any master without a PlayerCharacterMasterController is destroyed at once when its
            // body dies and has no extra life. The game instead decides this by the master's own
            // destroyOnBodyDeath setting.
            if (!GetComponent<PlayerCharacterMasterController>()) Destroy(gameObject);
        }

        void DoRespawnExtraLife()
        {
            extraLivesUsed++;
            preventGameOver = false;
            Respawn(deathFootPosition, Quaternion.identity, true);
            PlayExtraLifeSFX();
        }

        public void PlayExtraLifeSFX() => Util.PlaySound("Play_item_proc_extraLife", GetBodyObject());

        /// <summary>Adds the deployable; past the slot's limit the oldest one in that slot goes.</summary>
        void DoAddDeployable(Deployable deployable, DeployableSlot slot)
        {
            deployable.ownerMaster = this;
            deployables.Add((deployable, slot));
            int limit = GetDeployableSameSlotLimit(slot);
            var inSlot = deployables.Where(d => d.slot == slot && d.deployable).ToList();
            while (inSlot.Count > limit)
            {
                var oldest = inSlot[0];
                inSlot.RemoveAt(0);
                deployables.Remove(oldest);
                var oldMaster = oldest.deployable.GetComponent<CharacterMaster>();
                var oldBody = oldMaster ? oldMaster.GetBody() : null;
                if (oldBody) oldBody.GetComponent<CharacterDeathBehavior>().OnDeath();
                Destroy(oldest.deployable.gameObject);
            }
        }

        /// <summary>
        /// A slot with no entry in DeployableAPI.limits has no limit here. The game gives its own
        /// built-in slots fixed caps, such as two turrets for the Engineer, and R2API limits apply
        /// only to slots a mod adds.
        /// </summary>
        public int GetDeployableSameSlotLimit(DeployableSlot slot) =>
            DeployableAPI.limits.TryGetValue(slot, out var limit) ? limit(this, 1) : int.MaxValue;

        /// <summary>Server side of CharacterBody.SendConstructTurret: spawns the master as a minion of
        /// the builder's master, copying the owner's inventory.</summary>
        internal static void ConstructTurret(CharacterBody builder, Vector3 position, Quaternion rotation, MasterCatalog.MasterIndex masterIndex)
        {
            var owner = builder.master;
            var prefab = MasterCatalog.GetMasterPrefab(masterIndex);
            if (!owner || !prefab) return;
            var minion = Instantiate(prefab).GetComponent<CharacterMaster>();
            minion.teamIndex = owner.teamIndex;
            minion.inventory?.CopyItemsFrom(owner.inventory);
            minion.inventory?.CopyEquipmentFrom(owner.inventory);
            minion.minionOwnership.SetOwner(owner);
            minion.SpawnBody(position, rotation);
            var ai = minion.GetComponent<CharacterAI.BaseAI>();
            if (ai) ai.leader.gameObject = builder.gameObject;
            owner.AddDeployable(minion.GetComponent<Deployable>() ?? minion.gameObject.AddComponent<Deployable>(), DeployableSlot.EngiTurret);
        }
    }

    public class MinionOwnership : MonoBehaviour
    {
        public CharacterMaster ownerMaster { get; private set; }
        MinionGroup group;

        public void SetOwner(CharacterMaster owner)
        {
            group?.members.Remove(this);
            ownerMaster = owner;
            group = owner ? MinionGroup.FindOrCreate(owner.netId) : null;
            group?.members.Add(this);
        }

        void OnDestroy() => group?.members.Remove(this);

        public class MinionGroup
        {
            static readonly List<MinionGroup> groups = new List<MinionGroup>();
            public readonly NetworkInstanceId ownerId;
            public readonly List<MinionOwnership> members = new List<MinionOwnership>();
            MinionGroup(NetworkInstanceId ownerId) { this.ownerId = ownerId; }
            public static MinionGroup FindGroup(NetworkInstanceId ownerId) => groups.FirstOrDefault(g => g.ownerId == ownerId);
            internal static MinionGroup FindOrCreate(NetworkInstanceId ownerId)
            {
                var g = FindGroup(ownerId);
                if (g == null) groups.Add(g = new MinionGroup(ownerId));
                return g;
            }
        }
    }

    public struct EquipmentLocation { }

    /// <summary>Item stacks indexed by ItemIndex.</summary>
    public class ItemCollection
    {
        internal int[] stacks = new int[0];
        void Fit(ItemIndex i) { if (stacks.Length <= (int)i) Array.Resize(ref stacks, Math.Max(ItemCatalog.itemCount, (int)i + 1)); }
        public int GetStackValue(ItemIndex i) => i >= 0 && (int)i < stacks.Length ? stacks[(int)i] : 0;
        internal void Set(ItemIndex i, int value) { if (i < 0) return; Fit(i); stacks[(int)i] = value; }
        public ReadOnlySpan<ItemIndex> GetNonZeroIndicesSpan() =>
            Enumerable.Range(0, stacks.Length).Where(i => stacks[i] != 0).Select(i => (ItemIndex)i).ToArray();
    }

    public class Inventory : NetworkBehaviour
    {
        public static event Action<Inventory> onInventoryChangedGlobal;
        public event Action onInventoryChanged;
        /// <summary>
        /// This filter passes every item. The game's default copy filter leaves out items tagged
        /// CannotCopy.
        /// </summary>
        public static readonly Func<ItemIndex, bool> defaultItemCopyFilterDelegate = i => true;

        public readonly ItemCollection permanentItemStacks = new ItemCollection();
        public readonly ItemCollection tempItemStacks = new ItemCollection();
        public EquipmentIndex currentEquipmentIndex { get; private set; } = EquipmentIndex.None;
        public EquipmentLocation activeEquipmentLocation => default;

        public int GetItemCountPermanent(ItemDef def) => def ? GetItemCountPermanent(def.itemIndex) : 0;
        public int GetItemCountPermanent(ItemIndex i) => permanentItemStacks.GetStackValue(i);
        public int GetItemCountEffective(ItemDef def) => def ? GetItemCountEffective(def.itemIndex) : 0;
        public int GetItemCountEffective(ItemIndex i) => permanentItemStacks.GetStackValue(i) + tempItemStacks.GetStackValue(i);

        public void GiveItemPermanent(ItemDef def, int count = 1) { if (def) GiveItemPermanent(def.itemIndex, count); }
        public void GiveItemPermanent(ItemIndex i, int count = 1)
        {
            permanentItemStacks.Set(i, permanentItemStacks.GetStackValue(i) + count);
            HandleInventoryChanged();
        }
        public void RemoveItemPermanent(ItemDef def, int count = 1) { if (def) GiveItemPermanent(def.itemIndex, -Math.Min(count, GetItemCountPermanent(def))); }
        public void ResetItemPermanent(ItemDef def) { if (def) ResetItemPermanent(def.itemIndex); }
        public void ResetItemPermanent(ItemIndex i)
        {
            if (permanentItemStacks.GetStackValue(i) == 0) return;
            permanentItemStacks.Set(i, 0);
            HandleInventoryChanged();
        }
        public void ResetItemTemp(ItemIndex i)
        {
            if (tempItemStacks.GetStackValue(i) == 0) return;
            tempItemStacks.Set(i, 0);
            HandleInventoryChanged();
        }

        public void CleanInventory()
        {
            permanentItemStacks.stacks = new int[0];
            tempItemStacks.stacks = new int[0];
        }

        public void AddItemsFrom(int[] otherItemStacks, Func<ItemIndex, bool> filter)
        {
            for (int i = 0; i < otherItemStacks.Length; i++)
                if (otherItemStacks[i] != 0 && filter((ItemIndex)i)) permanentItemStacks.Set((ItemIndex)i, permanentItemStacks.GetStackValue((ItemIndex)i) + otherItemStacks[i]);
        }

        public void CopyItemsFrom(Inventory other)
        {
            if (!other) return;
            // This replaces this inventory's permanent stacks with a copy of the other's,
            // CannotCopy items included, unlike the game's filtered copy. Temporary stacks are
            // left as they were.
            permanentItemStacks.stacks = (int[])other.permanentItemStacks.stacks.Clone();
            HandleInventoryChanged();
        }

        public void CopyEquipmentFrom(Inventory other)
        {
            if (other) currentEquipmentIndex = other.currentEquipmentIndex;
        }

        public void SetEquipmentIndex(EquipmentIndex index) { currentEquipmentIndex = index; HandleInventoryChanged(); }
        /// <summary>
        /// The location is ignored here, as activeEquipmentLocation is always the empty default, so
        /// this stub keeps a single equipment. The game's inventory holds equipment in more than
        /// one slot, as MUL-T carries two.
        /// </summary>
        public void SetEquipmentIndex(EquipmentIndex index, EquipmentLocation location) => SetEquipmentIndex(index);
        public void SetEquipmentIndex(EquipmentIndex index, ref EquipmentLocation location) => SetEquipmentIndex(index);

        public void HandleInventoryChanged()
        {
            onInventoryChanged?.Invoke();
            onInventoryChangedGlobal?.Invoke(this);
        }
    }
}
