/*
 * Runs the empowered bola throw, which spends the ferocity bar. On entry it copies the bar and
 * trophy values from the body's FerocityController, grants CloakSpeed for 3 seconds at trophy rank
 * 1 or higher, resets the bar to 0 and fires a heavier projectile from the authority. On exit it
 * removes the empowered overrides from the secondary and utility slots through BolaStrike's static
 * slot fields, so the normal skills come back.
 */
using EntityStates;
using EntityStates.Captain.Weapon;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace Rengar
{
    internal class BolaStrikeEmp : BaseSkillState
    {
        public float duration;
        public float baseDuration = 0.3f;

        public static GenericSkill secondarySkillSlot;

        public static GenericSkill utilitySkillSlot;

        public static SkillDef secondaryDef;
        public static SkillDef utilityDef;

        public float ferocityBarValue;

        public float trophyStackValue;

        public override void OnEnter()
        {
            base.OnEnter();

            // Read before ResetFerocity below, so these hold the values this cast spent.
            ferocityBarValue = GetComponent<FerocityController>().ferocityBarValue;
            trophyStackValue = GetComponent<FerocityController>().trophyStackValue;

            // 1 is the rank-1 trophy threshold that FerocityController uses, so one defeated boss
            // group is enough.
            if (trophyStackValue>=1)
            {
                characterBody.AddTimedBuff(RoR2Content.Buffs.CloakSpeed, 3f);
            }


            // After this the bar must climb back to 3 before BolaStrike empowers the slots again.
            GetComponent<FerocityController>().ResetFerocity();

            // As in BolaStrike, duration is still unset here, so this asks for 2 seconds of aim
            // mode.
            base.StartAimMode(duration + 2f, false);
            duration = baseDuration / this.attackSpeedStat;

            base.AddRecoil(-1f * FireTazer.recoilAmplitude, -1.5f * FireTazer.recoilAmplitude, -0.25f * FireTazer.recoilAmplitude, 0.25f * FireTazer.recoilAmplitude);
            base.characterBody.AddSpreadBloom(FireTazer.bloom);

            PlayAnimation("Gesture, Override", "Spell3", "Skill3.playbackRate", duration);
            AkSoundEngine.PostEvent(Rengar.skill3_cast, characterBody.gameObject);

            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);

            if (base.isAuthority)
            {
                // Five times damageStat and force 60, against the basic throw's three times and
                // 40; a damageStat of 12 gives 60. No damageTypeOverride is set, unlike the basic
                // throw.
                var bullet = new FireProjectileInfo
                {
                    projectilePrefab = Rengar.bolaProjectile2,
                    position = aimRay.origin,
                    rotation = Util.QuaternionSafeLookRotation(aimRay.direction),
                    owner = gameObject,
                    damage = damageStat * 5f,
                    force = 60f,
                    crit = Util.CheckRoll(critStat, characterBody.master),
                };
                ProjectileManager.instance.FireProjectile(bullet);
            }

            EffectManager.SimpleEffect(VFX.slingNetEmp, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), true);
        }
        /// <summary>
        /// Unsets the overrides that BolaStrike or Savagery set, keyed to the body, so the normal
        /// skills show again.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            BolaStrike.secondarySkillSlot = skillLocator ? skillLocator.secondary : null;
            if (BolaStrike.secondarySkillSlot)
            {
                // Both possible sources of the override are unset, since either BolaStrike or
                // Savagery may have placed it on this body.
                BolaStrike.secondarySkillSlot.UnsetSkillOverride(gameObject, BolaStrike.secondaryDef, GenericSkill.SkillOverridePriority.Replacement);
                BolaStrike.secondarySkillSlot.UnsetSkillOverride(gameObject, Savagery.secondaryDef, GenericSkill.SkillOverridePriority.Replacement);
            }

            BolaStrike.utilitySkillSlot = skillLocator ? skillLocator.utility : null;
            if (BolaStrike.utilitySkillSlot)
            {
                BolaStrike.utilitySkillSlot.UnsetSkillOverride(gameObject, BolaStrike.utilityDef, GenericSkill.SkillOverridePriority.Replacement);
                BolaStrike.utilitySkillSlot.UnsetSkillOverride(gameObject, Savagery.utilityDef, GenericSkill.SkillOverridePriority.Replacement);
            }


        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Unlike BolaStrike, this state does not re-read the bar while it runs.
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }


        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }
    }
}
