/*
 * Runs the empowered Savagery stab that a full ferocity meter unlocks. It empties the meter,
 * grants speed buffs, nudges the body forward and fires one overlap hit at 3 times the body's
 * damage. On exit it takes the empowered defs back off the secondary and utility slots. Control
 * returns to the main state once the attack-speed-scaled duration passes, and the slot fields it
 * writes are the static ones shared with Savagery.
 */
using BepInEx.Configuration;
using EntityStates;
using On;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using R2API.Utils;
using RoR2;
using RoR2.Audio;
using RoR2.Navigation;
using RoR2.Networking;
using RoR2.Skills;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Rengar
{
    class SavageryEmp : EntityStates.BaseSkillState
    {
        public float baseDuration = 0.20f;
        public float duration;
        public GameObject hitEffectPrefab = VFX.rengarHitEffect;

        public float stepDistance = 0.5f;

        public Animator animator;

        public float trophyStackValue;

        public override void OnEnter()
        {
            base.OnEnter();

            // Empties the meter as soon as the empowered stab begins, so each empowered use spends
            // the whole meter.
            this.GetComponent<FerocityController>().ResetFerocity();

            this.trophyStackValue = base.GetComponent<FerocityController>().trophyStackValue;

            // One or more trophy stacks adds a 3 s cloak-speed buff; with zero stacks none is
            // given.
            if (this.trophyStackValue >= 1)
            {
                base.characterBody.AddTimedBuff(RoR2Content.Buffs.CloakSpeed, 3.0f);
            }
            // The empowered speed buff is added only where the server is active, lasting 5 s.
            if (NetworkServer.active)
            {
                base.characterBody.AddTimedBuff(Rengar.SavageryEmpSpeed, 5.0f);
            }
            base.characterBody.isSprinting = false;
            // Same timing as the basic stab: 0.2 s at attack speed 1, 0.1 s at attack speed 2.
            this.duration = this.baseDuration / this.attackSpeedStat;
            this.animator = base.GetModelAnimator();
            base.StartAimMode(0.5f + this.duration, false);
            HitBoxGroup hitBoxGroup = null;
            Transform modelTransform = base.GetModelTransform();
            base.PlayAnimation("Gesture, Override", "Skill1", "M1.playbackRate", this.duration);

            // Both the empowered and the basic stab sounds are posted on the body.
            AkSoundEngine.PostEvent(Rengar.skill1emp, base.characterBody.gameObject);
            AkSoundEngine.PostEvent(Rengar.skill1, base.characterBody.gameObject);

            if (modelTransform)
            {
                hitBoxGroup = Array.Find<HitBoxGroup>(modelTransform.GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == "Skill1HitBox");
            }
            EffectManager.SimpleMuzzleFlash(VFX.swingSkill1, base.gameObject, "BladeHitBox", true);
            if (base.isAuthority)
            {
                if (base.characterMotor && base.characterDirection)
                {
                    base.characterMotor.velocity = Vector3.zero;
                    base.characterMotor.rootMotion += base.inputBank.aimDirection * this.stepDistance;
                }
                // Authority-only single hit at 3 times damage against 2.5 for the basic stab, with
                // the same hitbox group, push and proc coefficient.
                new OverlapAttack
                {
                    damageType = DamageType.Generic,
                    damageColorIndex = DamageColorIndex.Default,
                    attacker = base.gameObject,
                    inflictor = base.gameObject,
                    teamIndex = base.GetTeam(),
                    damage = base.characterBody.damage * 3f,
                    procCoefficient = 1f,
                    hitEffectPrefab = this.hitEffectPrefab,
                    forceVector = base.characterMotor.velocity + base.GetAimRay().direction,
                    pushAwayForce = 500f,
                    hitBoxGroup = hitBoxGroup,
                    isCrit = base.RollCrit()
                }.Fire(null);
            }
        }

        public override void OnExit()
        {
            // Puts the base secondary and utility skill defs back in place, undoing the swap made
            // when the meter filled: the overrides that Savagery or BolaStrike set are unset.
            Savagery.secondarySkillSlot = base.skillLocator ? base.skillLocator.secondary : null;
            if (Savagery.secondarySkillSlot)
            {
                // Each unset names its own def with the body as source and Replacement priority,
                // matching how the override was set.
                Savagery.secondarySkillSlot.UnsetSkillOverride(base.gameObject, Savagery.secondaryDef, GenericSkill.SkillOverridePriority.Replacement);
                Savagery.secondarySkillSlot.UnsetSkillOverride(base.gameObject, BolaStrike.secondaryDef, GenericSkill.SkillOverridePriority.Replacement);
            }

            Savagery.utilitySkillSlot = base.skillLocator ? base.skillLocator.utility : null;
            if (Savagery.utilitySkillSlot)
            {
                Savagery.utilitySkillSlot.UnsetSkillOverride(base.gameObject, Savagery.utilityDef, GenericSkill.SkillOverridePriority.Replacement);
                Savagery.utilitySkillSlot.UnsetSkillOverride(base.gameObject, BolaStrike.utilityDef, GenericSkill.SkillOverridePriority.Replacement);
            }

            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority ends the state once fixedAge reaches duration, and this
            // transition runs OnExit and restores the slots.
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        /// <summary>
        /// Any priority, so other skills can interrupt, and OnExit still restores the base skills.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }
    }
}
