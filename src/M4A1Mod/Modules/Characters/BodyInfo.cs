using RoR2;
using UnityEngine;

namespace M4A1Mod.Modules.Characters
{
    /// <summary>
    /// What the body prefab is made with; unset stats keep these defaults.
    /// </summary>
    public class BodyInfo
    {
        public string bodyName = "";
        public string bodyNameToken = "";
        public string subtitleNameToken = "";

        public Texture characterPortrait = null;
        public Color bodyColor = Color.white;
        public float sortPosition = 100f;

        public CharacterBody.BodyFlags bodyFlags = CharacterBody.BodyFlags.None;
        public GameObject crosshair = null;
        public GameObject podPrefab = null;

        public float maxHealth = 100f;
        public float healthRegen = 1f;
        public float armor = 0f;
        public float damage = 12f;
        public float moveSpeed = 7f;
        public int jumpCount = 1;

        /// <summary>
        /// When true the game works out the per-level growth itself.
        /// </summary>
        public bool autoCalculateLevelStats = true;

        public float healthGrowth = 0f;
        public float regenGrowth = 0f;
        public float damageGrowth = 0f;
    }
}
