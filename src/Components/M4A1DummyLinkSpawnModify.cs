/*
 * Component holding one public delegate that takes a CharacterMaster, stored in
 * modifyDummyLinkFunction for other code to invoke.
 */
using RoR2;
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Components {
    internal class M4A1DummyLinkSpawnModify : MonoBehaviour {
        public delegate void ModifyDummyLink(CharacterMaster deployableMaster);

        public ModifyDummyLink modifyDummyLinkFunction;
    }
}
