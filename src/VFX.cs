/*
 * Loads twelve effect prefabs by name from Rengar.MainAssetBundle, fits each with lifetime,
 * networking, priority and effect-placement components, and registers it through R2API.EffectAPI.
 * The prepared prefabs are kept in public static fields for the rest of the mod to use.
 * RegisterGenericEffects must run after MainAssetBundle has been loaded and before any of these
 * fields is read, because every field stays null until then. The five swing prefabs also get a
 * camera shake, and all five use the same wave settings. Ten prefabs are destroyed by timer;
 * stealthRing and eyeOverlay have no timer.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace Rengar
{
    public class VFX
    {
        /// <summary>
        /// The five swing prefabs share an identical setup: a 2 second lifetime, a 0.2 second
        /// shake, and they follow the transform they are spawned on.
        /// </summary>
        public static GameObject swingLeft;
        public static GameObject swingRight;
        public static GameObject swingMiddle;
        public static GameObject swingStraight;
        public static GameObject swingSkill1;
        /// <summary>
        /// The sling prefabs last only 1 second and are not parented, so they stay where they were
        /// spawned.
        /// </summary>
        public static GameObject slingNetCast;
        public static GameObject slingNetEmp;
        /// <summary>
        /// Follows the transform it is spawned on, has a 2 second lifetime and no shake.
        /// </summary>
        public static GameObject rengarHitEffect;
        /// <summary>
        /// The only prefab with applyScale set, so its size can follow the scale in the spawn data.
        /// </summary>
        public static GameObject eyeFlash;
        public static GameObject slingNetHitEffect;
        /// <summary>
        /// Neither of these two has a DestroyOnTimer, so their spawned instances are not removed by
        /// a timer set here.
        /// </summary>
        public static GameObject stealthRing;
        public static GameObject eyeOverlay;
        /// <summary>
        /// Each block follows the same order: load the asset, add components, then register it, so
        /// every prefab is fully set up before EffectAPI sees it. Running this twice would add a
        /// second set of components to the same loaded prefabs.
        /// </summary>
        public static void RegisterGenericEffects()
        {

            // Frequency 1, amplitude 1 and no phase offset give a single baseline wave, which is
            // then shared by all five swing shakes.
            Wave waveRenektonSwing = new Wave
            {
                frequency = 1f,
                amplitude = 1f,
                cycleOffset = 0.0f
            };

            // If no asset has this name, LoadAsset returns null and the AddComponent on the next
            // line throws, stopping every registration after this point.
            swingLeft = Rengar.MainAssetBundle.LoadAsset<GameObject>("SwingLeft");
            // Duration is in seconds, so each spawned instance is removed 2 seconds after it
            // appears.
            swingLeft.AddComponent<DestroyOnTimer>().duration = 2f;
            swingLeft.AddComponent<NetworkIdentity>();
            swingLeft.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            // The shake starts as soon as the instance spawns. It reaches 30 units and lasts 0.2
            // seconds, and with amplitudeTimeDecay it fades over those 0.2 seconds.
            ShakeEmitter slashSwingShake = swingLeft.AddComponent<ShakeEmitter>();
            slashSwingShake.shakeOnStart = true;
            slashSwingShake.duration = 0.2f;
            slashSwingShake.radius = 30f;
            // Left false, so a scaled-up prefab still shakes within exactly 30 units.
            slashSwingShake.scaleShakeRadiusWithLocalScale = false;
            slashSwingShake.amplitudeTimeDecay = true;
            slashSwingShake.wave = waveRenektonSwing;
            // With both parent and position flags true, the instance appears at the transform
            // named in its spawn data and then moves with it, which keeps the slash attached to
            // the swinging body.
            EffectComponent swingLeftEffectComponent = swingLeft.AddComponent<EffectComponent>();
            swingLeftEffectComponent.applyScale = false;
            // No index is chosen here; the prefab is passed to EffectAPI.AddEffect below for
            // registration instead.
            swingLeftEffectComponent.effectIndex = EffectIndex.Invalid;
            swingLeftEffectComponent.parentToReferencedTransform = true;
            swingLeftEffectComponent.positionAtReferencedTransform = true;
            // An empty sound name means spawning this effect plays no sound from this component.
            swingLeftEffectComponent.soundName = "";
            // Without this registration the prefab is only a loaded asset and cannot be spawned as
            // a registered effect.
            R2API.EffectAPI.AddEffect(swingLeft);

            // Same settings as swingLeft; only the asset name and the field differ.
            swingRight = Rengar.MainAssetBundle.LoadAsset<GameObject>("SwingRight");
            swingRight.AddComponent<DestroyOnTimer>().duration = 2f;
            swingRight.AddComponent<NetworkIdentity>();
            swingRight.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            ShakeEmitter slashSwingShake1 = swingRight.AddComponent<ShakeEmitter>();
            slashSwingShake1.shakeOnStart = true;
            slashSwingShake1.duration = 0.2f;
            slashSwingShake1.radius = 30f;
            slashSwingShake1.scaleShakeRadiusWithLocalScale = false;
            slashSwingShake1.amplitudeTimeDecay = true;
            slashSwingShake1.wave = waveRenektonSwing;
            EffectComponent swingRightEffectComponent = swingRight.AddComponent<EffectComponent>();
            swingRightEffectComponent.applyScale = false;
            swingRightEffectComponent.effectIndex = EffectIndex.Invalid;
            swingRightEffectComponent.parentToReferencedTransform = true;
            swingRightEffectComponent.positionAtReferencedTransform = true;
            swingRightEffectComponent.soundName = "";
            R2API.EffectAPI.AddEffect(swingRight);

            // Same settings as swingLeft, loaded from the "SwingMiddle" asset.
            swingMiddle = Rengar.MainAssetBundle.LoadAsset<GameObject>("SwingMiddle");
            swingMiddle.AddComponent<DestroyOnTimer>().duration = 2f;
            swingMiddle.AddComponent<NetworkIdentity>();
            swingMiddle.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            ShakeEmitter slashSwingShake2 = swingMiddle.AddComponent<ShakeEmitter>();
            slashSwingShake2.shakeOnStart = true;
            slashSwingShake2.duration = 0.2f;
            slashSwingShake2.radius = 30f;
            slashSwingShake2.scaleShakeRadiusWithLocalScale = false;
            slashSwingShake2.amplitudeTimeDecay = true;
            slashSwingShake2.wave = waveRenektonSwing;
            EffectComponent swingMiddleEffectComponent = swingMiddle.AddComponent<EffectComponent>();
            swingMiddleEffectComponent.applyScale = false;
            swingMiddleEffectComponent.effectIndex = EffectIndex.Invalid;
            swingMiddleEffectComponent.parentToReferencedTransform = true;
            swingMiddleEffectComponent.positionAtReferencedTransform = true;
            swingMiddleEffectComponent.soundName = "";
            R2API.EffectAPI.AddEffect(swingMiddle);

            // Same settings as swingLeft, loaded from the "SwingStraight" asset.
            swingStraight = Rengar.MainAssetBundle.LoadAsset<GameObject>("SwingStraight");
            swingStraight.AddComponent<DestroyOnTimer>().duration = 2f;
            swingStraight.AddComponent<NetworkIdentity>();
            swingStraight.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            ShakeEmitter slashSwingShake3 = swingStraight.AddComponent<ShakeEmitter>();
            slashSwingShake3.shakeOnStart = true;
            slashSwingShake3.duration = 0.2f;
            slashSwingShake3.radius = 30f;
            slashSwingShake3.scaleShakeRadiusWithLocalScale = false;
            slashSwingShake3.amplitudeTimeDecay = true;
            slashSwingShake3.wave = waveRenektonSwing;
            EffectComponent swingStraightEffectComponent = swingStraight.AddComponent<EffectComponent>();
            swingStraightEffectComponent.applyScale = false;
            swingStraightEffectComponent.effectIndex = EffectIndex.Invalid;
            swingStraightEffectComponent.parentToReferencedTransform = true;
            swingStraightEffectComponent.positionAtReferencedTransform = true;
            swingStraightEffectComponent.soundName = "";
            R2API.EffectAPI.AddEffect(swingStraight);

            // Same settings as the other swings; it differs only in asset and field name.
            swingSkill1 = Rengar.MainAssetBundle.LoadAsset<GameObject>("SwingSkill1");
            swingSkill1.AddComponent<DestroyOnTimer>().duration = 2f;
            swingSkill1.AddComponent<NetworkIdentity>();
            swingSkill1.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            ShakeEmitter slashSwingShake4 = swingSkill1.AddComponent<ShakeEmitter>();
            slashSwingShake4.shakeOnStart = true;
            slashSwingShake4.duration = 0.2f;
            slashSwingShake4.radius = 30f;
            slashSwingShake4.scaleShakeRadiusWithLocalScale = false;
            slashSwingShake4.amplitudeTimeDecay = true;
            slashSwingShake4.wave = waveRenektonSwing;
            EffectComponent swingSkill1EffectComponent = swingSkill1.AddComponent<EffectComponent>();
            swingSkill1EffectComponent.applyScale = false;
            swingSkill1EffectComponent.effectIndex = EffectIndex.Invalid;
            swingSkill1EffectComponent.parentToReferencedTransform = true;
            swingSkill1EffectComponent.positionAtReferencedTransform = true;
            swingSkill1EffectComponent.soundName = "";
            R2API.EffectAPI.AddEffect(swingSkill1);

            // Unlike the swings, this prefab has no ShakeEmitter and lives for only 1 second.
            slingNetCast = Rengar.MainAssetBundle.LoadAsset<GameObject>("Sling");
            slingNetCast.AddComponent<DestroyOnTimer>().duration = 1f;
            slingNetCast.AddComponent<NetworkIdentity>();
            slingNetCast.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            EffectComponent componentSlingCast = slingNetCast.AddComponent<EffectComponent>();
            componentSlingCast.applyScale = false;
            componentSlingCast.effectIndex = EffectIndex.Invalid;
            // False here, while positionAtReferencedTransform is true. The instance starts at the
            // referenced transform's position but is not attached to it, so it stays put if the
            // caster moves.
            componentSlingCast.parentToReferencedTransform = false;
            componentSlingCast.positionAtReferencedTransform = true;
            componentSlingCast.soundName = "";
            R2API.EffectAPI.AddEffect(slingNetCast);

            // Set up exactly like slingNetCast: 1 second, no shake, placed at the reference but
            // not parented.
            slingNetEmp = Rengar.MainAssetBundle.LoadAsset<GameObject>("SlingEmp");
            slingNetEmp.AddComponent<DestroyOnTimer>().duration = 1f;
            slingNetEmp.AddComponent<NetworkIdentity>();
            slingNetEmp.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            EffectComponent componentSlingEmp = slingNetEmp.AddComponent<EffectComponent>();
            componentSlingEmp.applyScale = false;
            componentSlingEmp.effectIndex = EffectIndex.Invalid;
            componentSlingEmp.parentToReferencedTransform = false;
            componentSlingEmp.positionAtReferencedTransform = true;
            componentSlingEmp.soundName = "";
            R2API.EffectAPI.AddEffect(slingNetEmp);

            // Uses the standard follow-the-target settings with a 2 second lifetime. It has no
            // shake, unlike the swing prefabs.
            rengarHitEffect = Rengar.MainAssetBundle.LoadAsset<GameObject>("HitEffect");
            rengarHitEffect.AddComponent<DestroyOnTimer>().duration = 2f;
            rengarHitEffect.AddComponent<NetworkIdentity>();
            rengarHitEffect.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            EffectComponent componentSwingHit = rengarHitEffect.AddComponent<EffectComponent>();
            componentSwingHit.applyScale = false;
            componentSwingHit.effectIndex = EffectIndex.Invalid;
            componentSwingHit.parentToReferencedTransform = true;
            componentSwingHit.positionAtReferencedTransform = true;
            componentSwingHit.soundName = "";
            R2API.EffectAPI.AddEffect(rengarHitEffect);

            // Everything matches the hit effect except applyScale. For example, spawn data with
            // scale 2 can enlarge this flash, while the other prefabs keep their own size.
            eyeFlash = Rengar.MainAssetBundle.LoadAsset<GameObject>("EyeFlash");
            eyeFlash.AddComponent<DestroyOnTimer>().duration = 2f;
            eyeFlash.AddComponent<NetworkIdentity>();
            eyeFlash.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            EffectComponent eyeFlashEffectComponent = eyeFlash.AddComponent<EffectComponent>();
            eyeFlashEffectComponent.applyScale = true;
            eyeFlashEffectComponent.effectIndex = EffectIndex.Invalid;
            eyeFlashEffectComponent.parentToReferencedTransform = true;
            eyeFlashEffectComponent.positionAtReferencedTransform = true;
            eyeFlashEffectComponent.soundName = "";
            R2API.EffectAPI.AddEffect(eyeFlash);

            // Parented to the referenced transform, so the net stays on whatever it was spawned on
            // for its 2 second lifetime.
            slingNetHitEffect = Rengar.MainAssetBundle.LoadAsset<GameObject>("Net");
            slingNetHitEffect.AddComponent<DestroyOnTimer>().duration = 2f;
            slingNetHitEffect.AddComponent<NetworkIdentity>();
            slingNetHitEffect.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            EffectComponent slingNetHitEffectComponent = slingNetHitEffect.AddComponent<EffectComponent>();
            slingNetHitEffectComponent.applyScale = false;
            slingNetHitEffectComponent.effectIndex = EffectIndex.Invalid;
            slingNetHitEffectComponent.parentToReferencedTransform = true;
            slingNetHitEffectComponent.positionAtReferencedTransform = true;
            slingNetHitEffectComponent.soundName = "";
            R2API.EffectAPI.AddEffect(slingNetHitEffect);

            // No DestroyOnTimer is added. Each spawned ring stays parented to its referenced
            // transform until something outside this method removes it.
            stealthRing = Rengar.MainAssetBundle.LoadAsset<GameObject>("StealthRing");
            stealthRing.AddComponent<NetworkIdentity>();
            stealthRing.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            EffectComponent stealthRingEffectComponent = stealthRing.AddComponent<EffectComponent>();
            stealthRingEffectComponent.applyScale = false;
            stealthRingEffectComponent.effectIndex = EffectIndex.Invalid;
            stealthRingEffectComponent.parentToReferencedTransform = true;
            stealthRingEffectComponent.positionAtReferencedTransform = true;
            stealthRingEffectComponent.soundName = "";
            R2API.EffectAPI.AddEffect(stealthRing);

            // Set up the same way as stealthRing: no timer, and it follows the referenced
            // transform.
            eyeOverlay = Rengar.MainAssetBundle.LoadAsset<GameObject>("EyeOverlay");
            eyeOverlay.AddComponent<NetworkIdentity>();
            eyeOverlay.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            EffectComponent eyeOverlayEffectComponent = eyeOverlay.AddComponent<EffectComponent>();
            eyeOverlayEffectComponent.applyScale = false;
            eyeOverlayEffectComponent.effectIndex = EffectIndex.Invalid;
            eyeOverlayEffectComponent.parentToReferencedTransform = true;
            eyeOverlayEffectComponent.positionAtReferencedTransform = true;
            eyeOverlayEffectComponent.soundName = "";
            // This is the last registration, so every static field above is non-null only once
            // this line has run without an exception.
            R2API.EffectAPI.AddEffect(eyeOverlay);

        }
    }
}
