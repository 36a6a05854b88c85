// Stand-in for the game's HUD skill icons (RoR2.UI), main menu (RoR2.UI.MainMenu) and projectiles
// (RoR2.Projectile).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using RoR2.Navigation;
using RoR2.Skills;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoR2.UI
{
    /// <summary>One HUD icon per skill slot; LateUpdate (hookable) shows the skill's sprite, stock and cooldown.</summary>
    public class SkillIcon : MonoBehaviour
    {
        public static readonly StringBuilder sharedStringBuilder = new StringBuilder();
        public GenericSkill targetSkill;
        public Image iconImage;
        public TextMeshProUGUI stockText;
        public TextMeshProUGUI cooldownText;

        static readonly On.RoR2.UI.SkillIcon.orig_LateUpdate lateUpdate = self => self.Refresh();
        public void LateUpdate() => On.HookEndpoints.Chain<On.RoR2.UI.SkillIcon.hook_LateUpdate, On.RoR2.UI.SkillIcon.orig_LateUpdate>(lateUpdate)(this);

        void Refresh()
        {
            if (!targetSkill || !targetSkill.skillDef) return;
            iconImage.sprite = targetSkill.skillDef.icon;
            iconImage.color = targetSkill.IsReady() ? Color.white : Color.gray;
            stockText.gameObject.SetActive(targetSkill.maxStock > 1);
            stockText.SetText(targetSkill.stock.ToString());
            bool cooling = targetSkill.stock < targetSkill.maxStock && targetSkill.stock == 0;
            cooldownText.gameObject.SetActive(cooling);
            if (cooling)
            {
                sharedStringBuilder.Clear();
                sharedStringBuilder.Append(Math.Ceiling(targetSkill.cooldownRemaining));
                cooldownText.SetText(sharedStringBuilder);
            }
        }
    }
}

namespace RoR2.UI.MainMenu
{
    public class MainMenuController : MonoBehaviour
    {
        public static event Action OnMainMenuInitialised;
        void Start() => OnMainMenuInitialised?.Invoke();
    }
}

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour
    {
        public GameObject ghostPrefab;
        public string startSound;
        public GameObject owner;
        public float procCoefficient = 1f;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public bool crit;
        public float force;
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
    }

    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed = 60f;
        public float lifetime = 5f;
    }

    public class ProjectileGhostController : MonoBehaviour { }

    public class ProjectileExplosion : MonoBehaviour
    {
        public float blastRadius;
        public float blastDamageCoefficient = 1f;
        public float blastProcCoefficient = 1f;
        public BlastAttack.FalloffModel falloffModel;
        public GameObject explosionEffect;
        public bool fireChildren;
        public GameObject childrenProjectilePrefab;
        public int childrenCount;
        public float childrenDamageCoefficient;
        public bool childrenInheritDamageType;
    }

    public class ProjectileImpactExplosion : ProjectileExplosion
    {
        public GameObject impactEffect;
        public bool destroyOnEnemy;
        public bool destroyOnWorld;
        public float lifetime;
        public float lifetimeAfterImpact;
        public bool timerAfterImpact;
    }

    public class ProjectileDotZone : MonoBehaviour
    {
        public float lifetime;
        public float damageCoefficient;
        public float fireFrequency = 1f;
        public float resetFrequency = 1f;
    }

    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public float damage;
        public float force;
        public float speedOverride;
        public bool crit;
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();
        public readonly List<FireProjectileInfo> fired = new List<FireProjectileInfo>();

        /// <summary>Instantiates the prefab with owner, team, damage, crit and speed.</summary>
        public void FireProjectile(FireProjectileInfo info)
        {
            fired.Add(info);
            var projectile = UnityEngine.Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
            var controller = projectile.GetComponent<ProjectileController>();
            if (controller) controller.owner = info.owner;
            var filter = projectile.GetComponent<TeamFilter>();
            if (filter) filter.teamIndex = TeamComponent.GetObjectTeam(info.owner);
            var damage = projectile.GetComponent<ProjectileDamage>();
            if (damage) { damage.damage = info.damage; damage.crit = info.crit; damage.force = info.force; }
            var simple = projectile.GetComponent<ProjectileSimple>();
            if (simple && info.speedOverride > 0f) simple.desiredForwardSpeed = info.speedOverride;
        }
    }
}
