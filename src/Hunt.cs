/*
 * Runs a timed stealth phase that ends in a damaging lunge. On entry it tints the model, marks the
 * nearest enemy within a radius scaled by move speed, flashes the eye, starts two sounds and, on
 * the server, grants cloak and a speed buff for huntDuration seconds. FixedUpdate returns to the
 * main state on the authority once that time has passed. OnExit then calls Leap, so the lunge
 * fires whenever the state is left. Leap strikes, launches the body along the aim ray and removes
 * the overlay, marker, buffs and sounds set up on entry.
 */
using System;
using EntityStates;
using RoR2;
using R2API;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using RoR2.UI;
using KinematicCharacterController;
using System.Linq;
using RoR2.Orbs;
using RoR2.Audio;
using System.Runtime.CompilerServices;


namespace Rengar
{
    class Hunt : BaseSkillState
    {
        /// <summary>
        /// Lunge animation length, baseDuration divided by attack speed: at attack speed 1.5 it is
        /// 0.6 / 1.5 = 0.4 seconds. The state itself lasts huntDuration, not this value.
        /// </summary>
        public float duration;
        public float baseDuration = 0.6f;
        public Animator animator;
        private uint immersionID;

        public float sphereSize;

        /// <summary>
        /// Nearest enemy found on entry, or null when none is in range, in which case no marker is
        /// spawned.
        /// </summary>
        private HurtBox trackingTarget;
        private Transform trackingIndicatorTransform;

        public float stopwatch;

        public Vector3 leapVelocity;

        public Transform modelTransform;
        public GameObject hitEffectPrefab = VFX.swingSkill1;

        private uint ultCastID;


        public override void OnEnter()
        {
            base.OnEnter();

            duration = baseDuration / attackSpeedStat;
            modelTransform = this.GetModelTransform();

            if (modelTransform)
            {
                // The overlay fades along alphaCurve from 0.7 at time 0 to 0 at 1.5 seconds, and
                // removes itself after huntDuration because destroyComponentOnEnd is set.
                TemporaryOverlay temporaryOverlay = modelTransform.gameObject.AddComponent<TemporaryOverlay>();
                temporaryOverlay.duration = Rengar.huntDuration;
                temporaryOverlay.animateShaderAlpha = true;
                temporaryOverlay.alphaCurve = AnimationCurve.EaseInOut(0f, 0.7f, 1.5f, 0f);
                temporaryOverlay.destroyComponentOnEnd = true;
                temporaryOverlay.originalMaterial = Resources.Load<Material>("materials/matfullcrit");
                temporaryOverlay.AddToCharacerModel(modelTransform.GetComponent<CharacterModel>());
            }

            // A move speed of 7 with a huntLeapDistance of 3 would give a 21-unit radius;
            // SearchForTarget reads this field, so it must be set first.
            sphereSize = moveSpeedStat * Rengar.huntLeapDistance;
            SearchForTarget();

            if (trackingTarget)
            {
                if (!trackingIndicatorTransform)
                {
                    // The marker is spawned at the target's position at that moment and is not
                    // parented to it.
                    trackingIndicatorTransform = UnityEngine.Object.Instantiate<GameObject>(VFX.eyeOverlay, trackingTarget.transform.position, Quaternion.identity).transform;
                }
            }

            // This writes to the shared eyeFlash prefab before the flash is spawned, so this flash
            // and every later spawn of it last the hunt.
            VFX.eyeFlash.GetComponent<DestroyOnTimer>().duration = Rengar.huntDuration;
            EffectManager.SimpleMuzzleFlash(VFX.eyeFlash, base.gameObject, "MuzzleEye", true);
            
            // Both playing IDs are kept so Leap can stop these sounds when the lunge begins.
            ultCastID = AkSoundEngine.PostEvent(Rengar.ult_cast, characterBody.gameObject);
            immersionID = AkSoundEngine.PostEvent(Rengar.ult_stealth, characterBody.gameObject);

            if (NetworkServer.active)
            {
                // Invisible
                characterBody.AddTimedBuff(RoR2Content.Buffs.Cloak, Rengar.huntDuration);
                // Haste
                characterBody.AddTimedBuff(Rengar.HuntSpeed, Rengar.huntDuration);
            }
        }

        /// <summary>
        /// Called from OnExit. On the authority it fires one overlap check with the Skill1HitBox
        /// group at four times base damage, ignoring armor, and launches the body; then it tears
        /// down what OnEnter set up.
        /// </summary>
        private void Leap()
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

            if (base.isAuthority)
            {
                OverlapAttack overlapAttack = new OverlapAttack();
                overlapAttack.damageType = DamageType.BypassArmor;
                overlapAttack.attacker = base.gameObject;
                overlapAttack.inflictor = base.gameObject;
                overlapAttack.teamIndex = base.GetTeam();
                overlapAttack.damage = base.characterBody.damage * 4f;
                overlapAttack.procCoefficient = 1f;
                overlapAttack.hitEffectPrefab = hitEffectPrefab;
                overlapAttack.forceVector = base.characterMotor.velocity + base.GetAimRay().direction;
                overlapAttack.pushAwayForce = 1000f;
                overlapAttack.hitBoxGroup = hitBoxGroup;
                overlapAttack.isCrit = Util.CheckRoll(this.critStat, base.characterBody.master);
                overlapAttack.Fire(null);

                base.characterMotor.Motor.ForceUnground();
                // The speed is huntLeapDistance times ten along the aim, added to whatever part of
                // the current velocity already points that way.
                this.leapVelocity = CalculateLungeVelocity(base.characterMotor.velocity, base.GetAimRay().direction, Rengar.huntLeapDistance * 10);
                base.characterMotor.velocity = this.leapVelocity;
                base.characterDirection.forward = this.characterMotor.velocity.normalized;
            }

            UnityEngine.Object.Destroy(this.modelTransform.gameObject.GetComponent<TemporaryOverlay>());
            if (trackingIndicatorTransform) UnityEngine.Object.Destroy(trackingIndicatorTransform.gameObject);
            characterBody.ClearTimedBuffs(RoR2Content.Buffs.Cloak);
            characterBody.ClearTimedBuffs(Rengar.HuntSpeed);
            AkSoundEngine.StopPlayingID(immersionID);
            AkSoundEngine.StopPlayingID(ultCastID);

            // This flash passes false for transmit, so it spawns only on this machine and uses the
            // huntDuration lifetime set on the prefab in OnEnter.
            EffectManager.SimpleMuzzleFlash(VFX.eyeFlash, base.gameObject, "MuzzleEye", false);
        }

        /// <summary>
        /// Searches teams this team may damage within sphereSize, drops this body and sorts by
        /// distance, so the first result is the nearest. It stores that result in trackingTarget
        /// and also returns it, or null when nothing is found.
        /// </summary>
        private HurtBox SearchForTarget()
        {
            BullseyeSearch bullseyeSearch = new BullseyeSearch();
            bullseyeSearch.searchOrigin = base.transform.position;
            bullseyeSearch.searchDirection = UnityEngine.Random.onUnitSphere;
            bullseyeSearch.maxDistanceFilter = this.sphereSize;
            bullseyeSearch.teamMaskFilter = TeamMask.GetUnprotectedTeams(base.GetTeam());
            bullseyeSearch.sortMode = BullseyeSearch.SortMode.Distance;
            bullseyeSearch.RefreshCandidates();
            bullseyeSearch.FilterOutGameObject(base.gameObject);

            this.trackingTarget = bullseyeSearch.GetResults().FirstOrDefault<HurtBox>();
            return bullseyeSearch.GetResults().FirstOrDefault<HurtBox>();
        }

        public override void OnExit()
        {
            // Leap runs before base.OnExit, so the lunge happens on any exit, whether time ran out
            // or another state took over.
            this.Leap();
            base.OnExit();
        }

        /// <summary>
        /// Keeps only the forward part of the current velocity along the aim and adds aimDirection
        /// * speed. With aim (0,0,1) and speed 10, velocity (3,0,4) gives (0,0,4) + (0,0,10) =
        /// (0,0,14), while (0,0,-5) is dropped and gives (0,0,10).
        /// </summary>
        public static Vector3 CalculateLungeVelocity(Vector3 currentVelocity, Vector3 aimDirection, float speed)
        {
            currentVelocity = ((Vector3.Dot(currentVelocity, aimDirection) < 0f) ? Vector3.zero : Vector3.Project(currentVelocity, aimDirection));
            return currentVelocity + (aimDirection * speed);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority ends the state, once fixedAge reaches huntDuration.
            if (base.fixedAge >= Rengar.huntDuration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }
    }
}
