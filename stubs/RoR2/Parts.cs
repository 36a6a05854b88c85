// Stand-in for the game's HUD skill icons (RoR2.UI) and main menu (RoR2.UI.MainMenu); the AI is in
// AI.cs and projectiles are in Projectiles.cs.
using System;
using System.Text;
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
