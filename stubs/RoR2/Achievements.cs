// Stand-in for the game's achievements (RoR2): classes marked [RegisterAchievement] in the loaded
// plug-ins are created for the local user; the body requirement is checked whenever the local
// player's body spawns; Grant unlocks the reward unlockable for the local user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RoR2
{
    public abstract class BaseAchievement
    {
        internal RegisterAchievementAttribute registration;
        bool bodyRequirementMet;

        public virtual BodyIndex LookUpRequiredBodyIndex() => BodyIndex.None;
        public virtual void OnInstall() { }
        public virtual void OnUninstall() { if (bodyRequirementMet) OnBodyRequirementBroken(); }
        public virtual void OnBodyRequirementMet() => bodyRequirementMet = true;
        public virtual void OnBodyRequirementBroken() => bodyRequirementMet = false;

        internal void CheckBody(CharacterBody body)
        {
            BodyIndex required = LookUpRequiredBodyIndex();
            if (required == BodyIndex.None) return;
            bool met = body && body.bodyIndex == required;
            if (met && !bodyRequirementMet) OnBodyRequirementMet();
            else if (!met && bodyRequirementMet) OnBodyRequirementBroken();
        }

        public void Grant() => AchievementManager.Grant(this);
    }

    public static class AchievementManager
    {
        static readonly List<BaseAchievement> installed = new List<BaseAchievement>();
        /// <summary>What the local user has earned.</summary>
        public static readonly HashSet<string> grantedAchievements = new HashSet<string>(), unlockables = new HashSet<string>();

        /// <summary>Creates and installs every achievement class the assembly registers.</summary>
        public static void RegisterAchievements(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes())
            {
                var registration = type.GetCustomAttribute<RegisterAchievementAttribute>();
                if (registration == null || type.IsAbstract || grantedAchievements.Contains(registration.identifier) || installed.Any(a => a.registration.identifier == registration.identifier)) continue;
                var achievement = (BaseAchievement)Activator.CreateInstance(type);
                achievement.registration = registration;
                installed.Add(achievement);
                achievement.OnInstall();
            }
        }

        internal static void LocalBodyChanged(CharacterBody body)
        {
            foreach (var a in installed.ToList()) a.CheckBody(body);
        }

        internal static void Grant(BaseAchievement achievement)
        {
            if (!installed.Remove(achievement)) return;
            achievement.OnUninstall();
            grantedAchievements.Add(achievement.registration.identifier);
            if (achievement.registration.unlockableRewardIdentifier != null) unlockables.Add(achievement.registration.unlockableRewardIdentifier);
        }
    }
}
