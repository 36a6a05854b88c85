/*
 * Once a character model's own Start has run, attaches an M4A1SelectionDisplay to it if its
 * GameObject name contains the display prefab name given to Init.
 */
using RoR2;
using UnityEngine;
using M4A1Mod.Survivors.M4A1.Components;

namespace M4A1Mod.Survivors.M4A1.Hooks
{
    static class Misc
    {
        private static string displayPrefabName;

        public static void Init(string _displayPrefabName)
        {
            displayPrefabName = _displayPrefabName;

            On.RoR2.CharacterModel.Start += CharacterModel_Start;
        }

        private static void CharacterModel_Start(On.RoR2.CharacterModel.orig_Start orig, RoR2.CharacterModel self)
        {
            // da funny
            orig(self);

            if (self.gameObject.name.Contains(displayPrefabName))
            {
                M4A1SelectionDisplay currentDisplayComponent = self.gameObject.GetComponent<M4A1SelectionDisplay>();
                // The existing-component check stops a second pass over the same object from
                // adding a duplicate display component.
                if (!currentDisplayComponent)
                {
                    currentDisplayComponent = self.gameObject.AddComponent<M4A1SelectionDisplay>();
                }
            }
        }
    }
}
