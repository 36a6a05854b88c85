using RoR2;

namespace M4A1Mod.Modules.Achievements
{
    /// <summary>
    /// Granted when a run played as <see cref="RequiredCharacterBody"/> is won or ends in
    /// obliteration on a difficulty scaling at least <see cref="RequiredDifficultyCoefficient"/>
    /// (Monsoon is 3).
    /// </summary>
    public abstract class BaseMasteryAchievement : BaseAchievement
    {
        /// <summary>
        /// The body prefab's name, e.g. "M4A1Body".
        /// </summary>
        public abstract string RequiredCharacterBody { get; }

        public abstract float RequiredDifficultyCoefficient { get; }

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex(RequiredCharacterBody);
        }

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            Run.onClientGameOverGlobal += OnClientGameOverGlobal;
        }

        public override void OnBodyRequirementBroken()
        {
            Run.onClientGameOverGlobal -= OnClientGameOverGlobal;
            base.OnBodyRequirementBroken();
        }

        private void OnClientGameOverGlobal(Run run, RunReport runReport)
        {
            GameEndingDef gameEnding = runReport.gameEnding;
            if (!gameEnding || !(gameEnding.isWin || gameEnding == RoR2Content.GameEndings.ObliterationEnding))
            {
                return;
            }

            DifficultyDef difficultyDef = DifficultyCatalog.GetDifficultyDef(runReport.ruleBook.FindDifficulty());
            if (difficultyDef != null && difficultyDef.scalingValue >= RequiredDifficultyCoefficient)
            {
                Grant();
            }
        }
    }
}
