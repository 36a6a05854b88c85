using System;
using System.Collections;
using RoR2;
using RoR2.UI.MainMenu;
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Hooks
{
    internal static class Init
    {
        public delegate void InputFunction();

        public class HookInitProps
        {
            public CharacterBody characterBody;
            public string displayPrefabName;
        }

        /// <summary>
        /// Order matters only where a subsystem reads state set by another; each step stands alone
        /// otherwise.
        /// </summary>
        public static void InitHooks(HookInitProps props)
        {
            // each subsystem is isolated so a failure in one (e.g. an old-build API mismatch crashing
            // a hook registration) can't prevent the rest of the mod's hooks from initialising
            TryInit(nameof(AI), () => AI.Init());
            TryInit(nameof(JumpPatch), () => JumpPatch.Init());
            TryInit(nameof(Buffs), () => Buffs.Init());
            TryInit(nameof(Skills), () => Skills.Init(props.characterBody));
            TryInit(nameof(DummyLink), () => DummyLink.Init(props.characterBody));
            TryInit(nameof(Misc), () => Misc.Init(props.displayPrefabName));
            TryInit(nameof(MoveDummiesToEvents), () => MoveDummiesToEvents.Init(props.characterBody));
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so a failed subsystem leaves its hooks unregistered
        /// without stopping startup.
        /// </summary>
        private static void TryInit(string name, Action init)
        {
            try
            {
                init();
            }
            catch (Exception e)
            {
                Log.Error($"M4A1: {name} failed to initialise: {e}");
            }
        }

        // runs the function once, after the first run has started
        public static void HookOnRunStart(InputFunction anyHookFunction)
        {
            // The flag is captured per call, so each registered function runs once even though the
            // hook stays attached for every later run.
            bool alreadyRan = false;
            On.RoR2.Run.Start += (orig, self) =>
            {
                orig(self);
                if (!alreadyRan)
                {
                    anyHookFunction();
                    alreadyRan = true;
                }
            };
        }

        // runs the function once, the first time the main menu is initialised
        public static void HookOnMainMenu(InputFunction anyHookFunction)
        {
            bool alreadyRan = false;
            MainMenuController.OnMainMenuInitialised += () =>
            {
                if (alreadyRan) return;
                // Set before running the function so a re-entrant menu initialisation cannot run
                // it twice.
                alreadyRan = true;
                anyHookFunction();
            };
        }

        /// <summary>
        /// Starts a coroutine once, the first time the main menu is initialised.
        /// </summary>
        public static void HookOnMainMenuCoroutine(IEnumerator routine)
        {
            // An IEnumerator can only be iterated once, so the routine must not be started a
            // second time.
            bool alreadyRan = false;
            MainMenuController.OnMainMenuInitialised += delegate()
            {
                if (alreadyRan) return;
                alreadyRan = true;
                RoR2Application.instance.StartCoroutine(routine);
            };
        }
    }
}
