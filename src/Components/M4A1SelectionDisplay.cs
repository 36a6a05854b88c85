/*
 * Plays a movement sound once each time the display is enabled and, when voicelines are on, one
 * random quote. Both sounds are stopped by their playing IDs when it is disabled.
 */
using RoR2;
using UnityEngine;
using static M4A1Mod.Survivors.M4A1.Constants.Misc;

namespace M4A1Mod.Survivors.M4A1.Components {
    // Used for character select
    internal class M4A1SelectionDisplay : MonoBehaviour {
        float timer = 0;
        int voicelineCount = 4;
        bool playedSound = false;

        private Animator animator;
        private ChildLocator childLocator;
        private uint backgroundSound;
        private uint quoteSound;

        public void Awake() {
            animator = GetComponent<Animator>();
            childLocator = GetComponent<ChildLocator>();
        }

        public void OnEnable() {
            // Clearing the flag lets the sounds play again every time the display is shown.
            playedSound = false;
        }

        public void Update() {
            timer += Time.deltaTime;
            PlaySound();
        }

        public void PlaySound() {
            if(playedSound) return;
            playedSound = true;
            backgroundSound = Util.PlaySound("m4a1_selection_movement", gameObject);
            // The upper bound is exclusive, so with voicelineCount 4 the quote suffix is 0 to 3.
            if(useVoicelines) quoteSound = Util.PlaySound($"m4a1_quote_selected_{Random.RandomRangeInt(0, voicelineCount)}", gameObject);
        }

        public void OnDisable() {
            // Stops by the IDs saved in PlaySound, so only this display's own sounds are cut.
            AkSoundEngine.StopPlayingID(backgroundSound);
            AkSoundEngine.StopPlayingID(quoteSound);
        }
    }
}
