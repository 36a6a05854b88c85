/*
 * Equips the particle cannon by setting its buff and equip duration before Base.OnEnter runs.
 */
namespace M4A1Mod.Survivors.M4A1.SkillStates.Equip
{
    internal class ParticleCannon : Base
    {
        public override void OnEnter()
        {
            // Buff Information
            equipBuff = Buffs.particleCannonBuff;

            // Equipment Duration
            equipDuration = Constants.ParticleCannon.equipDuration;

            // Base Call
            base.OnEnter();
        }
    }
}
