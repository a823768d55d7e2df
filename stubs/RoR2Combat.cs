// Plain stand-in for the game's bodies in play: stats and buffs, movement and input, health and
// damage, melee and projectile hits, target search, skills, entity states and their machines.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class CharacterBody : MonoBehaviour
    {
        [Flags] public enum BodyFlags { None = 0, ImmuneToExecutes = 1, HasBackstabPassive = 2 }

        public string baseNameToken, subtitleNameToken;
        public BodyFlags bodyFlags;
        public bool rootMotionInMainState, wasLucky, hideCrosshair, isChampion, isSprinting;
        public float mainRootSpeed, baseMaxHealth, levelMaxHealth, baseRegen, levelRegen, baseMaxShield, levelMaxShield,
            baseMoveSpeed, levelMoveSpeed, baseAcceleration, baseJumpPower, levelJumpPower, baseDamage, levelDamage,
            baseAttackSpeed, levelAttackSpeed, baseCrit, levelCrit, baseArmor, levelArmor, sprintingSpeedMultiplier;
        public int baseJumpCount;
        public GameObject crosshairPrefab, preferredPodPrefab;
        public Transform aimOriginTransform;
        public HullClassification hullClassification;
        public Texture portraitIcon;
        public object currentVehicle;
        public uint skinIndex;
        public CharacterMaster master;
        public float level = 1;

        public float maxHealth { get; private set; }
        public float damage { get; private set; }
        public float crit { get; private set; }
        public float armor { get; private set; }
        public float moveSpeed { get; private set; }
        public float attackSpeed { get; private set; }
        public bool hasCloakBuff { get; private set; }

        readonly List<KeyValuePair<BuffDef, float>> timedBuffs = new List<KeyValuePair<BuffDef, float>>();
        public IEnumerable<BuffDef> activeBuffsList => timedBuffs.Select(b => b.Key).Distinct();

        void Awake() => RecalculateStats();

        public void RecalculateStats() => On.RoR2.CharacterBody.Run(this);

        // The method's own body, which the hooks call as orig.
        internal void RecalculateStatsBody()
        {
            float Stat(float baseValue, float perLevel) => baseValue + perLevel * (level - 1);
            maxHealth = Stat(baseMaxHealth, levelMaxHealth);
            damage = Stat(baseDamage, levelDamage);
            crit = Stat(baseCrit, levelCrit);
            armor = Stat(baseArmor, levelArmor);
            attackSpeed = Stat(baseAttackSpeed, levelAttackSpeed);
            moveSpeed = Stat(baseMoveSpeed, levelMoveSpeed) * (HasBuff(RoR2Content.Buffs.CloakSpeed) ? 1.4f : 1f);
            if (HasBuff(RoR2Content.Buffs.Slow50)) moveSpeed *= 0.5f;
            hasCloakBuff = HasBuff(RoR2Content.Buffs.Cloak);
        }

        public bool HasBuff(BuffDef buffDef) => timedBuffs.Any(b => b.Key == buffDef);

        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            int i = timedBuffs.FindIndex(b => b.Key == buffDef);
            if (i >= 0 && !buffDef.canStack) timedBuffs[i] = new KeyValuePair<BuffDef, float>(buffDef, Math.Max(duration, timedBuffs[i].Value));
            else timedBuffs.Add(new KeyValuePair<BuffDef, float>(buffDef, duration));
            RecalculateStats();
        }

        public void ClearTimedBuffs(BuffDef buffDef)
        {
            if (timedBuffs.RemoveAll(b => b.Key == buffDef) > 0) RecalculateStats();
        }

        void FixedUpdate()
        {
            for (int i = 0; i < timedBuffs.Count; i++)
                timedBuffs[i] = new KeyValuePair<BuffDef, float>(timedBuffs[i].Key, timedBuffs[i].Value - Time.fixedDeltaTime);
            if (timedBuffs.RemoveAll(b => b.Value <= 1e-4f) > 0) RecalculateStats();
        }

        /// <summary>
        /// Empty in this stub, so nothing changes; in the game this keeps the body turned toward
        /// its aim direction for the given duration.
        /// </summary>
        public void SetAimTimer(float duration) { }
        /// <summary>
        /// Empty in this stub, so the value is ignored; in the game this widens the crosshair
        /// spread by the given amount.
        /// </summary>
        public void AddSpreadBloom(float value) { }
    }

    public class CharacterMotor : MonoBehaviour
    {
        public float walkSpeedPenaltyCoefficient, mass, airControl;
        public CharacterDirection characterDirection;
        public bool muteWalkMotion, disableAirControlUntilCollision, generateParametersOnAwake;
        public Vector3 velocity, rootMotion;
        public KinematicCharacterMotor Motor => GetComponent<KinematicCharacterMotor>();

        // Velocity and root motion move the body each step.
        void FixedUpdate()
        {
            // Only velocity and root motion move the body here, with no gravity, collision or
            // ground checks, unlike the game's motor, which moves through the kinematic character
            // controller.
            transform.position += velocity * Time.fixedDeltaTime + rootMotion;
            rootMotion = Vector3.zero;
        }
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector, forward = Vector3.forward;
        public Transform targetTransform, overrideAnimatorForwardTransform;
        public Component rootMotionAccumulator;
        public Animator modelAnimator;
        public bool driveFromRootRotation;
        public float turnSpeed;
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState { public bool down, justPressed; }
        public Vector3 moveVector, aimDirection = Vector3.forward;
        public ButtonState skill1, skill2, skill3, skill4;
        public Vector3 aimOrigin => GetComponent<CharacterBody>().aimOriginTransform.position;
    }

    [Flags]
    public enum DamageType { Generic = 0, BypassArmor = 1, SlowOnHit = 2, Stun1s = 4, BleedOnHit = 8, WeakOnHit = 16, DoT = 32 }
    public enum DamageColorIndex { Default }

    public class DamageInfo
    {
        public float damage, procCoefficient;
        public bool crit;
        public GameObject attacker, inflictor;
        public DamageType damageType;
    }

    public class HealthComponent : MonoBehaviour
    {
        static readonly BuffDef Stunned = RoR2Content.Def<BuffDef>("Stunned");

        public float health, shield, barrier, magnetiCharge, globalDeathEventChanceCoefficient;
        public CharacterBody body;
        public bool dontShowHealthbar;
        float bleedDamage, bleedClock;

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            health = body.maxHealth;
        }

        // A crit doubles the damage, armour lowers it unless it bypasses armour, and the damage
        // types leave their mark on the victim.
        public void TakeDamage(DamageInfo info)
        {
            float amount = info.damage * (info.crit ? 2f : 1f);
            if ((info.damageType & DamageType.BypassArmor) == 0)
                amount *= body.armor >= 0 ? 100f / (100f + body.armor) : 2f - 100f / (100f - body.armor);
            float before = health;
            // Only health is lowered here, with no floor below zero other than the clamp; in the
            // game, damage first uses up barrier and then shield before it reaches health.
            health = Math.Max(0f, health - amount);
            Records.Add($"damage {Engine.F(info.damage)} crit {info.crit} {info.damageType} lost {Engine.F(before - health)} ({gameObject.name})");
            if ((info.damageType & DamageType.SlowOnHit) != 0) body.AddTimedBuff(RoR2Content.Buffs.Slow50, 2f);
            if ((info.damageType & DamageType.Stun1s) != 0) body.AddTimedBuff(Stunned, 1f);
            if ((info.damageType & DamageType.WeakOnHit) != 0) body.AddTimedBuff(RoR2Content.Buffs.Weak, 6f);
            if ((info.damageType & DamageType.BleedOnHit) != 0)
            {
                // Bleed deals 240% of the attacker's damage over 3 s, in ticks of a quarter second.
                bleedDamage = info.attacker.GetComponent<CharacterBody>().damage * 0.2f;
                body.AddTimedBuff(RoR2Content.Buffs.Bleeding, 3f);
            }
        }

        void FixedUpdate()
        {
            if (!body.HasBuff(RoR2Content.Buffs.Bleeding)) { bleedClock = 0; return; }
            if ((bleedClock += Time.fixedDeltaTime) < 0.25f - 1e-4f) return;
            bleedClock = 0;
            TakeDamage(new DamageInfo { damage = bleedDamage, damageType = DamageType.DoT });
        }
    }

    public static class Util
    {
        // Crit rolls are random, from a fixed seed.
        static readonly System.Random rng = new System.Random(1);
        /// <summary>
        /// The master argument is ignored here, so luck plays no part; in the game, the master's
        /// luck adds rerolls or takes them away. The seeded generator makes every run give the same
        /// sequence of rolls.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster = null) => rng.NextDouble() * 100 < percentChance;
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) =>
            forward.magnitude > 1e-5f ? Quaternion.LookRotation(forward) : Quaternion.identity;

        internal static IEnumerable<HurtBox> LiveHurtBoxes() =>
            UnityEngine.Object.FindObjectsOfType<HurtBox>().Where(h => h.healthComponent && h.healthComponent.health > 0);
    }

    public class OverlapAttack
    {
        public GameObject attacker, inflictor, hitEffectPrefab;
        public TeamIndex teamIndex;
        public float damage, procCoefficient, pushAwayForce;
        public Vector3 forceVector;
        public HitBoxGroup hitBoxGroup;
        public bool isCrit;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
        public int maximumOverlapTargets = 100;
        readonly List<HealthComponent> hit = new List<HealthComponent>();

        static bool Inside(Transform box, Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(box.rotation) * (point - box.position), half = box.lossyScale * 0.5f;
            return Math.Abs(local.x) <= half.x && Math.Abs(local.y) <= half.y && Math.Abs(local.z) <= half.z;
        }

        // Hits each enemy inside one of the group's boxes, each once for this attack.
        public bool Fire(List<HurtBox> hitResults = null)
        {
            bool any = false;
            if (!hitBoxGroup) return false;
            // A target counts as hit when the centre of its hurt box lies inside a box, unlike the
            // game, which tests the boxes against colliders with physics overlap queries.
            foreach (var hurtBox in Util.LiveHurtBoxes())
            {
                var victim = hurtBox.healthComponent;
                if (hit.Count >= maximumOverlapTargets) break;
                if (hit.Contains(victim) || TeamComponent.GetObjectTeam(victim.gameObject) == teamIndex) continue;
                if (!hitBoxGroup.hitBoxes.Any(b => b && Inside(b.transform, hurtBox.transform.position))) continue;
                hit.Add(victim);
                any = true;
                EffectManager.SimpleEffect(hitEffectPrefab, hurtBox.transform.position, Quaternion.identity, true);
                victim.TakeDamage(new DamageInfo { damage = damage, crit = isCrit, attacker = attacker, inflictor = inflictor, damageType = damageType, procCoefficient = procCoefficient });
                hitResults?.Add(hurtBox);
            }
            return any;
        }
    }

    public class BullseyeSearch
    {
        public enum SortMode { None, Distance }
        public Vector3 searchOrigin, searchDirection;
        public float maxDistanceFilter = float.PositiveInfinity;
        public TeamMask teamMaskFilter;
        public SortMode sortMode;
        IEnumerable<HurtBox> candidates = Enumerable.Empty<HurtBox>();

        public void RefreshCandidates()
        {
            var found = Util.LiveHurtBoxes().Where(h => teamMaskFilter.HasTeam(TeamComponent.GetObjectTeam(h.healthComponent.gameObject))
                && Vector3.Distance(h.transform.position, searchOrigin) <= maxDistanceFilter).ToList();
            candidates = sortMode == SortMode.Distance ? found.OrderBy(h => Vector3.Distance(h.transform.position, searchOrigin)).ToList() : found;
        }
        public void FilterOutGameObject(GameObject gameObject) => candidates = candidates.Where(h => h.healthComponent.gameObject != gameObject).ToList();
        public IEnumerable<HurtBox> GetResults() => candidates;
    }

    public class SkillLocator : MonoBehaviour
    {
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken, skillDescriptionToken, keywordToken;
            public Sprite icon;
        }
        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;
    }

    public class GenericSkill : MonoBehaviour
    {
        public enum SkillOverridePriority { Default, Loadout, Upgrade, Replacement, Contextual, Network }

        private SkillFamily _skillFamily;
        public SkillFamily skillFamily => _skillFamily;
        readonly List<(object source, SkillDef skillDef, SkillOverridePriority priority)> overrides = new List<(object, SkillDef, SkillOverridePriority)>();
        public int stock;
        float rechargeStopwatch;
        EntityState activeState;

        // The override of highest priority, among equal ones the one set last, else the family's
        // variant.
        public SkillDef skillDef => overrides.Count > 0
            ? overrides.Where(o => o.priority == overrides.Max(m => m.priority)).Last().skillDef
            : _skillFamily?.variants[0].skillDef;

        void Awake() => stock = skillDef?.baseMaxStock ?? 0;

        public void SetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
        {
            if (overrides.Contains((source, skillDef, priority))) return;
            overrides.Add((source, skillDef, priority));
            if (this.skillDef.fullRestockOnAssign) stock = this.skillDef.baseMaxStock;
        }

        public void UnsetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority) => overrides.Remove((source, skillDef, priority));

        public bool ExecuteIfReady()
        {
            var def = skillDef;
            if (def == null || stock < def.requiredStock) return false;
            var state = def.activationState.Instantiate();
            if (!EntityStateMachine.FindByCustomName(gameObject, def.activationStateMachineName).SetInterruptState(state, def.interruptPriority)) return false;
            stock -= def.stockToConsume;
            activeState = state;
            return true;
        }

        void FixedUpdate()
        {
            var def = skillDef;
            if (def == null || stock >= def.baseMaxStock) { rechargeStopwatch = 0; return; }
            // Where the cooldown begins at the skill's end, the clock waits while its state runs.
            if (def.beginSkillCooldownOnSkillEnd && activeState?.outer != null && activeState.outer.IsRunning(activeState)) return;
            rechargeStopwatch += Time.fixedDeltaTime;
            if (rechargeStopwatch < def.baseRechargeInterval - 1e-4f) return;
            rechargeStopwatch = 0;
            stock = Math.Min(def.baseMaxStock, stock + def.rechargeStock);
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType, mainStateType;
        public EntityState state { get; private set; }
        EntityState nextState;

        void Awake() => SetNextState(initialStateType.Instantiate());

        internal bool IsRunning(EntityState s) => state == s || nextState == s;

        public void SetNextState(EntityState newNextState)
        {
            newNextState.outer = this;
            nextState = newNextState;
        }
        public void SetNextStateToMain() => SetNextState(mainStateType.Instantiate());

        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            var current = nextState ?? state;
            if (current != null && current.GetMinimumInterruptPriority() > interruptPriority) return false;
            SetNextState(newNextState);
            return true;
        }

        void FixedUpdate()
        {
            if (nextState != null)
            {
                var entering = nextState;
                nextState = null;
                state?.OnExit();
                state = entering;
                state.OnEnter();
            }
            state?.FixedUpdate();
        }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) =>
            gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public SerializableEntityStateType activationState;
        public string activationStateMachineName, skillDescriptionToken, skillName, skillNameToken;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public float baseRechargeInterval;
        public bool beginSkillCooldownOnSkillEnd, canceledFromSprinting, fullRestockOnAssign, isCombatSkill, mustKeyPress, cancelSprintingOnActivation;
        public InterruptPriority interruptPriority;
        public Sprite icon;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
            public string unlockableName;
            public ViewablesCatalog.Node viewableNode;
        }
        public Variant[] variants;
    }
}

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour { public GameObject ghostPrefab; public bool allowPrediction; }
    public class ProjectileDamage : MonoBehaviour { public DamageType damageType; }
    public class ProjectileSimple : MonoBehaviour { public float lifetime, desiredForwardSpeed; }
    public class ProjectileImpactExplosion : MonoBehaviour { public GameObject impactEffect; public bool destroyOnWorld; public float blastRadius; }
    public class ProjectileDeployToOwner : MonoBehaviour { }
    public class ProjectileStickOnImpact : MonoBehaviour { }

    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab, owner;
        public Vector3 position;
        public Quaternion rotation;
        public float damage, force;
        public bool crit;
        public DamageType? damageTypeOverride;
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        // The projectile flies from its position along its rotation; the first enemy within its
        // blast radius of that path, up to its speed times its lifetime, takes the hit.
        public void FireProjectile(FireProjectileInfo info)
        {
            // No projectile object is spawned here, and the hit is resolved at once; in the game,
            // the prefab is instantiated and flies, and it deals damage on a later impact.
            var prefab = info.projectilePrefab;
            var ghost = prefab.GetComponent<ProjectileController>().ghostPrefab;
            Records.Add($"projectile {prefab.name} ghost {(ghost ? ghost.name : "none")}");
            var flight = prefab.GetComponent<ProjectileSimple>();
            var impact = prefab.GetComponent<ProjectileImpactExplosion>();
            Vector3 direction = info.rotation * Vector3.forward;
            var team = TeamComponent.GetObjectTeam(info.owner);
            var target = Util.LiveHurtBoxes()
                .Where(h => TeamComponent.GetObjectTeam(h.healthComponent.gameObject) != team)
                .Select(h => (hurtBox: h, along: Vector3.Dot(h.transform.position - info.position, direction)))
                .Where(c => c.along >= 0 && c.along <= flight.desiredForwardSpeed * flight.lifetime
                    && Vector3.Distance(info.position + direction * c.along, c.hurtBox.transform.position) <= impact.blastRadius)
                .OrderBy(c => c.along).FirstOrDefault().hurtBox;
            if (!target) return;
            EffectManager.SimpleEffect(impact.impactEffect, target.transform.position, info.rotation, true);
            target.healthComponent.TakeDamage(new DamageInfo
            {
                damage = info.damage, crit = info.crit, attacker = info.owner, inflictor = info.owner,
                damageType = info.damageTypeOverride ?? prefab.GetComponent<ProjectileDamage>().damageType,
            });
        }
    }
}

namespace KinematicCharacterController
{
    public enum RigidbodyInteractionType { None, Kinematic, SimulatedDynamic }
    public enum StepHandlingMethod { None, Standard, Extra }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        public MonoBehaviour CharacterController;
        public CapsuleCollider Capsule;
        public Rigidbody Rigidbody;
        public bool DetectDiscreteCollisions, PreventSnappingOnLedges, PreserveAttachedRigidbodyMomentum, HasPlanarConstraint,
            LedgeHandling, InteractiveRigidbodyHandling, SafeMovement;
        public float GroundDetectionExtraDistance, MaxStepHeight, MinRequiredStepDepth, MaxStableSlopeAngle, MaxStableDistanceFromLedge, MaxStableDenivelationAngle;
        public RigidbodyInteractionType RigidbodyInteractionType;
        public Vector3 PlanarConstraintAxis;
        public StepHandlingMethod StepHandling;
        /// <summary>
        /// Empty in this stub; in the kinematic character controller this forces the motor off the
        /// ground so that a launch or jump is not snapped back down.
        /// </summary>
        public void ForceUnground() { }
    }
}

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        public Type stateType;
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
        internal EntityState Instantiate() => (EntityState)Activator.CreateInstance(stateType);
    }

    public class EntityState
    {
        public RoR2.EntityStateMachine outer;
        public float fixedAge { get; protected set; }
        public GameObject gameObject => outer.gameObject;
        public Transform transform => outer.transform;
        protected RoR2.CharacterBody characterBody => GetComponent<RoR2.CharacterBody>();
        protected RoR2.CharacterMotor characterMotor => GetComponent<RoR2.CharacterMotor>();
        protected RoR2.CharacterDirection characterDirection => GetComponent<RoR2.CharacterDirection>();
        protected RoR2.InputBankTest inputBank => GetComponent<RoR2.InputBankTest>();
        protected RoR2.SkillLocator skillLocator => GetComponent<RoR2.SkillLocator>();
        /// <summary>
        /// Always true here; in the game, this reflects whether the local instance has network
        /// authority over the object, so code it guards runs on one machine only.
        /// </summary>
        protected bool isAuthority => true;

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
        public virtual void OnSerialize(NetworkWriter writer) { }
        public virtual void OnDeserialize(NetworkReader reader) { }

        protected T GetComponent<T>() => outer.GetComponent<T>();
        protected Transform GetModelTransform() => GetComponent<RoR2.ModelLocator>()?.modelTransform;
        protected Animator GetModelAnimator() => GetModelTransform()?.GetComponent<Animator>();
        /// <summary>
        /// Empty in this stub, and so is the crossfade variant below; in the game both drive the
        /// model's animator, and a state only moves by its own timers.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration) { }
        protected void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration) { }
    }

    public class BaseState : EntityState
    {
        public struct HitStopCachedState { public Vector3 characterVelocity; public string playbackName; public float playbackRate; }
        protected float attackSpeedStat = 1f, damageStat, critStat, moveSpeedStat;

        public override void OnEnter()
        {
            base.OnEnter();
            var body = characterBody;
            if (!body) return;
            attackSpeedStat = body.attackSpeed;
            damageStat = body.damage;
            critStat = body.crit;
            moveSpeedStat = body.moveSpeed;
        }

        protected Ray GetAimRay() => new Ray(inputBank.aimOrigin, inputBank.aimDirection);
        /// <summary>
        /// Both overloads are empty here; in the game they set the aim timer and can snap the body
        /// to face the aim ray.
        /// </summary>
        protected void StartAimMode(float duration = 2f, bool snap = false) { }
        protected void StartAimMode(Ray aimRay, float duration = 2f, bool snap = false) { }
        /// <summary>
        /// Empty here; in the game this kicks the camera by a random amount within the given
        /// ranges.
        /// </summary>
        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax) { }
        protected RoR2.TeamIndex GetTeam() => RoR2.TeamComponent.GetObjectTeam(gameObject);
        protected bool RollCrit() => RoR2.Util.CheckRoll(critStat, characterBody.master);

        protected RoR2.OverlapAttack InitMeleeOverlap(float damageCoefficient, GameObject hitEffectPrefab, Transform modelTransform, string hitboxGroupName) =>
            new RoR2.OverlapAttack
            {
                attacker = gameObject, inflictor = gameObject, teamIndex = GetTeam(), damage = damageCoefficient * damageStat,
                hitEffectPrefab = hitEffectPrefab, isCrit = RollCrit(),
                hitBoxGroup = modelTransform ? Array.Find(modelTransform.GetComponents<RoR2.HitBoxGroup>(), g => g.groupName == hitboxGroupName) : null,
            };

        protected HitStopCachedState CreateHitStopCachedState(RoR2.CharacterMotor motor, Animator animator, string playbackRateAnimationParameter)
        {
            var cached = new HitStopCachedState { characterVelocity = motor.velocity, playbackName = playbackRateAnimationParameter, playbackRate = animator.GetFloat(playbackRateAnimationParameter) };
            motor.velocity = Vector3.zero;
            animator.SetFloat(playbackRateAnimationParameter, 0f);
            return cached;
        }

        protected void ConsumeHitStopCachedState(HitStopCachedState cached, RoR2.CharacterMotor motor, Animator animator)
        {
            motor.velocity = cached.characterVelocity;
            animator.SetFloat(cached.playbackName, cached.playbackRate);
        }
    }

    public class BaseSkillState : BaseState { }
    public class BaseCharacterMain : BaseState { }
    public class Idle : EntityState { }
    public class GenericCharacterDeath : BaseState { }

    /// <summary>The body's main state: activates each skill whose button is down, just pressed
    /// where the skill must be pressed anew.</summary>
    public class GenericCharacterMain : BaseCharacterMain
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            var skills = skillLocator;
            var input = inputBank;
            if (!skills || !input) return;
            Handle(skills.primary, input.skill1);
            Handle(skills.secondary, input.skill2);
            Handle(skills.utility, input.skill3);
            Handle(skills.special, input.skill4);
        }

        static void Handle(RoR2.GenericSkill skill, RoR2.InputBankTest.ButtonState button)
        {
            if (skill && skill.skillDef != null && button.down && (!skill.skillDef.mustKeyPress || button.justPressed)) skill.ExecuteIfReady();
        }
    }
}

namespace EntityStates.Captain.Weapon
{
    public class FireTazer : EntityStates.BaseState
    {
        public static float recoilAmplitude = 1f;
        public static float bloom = 0.3f;
    }
}
