/*
 * Looks up a tank's animation-driven effect record in two steps and then exposes its particle and
 * sound uids. Seek must run before the getters, because they read the record it stored.
 */
using DBaccessor;

namespace Tiger.InGame
{
    public class TankEffectDataBaseAccessor : ITankEffectDataBaseAccessor
    {
        protected TankInfo_accessor tankInfoAccessor;
        protected TankAnimationDrivenEffect_accessor tankAnimationDrivenEffectAccessor;

        protected TANKANIMATIONDRIVENEFFECT_EFFECT soughtRecord;

        public TankEffectDataBaseAccessor(TankInfo_accessor tankInfo, TankAnimationDrivenEffect_accessor animationDrivenEffect)
        {
            this.tankInfoAccessor = tankInfo;
            this.tankAnimationDrivenEffectAccessor = animationDrivenEffect;
        }

        public void Seek(uint tankInfoUid, int situationIndex, int gradeIndex)
        {
            // The grade index picks an effect table uid from the tank's effectSettings, and the
            // situation index picks the entry inside that table.
            var tankInfo = this.tankInfoAccessor[tankInfoUid];
            var animationDrivenEffectTableUid = tankInfo.effectSettings[gradeIndex];

            var animationDrivenEffect = this.tankAnimationDrivenEffectAccessor[animationDrivenEffectTableUid];
            this.soughtRecord = animationDrivenEffect.effect[situationIndex];
        }

        public uint GetParticleUid()
        {
            // Returns the record from the most recent Seek.
            return this.soughtRecord.particleUid;
        }

        public uint GetSoundUid()
        {
            return this.soughtRecord.seUid;
        }

    }
}
