/*
 * Performs a short melee lunge that strikes once on entry. OnEnter scales its length by attack
 * speed, plays the dash animation and sound, and finds the Skill1HitBox group. It then sets up a
 * guaranteed crit at six times base damage that may hit at most one target, fired on the
 * authority. FixedUpdate returns to the main state on the authority once that length has passed,
 * and the Frozen interrupt priority keeps lower-priority states from cutting it short.
 */
using System;
using EntityStates;
using RoR2;
using R2API;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using RoR2.UI;

namespace Rengar
{
    public class Leap : BaseSkillState
    {
        /// <summary>
        /// Divided by attack speed in OnEnter: at attack speed 2 the state lasts 0.4 / 2 = 0.2
        /// seconds.
        /// </summary>
        public float baseDuration = 0.4f;

        public float duration;

        public GameObject hitEffectPrefab = VFX.swingSkill1;
        private HitBoxGroup hitBoxGroup = null;
        private float hitPauseDuration = 0.1f;
        private float hitPauseTimer;
        private bool hasHit;
        private bool isInHitPause;
        private BaseState.HitStopCachedState hitStopCachedState;

        public Animator animator;
        private uint immersionID;

        public float sphereSize;

        private HurtBox trackingTarget;
        private Transform trackingIndicatorTransform;

        public float stopwatch;

        public Vector3 leapVelocity;

        public Transform modelTransform;

        private uint ultCastID;

        public HealthComponent victimHealthComponent;

        public Vector3 idealDirection;

        public float damageBoostFromSpeed;

        public bool isCrit;

        public OverlapAttack attack;

        public override void OnEnter()
        {
            base.OnEnter();
            stopwatch = 0f;
            this.duration = this.baseDuration / this.attackSpeedStat;
            EffectManager.SimpleMuzzleFlash(VFX.swingStraight, base.gameObject, "BladeHitBox", true);
            characterBody.isSprinting = true;
            animator = this.GetModelAnimator();
            // Aim mode is held half a second past the state's own length.
            base.StartAimMode(0.5f + duration, false);
            base.PlayAnimation("FullBody, Override", "Ult_Dash", "UltJump.playbackRate", this.duration);

            AkSoundEngine.PostEvent(Rengar.ult_leap, characterBody.gameObject);

            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                // If the model has no group named Skill1HitBox, the attack keeps a null group.
                this.hitBoxGroup = Array.Find<HitBoxGroup>(modelTransform.GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == "Skill1HitBox");
            }

            // The attack is reused if already set, and fired once on entry only, so the hit box is
            // checked on that frame alone; only the authority fires it, so it hits once.
            if (this.attack == null) this.attack = new OverlapAttack();
            this.attack.damageType = DamageType.WeakOnHit;
            this.attack.attacker = base.gameObject;
            this.attack.inflictor = base.gameObject;
            this.attack.teamIndex = base.GetTeam();
            this.attack.damage = base.characterBody.damage * 6f;
            this.attack.procCoefficient = 1f;
            this.attack.hitEffectPrefab = hitEffectPrefab;
            // Knockback points along the current velocity plus the aim direction, with a push-away
            // force of 1000.
            this.attack.forceVector = base.characterMotor.velocity + base.GetAimRay().direction;
            this.attack.pushAwayForce = 1000f;
            this.attack.hitBoxGroup = hitBoxGroup;
            this.attack.isCrit = true;
            // With a limit of 1, only one target is struck even if the hit box overlaps several.
            this.attack.maximumOverlapTargets = 1;
            if (base.isAuthority) this.attack.Fire(null);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        /// <summary>
        /// Builds a fresh attack on each call with the same settings as OnEnter, but without the
        /// one-target limit, and fires it with no authority check.
        /// </summary>
        private void Leapy()
        {
            EffectManager.SimpleMuzzleFlash(VFX.swingStraight, base.gameObject, "BladeHitBox", true);
            characterBody.isSprinting = true;
            animator = this.GetModelAnimator();
            base.StartAimMode(0.5f + duration, false);
            base.PlayAnimation("FullBody, Override", "Ult_Dash", "UltJump.playbackRate", this.duration);

            AkSoundEngine.PostEvent(Rengar.ult_leap, characterBody.gameObject);

            HitBoxGroup hitBoxGroup = null;
            Transform modelTransform = base.GetModelTransform();
            if (modelTransform)
            {
                hitBoxGroup = Array.Find<HitBoxGroup>(modelTransform.GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == "Skill1HitBox");
            }

            OverlapAttack overlapAttack = new OverlapAttack();
            overlapAttack.damageType = DamageType.WeakOnHit;
            overlapAttack.attacker = base.gameObject;
            overlapAttack.inflictor = base.gameObject;
            overlapAttack.teamIndex = base.GetTeam();
            overlapAttack.damage = base.characterBody.damage * 6f;
            overlapAttack.procCoefficient = 1f;
            overlapAttack.hitEffectPrefab = hitEffectPrefab;
            overlapAttack.forceVector = base.characterMotor.velocity + base.GetAimRay().direction;
            overlapAttack.pushAwayForce = 1000f;
            overlapAttack.hitBoxGroup = hitBoxGroup;
            overlapAttack.isCrit = true;
            overlapAttack.Fire(null);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The check uses duration, so this state's length follows attack speed, unlike the
            // fixed huntDuration in Hunt.
            if (base.fixedAge >= duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        /// <summary>
        /// Only states whose interrupt priority is at least Frozen can replace this one before it
        /// ends.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Frozen;
        }
    }
}
