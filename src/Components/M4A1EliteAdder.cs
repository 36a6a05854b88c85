/*
 * On start, picks a random set of elite buffs from the game's buff catalog and adds them to the
 * body of the CharacterMaster on the same object. Buffs whose names appear in the configured
 * filter are skipped. The chosen list is kept in a field, so AddBuffs can be called again later to
 * reapply the same buffs. Start must run first, since AddBuffs only adds what Start chose.
 */
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Components {
    internal class M4A1EliteAdder : MonoBehaviour {
        /// <summary>
        /// Filled once in Start and reused by every AddBuffs call, so reapplying gives the same
        /// buffs rather than a new draw.
        /// </summary>
        private List<BuffIndex> eliteBuffs = new List<BuffIndex>();
        private CharacterMaster characterMaster;

        public void Start() {
            characterMaster = GetComponent<CharacterMaster>();

            string[] eliteBuffFilter = M4A1Mod.Survivors.M4A1.Constants.DummyLink.Skill.scepterEliteBuffFilter;

            HashSet<BuffIndex> filteredIndices = new HashSet<BuffIndex>();
            foreach(string name in eliteBuffFilter) {
                // Filter names that the catalog doesn't know come back as BuffIndex.None and are
                // simply ignored.
                BuffIndex index = BuffCatalog.FindBuffIndex(name);
                if(index != BuffIndex.None) {
                    filteredIndices.Add(index);
                }
            }

            // Create random iteration pattern on a copy, leaving the catalog's order as it is
            BuffIndex[] rawEliteBuffIndices = BuffCatalog.eliteBuffIndices.ToArray();

            // Fisher–Yates shuffle: walking down from the last slot, each slot swaps with a random
            // slot at or below it. RandomRangeInt's upper bound is exclusive, so i + 1 lets a slot
            // keep its own value.
            for(int i = rawEliteBuffIndices.Count() - 1; i >= 0; i--) {
                int randomizedIndex = UnityEngine.Random.RandomRangeInt(0, i + 1);

                BuffIndex containedValue = rawEliteBuffIndices[i];
                rawEliteBuffIndices[i] = rawEliteBuffIndices[randomizedIndex];
                rawEliteBuffIndices[randomizedIndex] = containedValue;
            }

            // Takes shuffled buffs in order, skipping filtered ones, until the configured count is
            // reached. If fewer unfiltered buffs exist than the count, all of them are kept.
            for(int i = 0; i < rawEliteBuffIndices.Length; i++) {
                if(filteredIndices.Contains(rawEliteBuffIndices[i])) {
                    Log.DebugConditional(BuffCatalog.GetBuffDef(rawEliteBuffIndices[i]).name + " filtered", Log.DebugLevel.Normal);
                    continue;
                }

                eliteBuffs.Add(rawEliteBuffIndices[i]);
                Log.DebugConditional(BuffCatalog.GetBuffDef(rawEliteBuffIndices[i]).name + " added", Log.DebugLevel.Normal);

                if(eliteBuffs.Count == M4A1Mod.Survivors.M4A1.Constants.DummyLink.Skill.scepterEliteBuffCount) break;
            }

            AddBuffs();
        }

        public void AddBuffs() {
            CharacterBody body = characterMaster?.GetBody();
            Log.DebugConditional(characterMaster != null ? "charactermaster exists" : "charactermaster not", Log.DebugLevel.Normal);
            Log.DebugConditional(body != null ? "characterbody exists" : "characterbody not", Log.DebugLevel.Normal);
            // A master whose body doesn't exist yet gets nothing here, but eliteBuffs is kept, so
            // a later call can still apply the buffs.
            if(body == null) return;
            Log.DebugConditional("Readding buffs", Log.DebugLevel.Normal);

            foreach(BuffIndex index in eliteBuffs) {
                body.AddBuff(index);
            }
        }
    }
}
