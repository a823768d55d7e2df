/*
 * Holds the primary Tear combo and a Trophy main state. Tear is a four-step melee chain in which
 * each step builds an overlap attack from a hitbox group chosen by its combo state and fires it
 * every fixed tick on the authority. It freezes motion and animation briefly on the first hit,
 * then after an attack-speed-scaled delay either chains into a new Tear with the next combo state
 * while primary is held or returns to main. The combo state crosses the network as one byte.
 * Trophy extends the main character state, copies the trophy count each tick and plays a sound on
 * a boss group defeat at exactly 6 or 10 trophies.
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
    class Tear : EntityStates.BaseSkillState
    {
        public float baseDuration = 0.20f;
        public float ferocity;

        public float duration;

        public GameObject hitEffectPrefab = VFX.rengarHitEffect;

        private Animator animator;
        private OverlapAttack attack;
        public float stopwatch;
        public float earlyExitDuration;

        /// <summary>
        /// Which step of the chain this instance plays; set by the previous step before entry,
        /// Attack1 by default.
        /// </summary>
        public Tear.ComboState comboState;

        public float baseEarlyExitDuration = 0.6f;
        public float baseComboAttackDuration = 0.8f;
        public float attackDuration;
        /// <summary>
        /// Hit stop length before attack speed: 0.1 s at attack speed 1, 0.05 s at attack speed 2.
        /// </summary>
        private float hitPauseDuration = 0.10f;
        public string slashChildName;
        private float hitPauseTimer;
        private bool hasHit;
        private bool isInHitPause;
        private BaseState.HitStopCachedState hitStopCachedState;

        /// <summary>
        /// Hitbox group names for InitMeleeOverlap: Attack1 and Attack2 use Hitbox1, Attack3 uses
        /// Hitbox2 and Attack4 uses Hitbox3.
        /// </summary>
        public string Hitbox1 = "Attack1Hitbox";
        public string Hitbox2 = "Attack2Hitbox";
        public string Hitbox3 = "Attack3Hitbox";

        private bool hasSwung;

        public AnimationCurve forwardVelocityCurve;

        private Vector3 direction;

        private Transform modelTransform;

        private CharacterModel characterModel;

        private HurtBoxGroup hurtboxGroup;

        public float stepDistance;
        public float chainDelay;

        public static CharacterBody body;

        public override void OnEnter()
        {
            base.OnEnter();
            base.StartAimMode(0.5f + this.baseComboAttackDuration, false);

            // stopwatch is checked before it is zeroed, so the names are blanked only when the
            // instance enters with 0.2 s or more already counted; a fresh instance starts at 0.
            if (this.stopwatch >= 0.2f)
            {
                Hitbox1 = "";
                Hitbox2 = "";
                Hitbox3 = "";
            }
            this.stopwatch = 0;
            this.earlyExitDuration = this.baseEarlyExitDuration / this.attackSpeedStat;
            this.animator = base.GetModelAnimator();
            this.modelTransform = base.GetModelTransform();
            // Example at attack speed 2: attack 0.4 s, early exit 0.3 s and chain delay 0.2 s,
            // after which FixedUpdate moves on.
            this.attackDuration = this.baseComboAttackDuration / this.attackSpeedStat;
            this.chainDelay = 0.4f / this.attackSpeedStat;
            if (this.modelTransform)
            {
                this.characterModel = this.modelTransform.GetComponent<CharacterModel>();
                this.hurtboxGroup = this.modelTransform.GetComponent<HurtBoxGroup>();
            }
            switch (this.comboState)
            {
                case Tear.ComboState.Attack1:
                    // Attack1 and Attack2 use a 1.7 damage coefficient, and Attack3 and Attack4
                    // use 2.
                    this.attack = base.InitMeleeOverlap(1.7f, this.hitEffectPrefab, base.GetModelTransform(), this.Hitbox1);
                    base.PlayCrossfade("Gesture, Override", "Attack1", "M1.playbackRate", this.attackDuration, 0.05f);

                    AkSoundEngine.PostEvent(Rengar.hit , base.characterBody.gameObject);

                    EffectManager.SimpleMuzzleFlash(VFX.swingLeft, base.gameObject, "BladeHitBox", true);
                    base.characterBody.isSprinting = false;
                    break;
                case Tear.ComboState.Attack2:
                    this.attack = base.InitMeleeOverlap(1.7f, this.hitEffectPrefab, base.GetModelTransform(), this.Hitbox1);
                    base.PlayCrossfade("Gesture, Override", "Attack2", "M1.playbackRate", this.attackDuration, 0.05f);

                    AkSoundEngine.PostEvent(Rengar.hit, base.characterBody.gameObject);

                    EffectManager.SimpleMuzzleFlash(VFX.swingRight, base.gameObject, "BladeHitBox", true);
                    base.characterBody.isSprinting = false;
                    break;
                case Tear.ComboState.Attack3:
                    this.attack = base.InitMeleeOverlap(2f, this.hitEffectPrefab, base.GetModelTransform(), this.Hitbox2);
                    base.PlayCrossfade("Gesture, Override", "Attack3", "M1.playbackRate", this.attackDuration, 0.05f);

                    AkSoundEngine.PostEvent(Rengar.hit, base.characterBody.gameObject);

                    EffectManager.SimpleMuzzleFlash(VFX.swingMiddle, base.gameObject, "BladeHitBox", true);
                    base.characterBody.isSprinting = false;
                    break;
                case Tear.ComboState.Attack4:
                    this.attack = base.InitMeleeOverlap(2f, this.hitEffectPrefab, base.GetModelTransform(), this.Hitbox3);
                    base.PlayCrossfade("Gesture, Override", "Attackcrit", "M1.playbackRate", this.attackDuration, 0.05f);

                    AkSoundEngine.PostEvent(Rengar.bloodyhit, base.characterBody.gameObject);

                    // Only the fourth step applies bleed, replacing the damage type
                    // InitMeleeOverlap set.
                    this.attack.damageType = DamageType.BleedOnHit;
                    EffectManager.SimpleMuzzleFlash(VFX.swingStraight, base.gameObject, "BladeHitBox", true);
                    base.characterBody.isSprinting = false;
                    break;
                default:
                    break;
            }
            // Applied after the switch to whichever attack was built, so every step has a half
            // proc coefficient.
            this.attack.procCoefficient = 0.5f;
            this.slashChildName = "BladeHitBox";
            // Keeps the aim timer running one second past the attack.
            base.characterBody.SetAimTimer(this.attackDuration + 1f);
            this.attack.hitEffectPrefab = this.hitEffectPrefab;
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.hitPauseTimer -= Time.fixedDeltaTime;
            if (base.isAuthority)
            {
                // The same OverlapAttack is fired every tick, so its record of struck targets
                // carries across ticks of one step.
                bool flag = this.attack.Fire(null);
                this.hasHit |= flag;
                if (flag)
                {
                    // Only the first hit caches motor and animator state and starts the timer;
                    // further hits during the pause do not restart it.
                    if (!this.isInHitPause)
                    {
                        this.hitStopCachedState = base.CreateHitStopCachedState(base.characterMotor, this.animator, "M1.playbackRate");
                        this.hitPauseTimer = this.hitPauseDuration / this.attackSpeedStat;
                        this.isInHitPause = true;
                    }
                }
                // When the timer runs out, the cached velocity and playback rate are restored and
                // the pause ends.
                if (this.hitPauseTimer <= 0f && this.isInHitPause)
                {
                    base.ConsumeHitStopCachedState(this.hitStopCachedState, base.characterMotor, this.animator);
                    this.isInHitPause = false;
                }
            }
            // The stopwatch halts during hit stop, so the chain delay counts only unpaused time,
            // while velocity and playback rate are held at zero each tick.
            if (!this.isInHitPause)
            {
                this.stopwatch += Time.fixedDeltaTime;
            }
            else
            {
                base.characterMotor.velocity = Vector3.zero;
                this.animator.SetFloat("M1.playbackRate", 0f);
            }
            if (base.isAuthority && this.stopwatch >= chainDelay)
            {
                // Holding primary past the chain delay moves to the next step, for example Attack2
                // to Attack3; at Attack4 the chain goes back to main even if primary is held.
                if (base.inputBank.skill1.down && this.comboState != ComboState.Attack4)
                {
                    // A new instance starts with stopwatch at 0 and the default hitbox names.
                    Tear nextAttack = new Tear();
                    nextAttack.comboState = (Tear.ComboState)((int)this.comboState + 1);
                    this.outer.SetNextState(nextAttack);
                }
                else if (this.stopwatch >= chainDelay)
                {
                    this.outer.SetNextStateToMain();
                }
            }
        }

        /// <summary>
        /// Writes the combo state as one byte so other copies play the same step; OnDeserialize
        /// reads it back in the same order after the base data.
        /// </summary>
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write((byte)this.comboState);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            this.comboState = (Tear.ComboState)reader.ReadByte();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // While primary is held only Skill priority or higher can replace this state, so lower
            // interrupts cannot cut the chain; when primary is released, any interrupt can.
            if (base.inputBank.skill1.down)
            {
                return InterruptPriority.Skill;
            }
            return InterruptPriority.Any;
        }

        public enum ComboState
        {
            Attack1,
            Attack2,
            Attack3,
            Attack4
        }
    }
    /// <summary>
    /// Main character state that keeps a copy of the trophy count and plays a sound on boss group
    /// defeats.
    /// </summary>
    class Trophy : GenericCharacterMain
    {
        private EntityStateMachine state;
        private Action fixedUpdate;
        private float trophyStackValue;
        
        public void Awake()
        {
            BossGroup.onBossGroupDefeatedServer += BossGroup_onBossGroupDefeatedServer;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            this.trophyStackValue = base.GetComponent<FerocityController>().trophyStackValue;

            // Builds a delegate bound to this instance from the function pointer of
            // BaseCharacterMain.FixedUpdate, so calling it runs that method's body directly
            // instead of through the override chain.
            var startFunction = typeof(BaseCharacterMain).GetMethod("FixedUpdate");
            var fixedUpdateBase = startFunction.MethodHandle.GetFunctionPointer();
            fixedUpdate = (Action)Activator.CreateInstance(typeof(Action), this, fixedUpdateBase);

            BossGroup.onBossGroupDefeatedServer += BossGroup_onBossGroupDefeatedServer;

            state = EntityStateMachine.FindByCustomName(base.gameObject, "Lmao");
        }

        public void TrophyShit()
        {
            
        }

        /// <summary>
        /// Runs the normal main update, refreshes the trophy count, then also invokes
        /// BaseCharacterMain.FixedUpdate through the delegate, which is null until OnEnter has
        /// built it.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.trophyStackValue = base.GetComponent<FerocityController>().trophyStackValue;
            fixedUpdate();
        }

        public override void OnExit()
        {
            // Detaches one subscription of the handler when the state ends.
            BossGroup.onBossGroupDefeatedServer -= BossGroup_onBossGroupDefeatedServer;
            base.OnExit();
        }

        /// <summary>
        /// Uses exact equality, so only counts of 6 or 10 play a sound; the count is the one last
        /// copied in OnEnter or FixedUpdate.
        /// </summary>
        private void BossGroup_onBossGroupDefeatedServer(BossGroup obj)
        {
            if(trophyStackValue == 6)
            {
                AkSoundEngine.PostEvent(Rengar.trophyR4, base.characterBody.gameObject);
            }
            if (trophyStackValue == 10)
            {
                AkSoundEngine.PostEvent(Rengar.trophyR5, base.characterBody.gameObject);
            }
        }
    }
}
