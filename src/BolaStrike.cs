/*
 * Runs the basic bola throw as an entity state. On entry it adds one ferocity through the body's
 * FerocityController and fires a slowing projectile from the authority. On the first cast it also
 * builds the empowered secondary and utility SkillDefs into static fields. FixedUpdate keeps
 * copying the controller's bar value and returns the machine to main once the attack-speed-scaled
 * duration passes. OnExit checks that copy and, at 3 or more, lays the empowered defs over the
 * body's secondary and utility slots as Replacement overrides keyed to the body, which
 * BolaStrikeEmp later removes.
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
    /// <summary>
    /// Basic bola throw. It adds one ferocity, and if the bar stands at 3 or more when it ends it
    /// swaps the secondary and utility slots to their empowered versions.
    /// </summary>
    internal class BolaStrike : BaseSkillState
    {
        /// <summary>
        /// Set in OnEnter to baseDuration divided by attack speed; at attack speed 1.5 it is 0.3 /
        /// 1.5 = 0.2 seconds.
        /// </summary>
        public float duration;
        public float baseDuration = 0.3f;

        /// <summary>
        /// Static, so shared by every instance and also written by BolaStrikeEmp; it holds
        /// whichever body's slot was read last.
        /// </summary>
        public static GenericSkill secondarySkillSlot;

        public static GenericSkill utilitySkillSlot;

        /// <summary>
        /// Built once by skillDef and then shared by every Rengar body; OnEnter builds them before
        /// any OnExit reads them.
        /// </summary>
        public static SkillDef secondaryDef;
        public static SkillDef utilityDef;

        /// <summary>
        /// Copy of the controller's bar value; OnExit decides on this copy, not on the controller.
        /// </summary>
        public float ferocityBarValue;

        public override void OnEnter()
        {
            base.OnEnter();

            // The FerocityController must sit on the same GameObject as the body, as each
            // GetComponent call here assumes.
            GetComponent<FerocityController>().AddFerocity();

            // Read after AddFerocity, so this holds the value this cast brought the bar to, even if
            // the state ends before its first FixedUpdate. The third cast reads 3 and empowers.
            ferocityBarValue = GetComponent<FerocityController>().ferocityBarValue;

            // duration is assigned only on the next line, so this uses its prior value, 0 for a
            // new state, and asks for 2 seconds; the aim-ray call below starts aim mode again for
            // 2 seconds.
            base.StartAimMode(duration + 2f, false);
            duration = baseDuration / this.attackSpeedStat;

            // Recoil and bloom reuse Captain's FireTazer values, so changing those also changes
            // this throw.
            base.AddRecoil(-1f * FireTazer.recoilAmplitude, -1.5f * FireTazer.recoilAmplitude, -0.25f * FireTazer.recoilAmplitude, 0.25f * FireTazer.recoilAmplitude);
            base.characterBody.AddSpreadBloom(FireTazer.bloom);

            PlayAnimation("Gesture, Override", "Spell3", "Skill3.playbackRate", duration);

            AkSoundEngine.PostEvent(Rengar.skill3_cast, characterBody.gameObject);

            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);

            // Only the authority fires, so a cast makes one projectile rather than one per
            // networked copy of the state; the animation, sound and effect run on every copy.
            if (base.isAuthority)
            {
                // Damage is three times damageStat, so a damageStat of 12 gives 36; crit is rolled
                // once per throw.
                var bullet = new FireProjectileInfo
                {
                    projectilePrefab = Rengar.bolaProjectile,
                    position = aimRay.origin,
                    rotation = Util.QuaternionSafeLookRotation(aimRay.direction),
                    owner = gameObject,
                    damage = damageStat *3f,
                    force = 40f,
                    crit = Util.CheckRoll(critStat, characterBody.master),
                    damageTypeOverride = DamageType.SlowOnHit
                };
                ProjectileManager.instance.FireProjectile(bullet);
            }

            EffectManager.SimpleEffect(VFX.slingNetCast, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), true);

            // Builds the empowered SkillDefs and registers their text on the first cast only.
            if (secondaryDef == null) skillDef();
        }

        /// <summary>
        /// Creates the two empowered SkillDefs and registers their text through LanguageAPI. Each
        /// has one stock, 0 requiredStock and 0 stockToConsume, and its cooldown starts when the
        /// skill ends: 8 seconds for the secondary, 4 for the utility. canceledFromSprinting is
        /// assigned twice in each, and the later true is the value that holds.
        /// </summary>
        private void skillDef()
        {
            LanguageAPI.Add("RENGAR_SAVAGERY_EMP_NAME", "Savagery Empowered");
            LanguageAPI.Add("RENGAR_SAVAGERY_DESCRIPTION", "Rengar brutally stabs his target for bonus damage. Ferocity effect: deals increased damage and grants Attack Speed.");

            secondaryDef = ScriptableObject.CreateInstance<SkillDef>();
            secondaryDef.activationState = new SerializableEntityStateType(typeof(SavageryEmp));
            secondaryDef.activationStateMachineName = "Body";
            secondaryDef.baseMaxStock = 1;
            secondaryDef.baseRechargeInterval = 8f;
            secondaryDef.beginSkillCooldownOnSkillEnd = true;
            secondaryDef.canceledFromSprinting = false;
            secondaryDef.fullRestockOnAssign = false;
            secondaryDef.interruptPriority = InterruptPriority.Any;
            secondaryDef.isCombatSkill = true;
            secondaryDef.mustKeyPress = true;
            secondaryDef.canceledFromSprinting = true;
            secondaryDef.rechargeStock = 1;
            secondaryDef.requiredStock = 0;
            secondaryDef.stockToConsume = 0;

            secondaryDef.icon = Rengar.MainAssetBundle.LoadAsset<Sprite>("skill1emp");
            secondaryDef.skillDescriptionToken = "RENGAR_SAVAGERY_DESCRIPTION";
            // skillName keeps the normal skill's token while skillNameToken shows the empowered
            // name.
            secondaryDef.skillName = "RENGAR_SAVAGERY_NAME";
            secondaryDef.skillNameToken = "RENGAR_SAVAGERY_EMP_NAME";


            LanguageAPI.Add("RENGAR_BOLASTRIKE_EMP_NAME", "Bola Strike Empowered");
            LanguageAPI.Add("RENGAR_BOLASTRIKE_DESCRIPTION", "Rengar throws a bola, slowing the first target hit for a short duration. Ferocity effect: roots the target.");

            utilityDef = ScriptableObject.CreateInstance<SkillDef>();
            utilityDef.activationState = new SerializableEntityStateType(typeof(BolaStrikeEmp));
            utilityDef.activationStateMachineName = "Slide";
            utilityDef.baseMaxStock = 1;
            utilityDef.baseRechargeInterval = 4f;
            utilityDef.beginSkillCooldownOnSkillEnd = true;
            utilityDef.canceledFromSprinting = false;
            utilityDef.fullRestockOnAssign = false;
            utilityDef.interruptPriority = InterruptPriority.Any;
            utilityDef.isCombatSkill = true;
            utilityDef.mustKeyPress = true;
            utilityDef.canceledFromSprinting = true;
            utilityDef.rechargeStock = 1;
            utilityDef.requiredStock = 0;
            utilityDef.stockToConsume = 0;

            utilityDef.icon = Rengar.MainAssetBundle.LoadAsset<Sprite>("skill3emp");
            utilityDef.skillDescriptionToken = "RENGAR_BOLASTRIKE_DESCRIPTION";
            utilityDef.skillName = "RENGAR_BOLASTRIKE_NAME";
            utilityDef.skillNameToken = "RENGAR_BOLASTRIKE_EMP_NAME";

        }
        public override void OnExit()
        {
            base.OnExit();

            // 3 or more, so a cast that ends after another cast has raised the bar past 3 still
            // empowers.
            if (ferocityBarValue >= 3f)
            {
                AkSoundEngine.PostEvent(Rengar.barfull, characterBody.gameObject);

                secondarySkillSlot = skillLocator ? skillLocator.secondary : null;
                if (secondarySkillSlot)
                {
                    // The body's GameObject is the override source; BolaStrikeEmp unsets with the
                    // same source, def and Replacement priority so the two calls pair up.
                    secondarySkillSlot.SetSkillOverride(gameObject, secondaryDef, GenericSkill.SkillOverridePriority.Replacement);
                }

                utilitySkillSlot = skillLocator ? skillLocator.utility : null;
                if (utilitySkillSlot)
                {
                    utilitySkillSlot.SetSkillOverride(gameObject, utilityDef, GenericSkill.SkillOverridePriority.Replacement);
                }
            }


        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Re-reading here picks up ferocity that another cast adds while this one runs.
            ferocityBarValue = GetComponent<FerocityController>().ferocityBarValue;
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }


        /// <summary>
        /// Any lets any other state interrupt this throw, and OnExit still runs then, so an
        /// interrupted cast can still empower.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }
    }
}
