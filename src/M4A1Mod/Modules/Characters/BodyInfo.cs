using RoR2;
using UnityEngine;

namespace M4A1Mod.Modules.Characters
{
    /// <summary>
    /// What the body prefab is made with; unset stats keep the game's usual survivor values.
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
        public float shield = 0f;
        public float damage = 12f;
        public float attackSpeed = 1f;
        public float crit = 1f;
        public float moveSpeed = 7f;
        public float acceleration = 80f;
        public float jumpPower = 15f;
        public int jumpCount = 1;

        /// <summary>
        /// When true the growth fields below are ignored and the usual per-level growth is used.
        /// </summary>
        public bool autoCalculateLevelStats = true;

        public float healthGrowth = 0f;
        public float regenGrowth = 0f;
        public float armorGrowth = 0f;
        public float shieldGrowth = 0f;
        public float damageGrowth = 0f;
    }
}
