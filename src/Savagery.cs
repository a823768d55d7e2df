/*
 * Runs the basic Savagery stab as an entity state. Each use adds ferocity through the body's
 * FerocityController, nudges the body a short step along the aim and fires one overlap hit. It
 * then returns to the main state once its attack-speed-scaled duration passes. The first stab
 * builds two static SkillDefs for the empowered secondary and utility, and on exit, when the meter
 * reads 3 or more, those defs are laid over the body's secondary and utility slots as replacement
 * overrides that SavageryEmp later removes. The slot and def fields are static, so every instance
 * of the state shares them.
 */
using BepInEx.Configuration;
using EntityStates;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using R2API.Utils;
using RoR2;
using RoR2.Audio;
using RoR2.Navigation;
using RoR2.Networking;
using RoR2.Skills;
using RoR2.UI;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Rengar
{
    class Savagery : EntityStates.BaseSkillState
    {
        /// <summary>
        /// Length of the state in seconds before attack speed; OnEnter divides it, so at attack
        /// speed 2 the stab lasts 0.1 s.
        /// </summary>
        public float baseDuration = 0.20f;
        public float duration;
        public GameObject hitEffectPrefab = VFX.rengarHitEffect;

        /// <summary>
        /// Distance added to root motion along the aim direction on entry, and only on the
        /// authority.
        /// </summary>
        public float stepDistance = 0.5f;

        public Animator animator;
        /// <summary>
        /// Static, so the last slot looked up by any instance is shared; OnExit here and in
        /// SavageryEmp refresh it from the current body before using it.
        /// </summary>
        public static GenericSkill secondarySkillSlot;
        public static GenericSkill utilitySkillSlot;

        /// <summary>
        /// Built once by skillDef and shared by every instance; null until the first stab has run.
        /// </summary>
        public static SkillDef secondaryDef;
        public static SkillDef utilityDef;

        /// <summary>
        /// Local copy of the controller's meter, compared against 3 in OnExit.
        /// </summary>
        public float ferocityBarValue;

        public override void OnEnter()
        {
            base.OnEnter();
            GetComponent<FerocityController>().AddFerocity();
            // Read after AddFerocity, so OnExit tests the value this stab brought the meter to even
            // if the state ends before its first FixedUpdate; FixedUpdate keeps it current.
            this.ferocityBarValue = base.GetComponent<FerocityController>().ferocityBarValue;
            base.characterBody.isSprinting = false;
            // Example: 0.2 s at attack speed 1.25 gives a 0.16 s state, which also sets the
            // animation's playback length.
            this.duration = this.baseDuration / this.attackSpeedStat;
            this.animator = base.GetModelAnimator();
            // Keeps the character facing the aim for half a second beyond the stab itself.
            base.StartAimMode(0.5f + this.duration, false);
            HitBoxGroup hitBoxGroup = null;
            Transform modelTransform = base.GetModelTransform();
            base.PlayAnimation("Gesture, Override", "Skill1", "M1.playbackRate", this.duration);


            AkSoundEngine.PostEvent(Rengar.skill1, base.characterBody.gameObject);

            if (modelTransform)
            {
                // Picks the group named Skill1HitBox from the model; if the model is missing or no
                // group matches, hitBoxGroup stays null and is handed to the attack as is.
                hitBoxGroup = Array.Find<HitBoxGroup>(modelTransform.GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == "Skill1HitBox");
            }
            EffectManager.SimpleMuzzleFlash(VFX.swingSkill1, base.gameObject, "BladeHitBox", true);
            // Movement and the hit run only where this body has authority, while the animation,
            // sound and muzzle flash above play on every copy.
            if (base.isAuthority)
            {
                if (base.characterMotor && base.characterDirection)
                {
                    // Zeroing velocity first makes the step a fixed 0.5-unit nudge instead of
                    // adding to running momentum.
                    base.characterMotor.velocity = Vector3.zero;
                    base.characterMotor.rootMotion += base.inputBank.aimDirection * this.stepDistance;
                }
                // Fired once on entry, so the stab hits only what overlaps the hitbox at that
                // moment; damage is 2.5 times the body's damage stat.
                new OverlapAttack
                {
                    damageType = DamageType.Generic,
                    damageColorIndex = DamageColorIndex.Default,
                    attacker = base.gameObject,
                    inflictor = base.gameObject,
                    teamIndex = base.GetTeam(),
                    damage = base.characterBody.damage * 2.5f,
                    procCoefficient = 1f,
                    hitEffectPrefab = this.hitEffectPrefab,
                    forceVector = base.characterMotor.velocity + base.GetAimRay().direction,
                    pushAwayForce = 500f,
                    hitBoxGroup = hitBoxGroup,
                    isCrit = base.RollCrit()
                }.Fire(null);
            }
            // Builds both SkillDefs and registers their language tokens on the first stab only.
            if (Savagery.secondaryDef == null) skillDef();
        }

        /// <summary>
        /// Creates the two empowered defs and adds their language tokens. The secondary runs
        /// SavageryEmp on the Body state machine with an 8 s recharge, and the utility runs
        /// BolaStrikeEmp on the Slide machine with 4 s. Both require and consume no stock.
        /// </summary>
        private void skillDef()
        {
            LanguageAPI.Add("RENGAR_SAVAGERY_EMP_NAME", "Savagery Empowered");
            LanguageAPI.Add("RENGAR_SAVAGERY_DESCRIPTION", "Rengar brutally stabs his target for bonus damage. Ferocity effect: deals increased damage and grants Attack Speed.");
            Savagery.secondaryDef = ScriptableObject.CreateInstance<SkillDef>();
            Savagery.secondaryDef.activationState = new EntityStates.SerializableEntityStateType(typeof(SavageryEmp));
            Savagery.secondaryDef.activationStateMachineName = "Body";
            Savagery.secondaryDef.baseMaxStock = 1;
            Savagery.secondaryDef.baseRechargeInterval = 8.0f;
            // Cooldown starts only once the empowered state ends, not when it is activated.
            Savagery.secondaryDef.beginSkillCooldownOnSkillEnd = true;
            Savagery.secondaryDef.canceledFromSprinting = false;
            Savagery.secondaryDef.fullRestockOnAssign = false;
            Savagery.secondaryDef.interruptPriority = InterruptPriority.Any;
            Savagery.secondaryDef.isCombatSkill = true;
            Savagery.secondaryDef.mustKeyPress = true;
            Savagery.secondaryDef.cancelSprintingOnActivation = true;
            Savagery.secondaryDef.rechargeStock = 1;
            Savagery.secondaryDef.requiredStock = 0;
            Savagery.secondaryDef.stockToConsume = 0;
            Savagery.secondaryDef.icon = Rengar.MainAssetBundle.LoadAsset<Sprite>("skill1emp");          
            Savagery.secondaryDef.skillDescriptionToken = "RENGAR_SAVAGERY_DESCRIPTION";
            Savagery.secondaryDef.skillName = "RENGAR_SAVAGERY_NAME";
            Savagery.secondaryDef.skillNameToken = "RENGAR_SAVAGERY_EMP_NAME";

            LanguageAPI.Add("RENGAR_BOLASTRIKE_EMP_NAME", "Bola Strike Empowered");
            LanguageAPI.Add("RENGAR_BOLASTRIKE_DESCRIPTION", "Rengar throws a bola, slowing the first target hit for a short duration. Ferocity effect: roots the target.");
            Savagery.utilityDef = ScriptableObject.CreateInstance<SkillDef>();
            Savagery.utilityDef.activationState = new EntityStates.SerializableEntityStateType(typeof(BolaStrikeEmp));
            Savagery.utilityDef.activationStateMachineName = "Slide";
            Savagery.utilityDef.baseMaxStock = 1;
            Savagery.utilityDef.baseRechargeInterval = 4.0f;
            Savagery.utilityDef.beginSkillCooldownOnSkillEnd = true;
            Savagery.utilityDef.canceledFromSprinting = false;
            Savagery.utilityDef.fullRestockOnAssign = false;
            Savagery.utilityDef.interruptPriority = InterruptPriority.Any;
            Savagery.utilityDef.isCombatSkill = true;
            Savagery.utilityDef.mustKeyPress = true;
            Savagery.utilityDef.cancelSprintingOnActivation = true;
            Savagery.utilityDef.rechargeStock = 1;
            Savagery.utilityDef.requiredStock = 0;
            Savagery.utilityDef.stockToConsume = 0;
            Savagery.utilityDef.icon = Rengar.MainAssetBundle.LoadAsset<Sprite>("skill3emp");          
            Savagery.utilityDef.skillDescriptionToken = "RENGAR_BOLASTRIKE_DESCRIPTION";
            Savagery.utilityDef.skillName = "RENGAR_BOLASTRIKE_NAME";
            Savagery.utilityDef.skillNameToken = "RENGAR_BOLASTRIKE_EMP_NAME";
        }

        public override void OnExit()
        {
            // The value compared here is the one read in the last FixedUpdate (or in OnEnter, if
            // none ran), so the empowered skills are swapped in when the controller reports 3 or
            // more at exit; the AddFerocity call in OnEnter has already been applied by then.
            if(ferocityBarValue >= 3)
            {
                // Plays the full-meter sound on every exit that finds the meter at 3 or more.
                AkSoundEngine.PostEvent(Rengar.barfull , base.characterBody.gameObject);

                // Looked up fresh from this body's SkillLocator, so the shared static points at
                // the current body's slot; null when there is no locator.
                Savagery.secondarySkillSlot = base.skillLocator ? base.skillLocator.secondary : null;
                if (Savagery.secondarySkillSlot)
                {
                    // The override is keyed to the body as source, so SavageryEmp and BolaStrikeEmp
                    // can unset it.
                    Savagery.secondarySkillSlot.SetSkillOverride(base.gameObject, Savagery.secondaryDef, GenericSkill.SkillOverridePriority.Replacement);
                }

                Savagery.utilitySkillSlot = base.skillLocator ? base.skillLocator.utility : null;
                if (Savagery.utilitySkillSlot)
                {
                    // Same override on the utility slot, so both empowered skills become available
                    // together.
                    Savagery.utilitySkillSlot.SetSkillOverride(base.gameObject, Savagery.utilityDef, GenericSkill.SkillOverridePriority.Replacement);
                }
            }

            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            this.ferocityBarValue = base.GetComponent<FerocityController>().ferocityBarValue;
            // Only the authority ends the state, once fixedAge reaches duration; the hand-off to
            // main then runs OnExit and its meter check.
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        /// <summary>
        /// Any priority, so another skill can cut the stab short, and OnExit and its meter check
        /// still run.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }
    }
}
