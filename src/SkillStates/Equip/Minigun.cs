namespace M4A1Mod.Survivors.M4A1.SkillStates.Equip
{
    internal class Minigun : Base
    {
        /// <summary>
        /// The buff and duration must be set before base.OnEnter, which applies them.
        /// </summary>
        public override void OnEnter()
        {
            // Buff Information
            equipBuff = Buffs.minigunBuff;

            // Equipment Duration (includes windup time)
            equipDuration = Constants.Minigun.equipDuration + Constants.Minigun.windupTime;

            // Base Call
            base.OnEnter();
        }
    }
}
