/*
 * Registers a playable survivor through BepInEx and R2API. Awake loads an embedded asset bundle
 * and sound bank, binds three config entries, then runs a fixed chain of setup calls. CreatePrefab
 * clones Commando's body into characterPrefab and gives it the bundled model, stats, seven skins,
 * hurtbox and hitboxes. The later steps read characterPrefab, so CreatePrefab must run first.
 * RegisterCharacter and CreateDoppelganger then build the survivor definition, four skill slots
 * and an AI master; Buffs defines two buffs that the RecalculateStats hook uses to scale speed,
 * and BolaStrike builds two projectile variants. The static lists of bodies, masters and survivor
 * definitions fill along the way and are handed to ContentPacks as the last step.
 */
using BepInEx;
using System.Reflection;
using UnityEngine;
using System.Collections.Generic;
using RoR2;
using R2API.Utils;
using static R2API.LoadoutAPI;
using RoR2.CharacterAI;
using RoR2.Skills;
using System;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using KinematicCharacterController;
using R2API;
using System.IO;
using BepInEx.Configuration;
using RoR2.UI;
using UnityEngine.UI;
using RoR2.Stats;
using RoR2.ContentManagement;
using EntityStates;
using HG;
using System.Linq;

namespace Rengar
{
    /// <summary>
    /// Makes R2API a hard dependency and requires every player in a session to run the same version
    /// of the mod, because the body and projectile prefabs built here are networked.
    /// </summary>
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(MODUID, "Rengar", "1.3.0")]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [R2APISubmoduleDependency(new string[]
    {
        "PrefabAPI",
        "SoundAPI",
        "BuffAPI",
        "ItemAPI",
        "LanguageAPI",
        "EffectAPI",
        "LoadoutAPI",
        "ProjectileAPI",
    })]

    public class Rengar : BaseUnityPlugin
    {
        // Plugin identifier passed to the BepInPlugin attribute above.
        public const string MODUID = "com.Garterio.Rengar";

        // Static, so the bundle is loaded at most once per process. Every LoadAsset call in the
        // class reads from it, so Awake sets it before any setup method runs.
        public static AssetBundle MainAssetBundle = null;

        // Built by CreatePrefab. RegisterCharacter, SkillSetup, CreateDoppelganger and
        // RegisterDisplays all read it, so they are only valid after CreatePrefab.
        public static GameObject characterPrefab = null;

        // Commando's crosshair cloned and stripped in CreatePrefab, then given a single bundled
        // sprite and assigned as the body's crosshairPrefab.
        public static GameObject Crosshair = null;

        public static GameObject Ferocitybar = null;

        // Clone of the body's ModelBase, used as the survivor's display prefab.
        public GameObject characterDisplay;

        public GameObject doppelganger;

        // Read once, when CreatePrefab sizes the crosshair image. A value changed later does not
        // resize a crosshair that already exists.
        public static ConfigEntry<float> crosshairSize;

        public static ConfigEntry<float> barSize;

        // Defaults to (-684, -217). Bound here together with barSize.
        public static ConfigEntry<Vector2> barPosition;

        // Asset names of the secondary and utility skill icons inside MainAssetBundle.
        public static string secondaryIcon = "skill1";

        public static string utilityIcon = "skill3";

        public static Material crosshairMat;

        private static readonly ulong bossKill = 1;

        public static readonly uint unusedskill1 = 89476087;
        public static readonly uint skill3_cast = 276022295;
        public static readonly uint death = 779278001;
        public static readonly uint ult_cast = 1044376284;
        public static readonly uint hit = 1116398592;
        public static readonly uint armorhit = 1562655165;
        public static readonly uint skill2emp = 1847163544;
        public static readonly uint trophyR5 = 1853602564;
        public static readonly uint trophyR4 = 1853602565;
        public static readonly uint heartbeat = 2179486487;
        public static readonly uint skill1 = 2368839973;
        public static readonly uint skill2 = 2368839974;
        public static readonly uint barfull = 2372100903;
        public static readonly uint ult_stealth = 2898775462;
        public static readonly uint swingmiss = 3035759569;
        public static readonly uint skill3_hitemp = 3193733817;
        public static readonly uint ult_leap = 3446594675;
        public static readonly uint bloodyhit = 3515784143;
        public static readonly uint skill3_hit = 3783584277;
        public static readonly uint skill1emp = 3854048905;


        // Used as the survivor's primary color and as the tint of both buffs created in Buffs.
        private static readonly Color characterColor = new Color(0.4f, 0f, 0f);

        // Filled during Awake (bodyPrefabs by RegisterCharacter, masterPrefabs by
        // CreateDoppelganger, survivorDefs by RegisterCharacter) before ContentPacks is
        // initialized.
        internal static List<GameObject> bodyPrefabs = new List<GameObject>();

        internal static List<GameObject> masterPrefabs = new List<GameObject>();

        internal static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();

        // Set in Buffs and tested by CharacterBody_RecalculateStats. Buffs runs before Hooks, so
        // the hook is in place only once these are assigned.
        internal static BuffDef HuntSpeed;

        internal static BuffDef SavageryEmpSpeed;

        // Keyed by lower-case names. LoadDisplay reads it and returns null for any name it lacks.
        private static Dictionary<string, GameObject> itemDisplayPrefabs = new Dictionary<string, GameObject>();

        public string crosshairSprite = null;

        private PlayerStatsComponent playerStatsComponent;

        // Static so other code can reach the secondary skill definition; assigned in
        // SecondarySetup.
        public static SkillDef savageryDef;

        public static SkillDef bolaDef;

        // The slowing variant of the thrown projectile. bolaProjectile2 is the stunning variant;
        // both are built in BolaStrike.
        public static GameObject bolaProjectile;

        public static GameObject bolaProjectile2;

        public static float huntLeapDistance;

        public static float huntDuration;

        // Multiplier written on every recalculation of a hunting body: 1.4, or 1.8 when that
        // body's FerocityController has huntTrophyR4 set.
        internal float huntmoveSpeed;

        // Rebuilt by RegisterDisplays and written into the copied item display rule set through
        // reflection.
        public static List<ItemDisplayRuleSet.NamedRuleGroup> itemRuleGroups;

        public static List<ItemDisplayRuleSet.NamedRuleGroup> equipmentRuleGroups;

        public static GameObject capacitorPrefab;

        public static CharacterBody body { get; }

        // Order matters here. The asset bundle and config entries must exist before CreatePrefab
        // reads them, and characterPrefab must exist before every later step that clones or edits
        // it.
        void Awake()
        {
            // Skips reloading when the static bundle is already set, since loading the same bundle
            // twice would fail.
            if (MainAssetBundle == null)
            {
                using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Rengar.rengar"))
                {
                    MainAssetBundle = AssetBundle.LoadFromStream(manifestResourceStream);
                }
            }
            // Reads the embedded sound bank into a byte array sized to the stream length and hands
            // the bytes to SoundAPI for loading.
            using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Rengar.Rengar.bnk"))
            {
                byte[] array = new byte[manifestResourceStream.Length];
                manifestResourceStream.Read(array, 0, array.Length);
                SoundAPI.SoundBanks.Add(array);
            }
            // Config entries are bound before CreatePrefab because the crosshair is sized from
            // crosshairSize.Value at build time. The default size is 40.
            crosshairSize = Config.Bind<float>(new ConfigDefinition("Crosshair Size", "Size"),
            40f,
            new ConfigDescription("Changes the size of the crosshair."));

            barSize = Config.Bind<float>(new ConfigDefinition("Ferocity Bar Size", "Size"),
            300f,
            new ConfigDescription("Changes the size of the Ferocity bar."));

            barPosition = Config.Bind<Vector2>(new ConfigDefinition("Ferocity Bar Position", "Position"),
            new Vector2(-684f, -217f),
            new ConfigDescription("Changes the position of the Ferocity bar on the screen."));

            //=====FUNCTIONS=====//
            CreatePrefab();
            // Entity state types are registered before the skill definitions that reference them
            // are created in RegisterCharacter.
            RegisterStates();
            // Builds the display prefab, the survivor definition and all skill slots on
            // characterPrefab.
            RegisterCharacter();
            // Needs characterPrefab as the master's body.
            CreateDoppelganger();
            // Replaces the model's item display rule set with a copy holding only this character's
            // equipment rules.
            RegisterDisplays();
            // Runs before Hooks, so HuntSpeed and SavageryEmpSpeed are assigned before the stat
            // hook can run.
            Buffs();
            Hooks();
            VFX.RegisterGenericEffects();
            // Placed after the VFX registration call because BolaStrike copies the VFX ghost and
            // impact prefabs into the projectiles.
            BolaStrike();
            ItemDisplays.RegisterDisplays();
            ItemDisplays.PopulateDisplays();
            // Runs last, after the calls that fill bodyPrefabs, masterPrefabs and survivorDefs.
            new ContentPacks().Initialize();
        }

        // Builds two projectiles from the captain's tazer. They share a 2-second lifetime, a blast
        // radius of 1 and the same impact effect, and differ only in ghost prefab and damage type:
        // SlowOnHit for the normal throw and Stun1s for the empowered one.
        void BolaStrike()
        {
            // The third argument is false, so the clone is not registered on the network at this
            // point; ProjectileAPI.Add registers it below.
            bolaProjectile = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/projectiles/captaintazer"), "BolaStrikeProjectile", false);
            // Removing the deploy-to-owner and stick-on-impact components means neither acts on
            // the clone; impact is handled by ProjectileImpactExplosion alone.
            UnityEngine.Object.Destroy(bolaProjectile.GetComponent<RoR2.Projectile.ProjectileDeployToOwner>());
            UnityEngine.Object.Destroy(bolaProjectile.GetComponent<RoR2.Projectile.ProjectileStickOnImpact>());

            RoR2.Projectile.ProjectileController pc = bolaProjectile.GetComponent<RoR2.Projectile.ProjectileController>();
            RoR2.Projectile.ProjectileDamage pd = bolaProjectile.GetComponent<RoR2.Projectile.ProjectileDamage>();
            RoR2.Projectile.ProjectileSimple ps = bolaProjectile.GetComponent<RoR2.Projectile.ProjectileSimple>();
            RoR2.Projectile.ProjectileImpactExplosion pe = bolaProjectile.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>();
            SphereCollider sc = bolaProjectile.GetComponent<SphereCollider>();

            // With prediction off, clients do not spawn a local copy ahead of the server, so only
            // the server's projectile is seen.
            pc.allowPrediction = false;
            pc.ghostPrefab = VFX.slingNetCast;
            pd.damageType = RoR2.DamageType.SlowOnHit;
            ps.lifetime = 2f;
            pe.impactEffect = VFX.slingNetHitEffect;
            pe.destroyOnWorld = true;
            // destroyOnWorld ends the projectile when it hits terrain, and blastRadius 1 keeps the
            // impact explosion to about the size of the hit point.
            pe.blastRadius = 1;


            // Second, independent clone from the same source, so changes to it leave
            // bolaProjectile unaffected.
            bolaProjectile2 = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/projectiles/captaintazer"), "BolaStrikeProjectile2", false);
            UnityEngine.Object.Destroy(bolaProjectile2.GetComponent<RoR2.Projectile.ProjectileDeployToOwner>());
            UnityEngine.Object.Destroy(bolaProjectile2.GetComponent<RoR2.Projectile.ProjectileStickOnImpact>());

            RoR2.Projectile.ProjectileController pc2 = bolaProjectile2.GetComponent<RoR2.Projectile.ProjectileController>();
            RoR2.Projectile.ProjectileDamage pd2 = bolaProjectile2.GetComponent<RoR2.Projectile.ProjectileDamage>();
            RoR2.Projectile.ProjectileSimple ps2 = bolaProjectile2.GetComponent<RoR2.Projectile.ProjectileSimple>();
            RoR2.Projectile.ProjectileImpactExplosion pe2 = bolaProjectile2.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>();

            pc2.ghostPrefab = VFX.slingNetEmp;
            pc2.allowPrediction = false;
            // The empowered variant stuns for one second instead of slowing.
            pd2.damageType = RoR2.DamageType.Stun1s;
            ps2.lifetime = 2f;
            pe2.impactEffect = VFX.slingNetHitEffect;
            pe2.destroyOnWorld = true;
            pe2.blastRadius = 1;


            //Adding the projectile to the list of projectile prefabs
            ProjectileAPI.Add(bolaProjectile);
            // Both projectiles must be added before content loading so they can be spawned over
            // the network.
            ProjectileAPI.Add(bolaProjectile2);
        }

        // Subscribes the stat hook and the late item-display step. Awake calls it after Buffs.
        private void Hooks()
        {
            // Wraps every CharacterBody's stat recalculation, not only this character's; the
            // handler filters by buff.
            On.RoR2.CharacterBody.RecalculateStats += CharacterBody_RecalculateStats;

            // Item display setup waits until content packs are assigned, when the item and
            // equipment catalogs are populated.
            ContentManager.onContentPacksAssigned += LateSetup;
        }
        // Runs once content packs are assigned and delegates to ItemDisplays.SetIDRS.
        private void LateSetup(HG.ReadOnlyArray<ReadOnlyContentPack> obj)
        {
            ItemDisplays.SetIDRS();
        }

        // Removes the cloned Commando's model, camera pivot and aim origin so CreatePrefab can
        // build its own, then returns the bundled model.
        private static GameObject CreateModel(GameObject main)
        {
            // Object.Destroy is deferred to the end of the frame, so the old children still exist
            // while CreatePrefab adds the new ones with the same names.
            Destroy(main.transform.Find("ModelBase").gameObject);
            Destroy(main.transform.Find("CameraPivot").gameObject);
            Destroy(main.transform.Find("AimOrigin").gameObject);

            GameObject model = MainAssetBundle.LoadAsset<GameObject>("Rengarmdl");

            return model;
        }

        //=====BODY=====//
        internal static void CreatePrefab()
        {
            // The third argument is false, so the crosshair clone is not a network prefab; it is
            // only ever shown locally.
            Crosshair = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>().crosshairPrefab, "RengarCrosshair", false);
            UnityEngine.Object.Destroy(Crosshair.GetComponent<RawImage>());
            // The foreach runs before the new image child is added, so only the inherited children
            // are destroyed.
            foreach (Transform child in Crosshair.transform)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
            // An empty spread-position array means the controller moves no sprites, which matters
            // because the children those entries pointed to are being destroyed.
            Crosshair.GetComponent<CrosshairController>().spriteSpreadPositions = Array.Empty<CrosshairController.SpritePosition>();

            // The object is created with a RectTransform so it can be sized and placed in the
            // crosshair's UI hierarchy.
            var image = new GameObject("RengarCrosshairImage", new[]
            {
                typeof(RectTransform)
            });


            var crosshairRectTransform = image.transform as RectTransform;
            crosshairRectTransform.localPosition = Vector2.zero;
            // Both axes use the same config value, so the default of 40 gives a 40 by 40 box.
            crosshairRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Rengar.crosshairSize.Value);
            crosshairRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Rengar.crosshairSize.Value);
            // Parented only after the child-destroy loop above, so the new image survives it.
            image.transform.SetParent(Crosshair.transform);
            image.AddComponent<Image>().sprite = MainAssetBundle.LoadAsset<Sprite>("crosshair");
            // preserveAspect scales the sprite to fit the square box without stretching it.
            image.GetComponent<Image>().preserveAspect = true;
            image.GetComponent<Image>().rectTransform.localPosition = Vector3.zero;
            image.GetComponent<Image>().material = crosshairMat;

            // The third argument is true, so the body clone is registered as a network prefab, as
            // a spawnable player body must be.
            characterPrefab = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody"), "RengarBody", true);
            // Adds the ferocity component to the body; the stat hook looks for it on hunting
            // bodies.
            characterPrefab.AddComponent<FerocityController>();

            // Strips the old hierarchy and obtains the new model in one call.
            GameObject model = CreateModel(characterPrefab);

            // ModelBase sits 0.85 units below the body origin. The camera pivot and aim origin are
            // placed relative to it.
            GameObject modelBase = new GameObject("ModelBase");
            modelBase.transform.parent = characterPrefab.transform;
            modelBase.transform.localPosition = new Vector3(0f, -0.85f, 0f);
            modelBase.transform.localRotation = Quaternion.identity;
            modelBase.transform.localScale = Vector3.one;

            GameObject cameraPivot = new GameObject("CameraPivot");
            cameraPivot.transform.parent = modelBase.transform;
            // 2.2 above ModelBase puts the camera pivot 1.35 units above the body origin (2.2 -
            // 0.85).
            cameraPivot.transform.localPosition = new Vector3(0f, 2.2f, 0f);
            cameraPivot.transform.localRotation = Quaternion.identity;
            cameraPivot.transform.localScale = Vector3.one;

            GameObject aimOrigin = new GameObject("AimOrigin");
            aimOrigin.transform.parent = modelBase.transform;
            // 1.4 above ModelBase puts the aim origin 0.55 units above the body origin (1.4 -
            // 0.85). aimOriginTransform is set to it below.
            aimOrigin.transform.localPosition = new Vector3(0f, 1.4f, 0f);
            aimOrigin.transform.localRotation = Quaternion.identity;
            aimOrigin.transform.localScale = Vector3.one;

            Transform modelTransform = model.transform;
            // The model sits at ModelBase's origin with identity rotation and unit scale, so the
            // 0.85 offset is the only placement applied.
            modelTransform.parent = modelBase.transform;
            modelTransform.localPosition = Vector3.zero;
            modelTransform.localScale = Vector3.one;
            modelTransform.localRotation = Quaternion.identity;

            // CharacterDirection rotates ModelBase, so the whole model turns with it. The animator
            // comes from the new model, not the removed Commando one.
            CharacterDirection characterDirection = characterPrefab.GetComponent<CharacterDirection>();
            characterDirection.moveVector = Vector3.zero;
            characterDirection.targetTransform = modelBase.transform;
            characterDirection.overrideAnimatorForwardTransform = null;
            characterDirection.rootMotionAccumulator = null;
            characterDirection.modelAnimator = model.GetComponentInChildren<Animator>();
            characterDirection.driveFromRootRotation = false;
            // 720 degrees per second, so a half-turn takes 0.25 seconds.
            characterDirection.turnSpeed = 720f;

            // Stats use base plus per-level growth. Health, regen, jump power and damage grow per
            // level; shield, move speed, attack speed, crit and armor do not.
            CharacterBody bodyComponent = characterPrefab.GetComponent<CharacterBody>();
            bodyComponent.baseNameToken = "RENGAR_NAME";
            bodyComponent.subtitleNameToken = "RENGAR_SUBTITLE";
            // Immune to executes, and flagged for the backstab passive that makes hits from behind
            // critical.
            bodyComponent.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes | CharacterBody.BodyFlags.HasBackstabPassive;
            bodyComponent.rootMotionInMainState = false;
            bodyComponent.mainRootSpeed = 0;
            // With 40 per level, health at level 3 is 135 + 40 × 2 = 215.
            bodyComponent.baseMaxHealth = 135;
            bodyComponent.levelMaxHealth = 40;
            bodyComponent.baseRegen = 1.50f;
            bodyComponent.levelRegen = 0.3f;
            bodyComponent.baseMaxShield = 0f;
            bodyComponent.levelMaxShield = 0f;
            // A base speed of 7 with the 1.45 sprint multiplier gives 10.15 while sprinting.
            bodyComponent.baseMoveSpeed = 7;
            bodyComponent.levelMoveSpeed = 0f;
            bodyComponent.baseAcceleration = 80f;
            bodyComponent.baseJumpPower = 20f;
            bodyComponent.levelJumpPower = 0.1f;
            // Damage grows 2.4 per level, so level 5 gives 12 + 2.4 × 4 = 21.6.
            bodyComponent.baseDamage = 12f;
            bodyComponent.levelDamage = 2.4f;
            bodyComponent.baseAttackSpeed = 1f;
            bodyComponent.levelAttackSpeed = 0f;
            bodyComponent.baseCrit = 1f;
            bodyComponent.levelCrit = 0f;
            // A flat 35 armor at every level.
            bodyComponent.baseArmor = 35f;
            bodyComponent.levelArmor = 0f;
            // Two jumps, so one extra jump in the air.
            bodyComponent.baseJumpCount = 2;
            bodyComponent.sprintingSpeedMultiplier = 1.45f;
            bodyComponent.wasLucky = false;
            // Uses the rebuilt crosshair from the top of this method.
            bodyComponent.crosshairPrefab = Crosshair;
            bodyComponent.hideCrosshair = false;
            bodyComponent.aimOriginTransform = aimOrigin.transform;
            bodyComponent.hullClassification = HullClassification.Human;
            // The portrait is the texture under the bundled "portrait" sprite.
            bodyComponent.portraitIcon = MainAssetBundle.LoadAsset<Sprite>("portrait").texture;
            bodyComponent.isChampion = false;
            bodyComponent.currentVehicle = null;
            bodyComponent.skinIndex = 0;
            bodyComponent.preferredPodPrefab = null;

            // Motor mass 130 matches the Rigidbody mass set further down.
            CharacterMotor characterMotor = characterPrefab.GetComponent<CharacterMotor>();
            characterMotor.walkSpeedPenaltyCoefficient = 1f;
            characterMotor.characterDirection = characterDirection;
            characterMotor.muteWalkMotion = false;
            characterMotor.mass = 130f;
            // 0.25 gives a quarter of ground control while airborne.
            characterMotor.airControl = 0.25f;
            characterMotor.disableAirControlUntilCollision = false;
            characterMotor.generateParametersOnAwake = true;
            InputBankTest inputBank = characterPrefab.GetComponent<InputBankTest>();
            inputBank.moveVector = Vector3.zero;

            // Borrows Commando's camera parameters from its body prefab.
            CameraTargetParams cameraTargetParams = characterPrefab.GetComponent<CameraTargetParams>();
            cameraTargetParams.cameraParams = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody")
                .GetComponent<CameraTargetParams>()
                .cameraParams;
            cameraTargetParams.cameraPivotTransform = null;
            cameraTargetParams.recoil = Vector2.zero;
            cameraTargetParams.idealLocalCameraPos = Vector3.zero;
            cameraTargetParams.dontRaycastToPivot = false;

            // Points the locator at the new model and ModelBase. The mdl lookup below reads
            // modelTransform back through this locator.
            ModelLocator modelLocator = characterPrefab.GetComponent<ModelLocator>();
            modelLocator.modelTransform = modelTransform;
            modelLocator.modelBaseTransform = modelBase.transform;
            modelLocator.dontReleaseModelOnDeath = false;
            modelLocator.autoUpdateModelTransform = true;
            modelLocator.dontDetatchFromParent = false;
            modelLocator.noCorpse = false;
            modelLocator.normalizeToFloor = false;
            modelLocator.preserveModel = false;

            // CharacterModel is added to the model, not the body, and gets a single renderer info.
            CharacterModel characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = bodyComponent;
            characterModel.baseRendererInfos = new CharacterModel.RendererInfo[]
            {
                new CharacterModel.RendererInfo
                {
                // The material and the renderer both come from the first SkinnedMeshRenderer found
                // under the model. Every skin's mesh replacement later targets that same renderer.
                defaultMaterial = model.GetComponentInChildren<SkinnedMeshRenderer>().material,
                renderer = model.GetComponentInChildren<SkinnedMeshRenderer>(),
                defaultShadowCastingMode = ShadowCastingMode.On,
                ignoreOverlays = false,
                }
            };

            characterModel.autoPopulateLightInfos = true;
            characterModel.invisibilityCount = 0;
            characterModel.temporaryOverlays = new List<TemporaryOverlay>();
            // mainSkinnedMeshRenderer is set through R2API's reflection helper, and is read back a
            // few lines below as mesh.
            characterModel.SetFieldValue("mainSkinnedMeshRenderer",
            characterModel.baseRendererInfos[0].renderer.gameObject.GetComponent<SkinnedMeshRenderer>());

            // Resolves to the same model object set on the ModelLocator above, fetched again along
            // with its CharacterModel and ChildLocator.
            var mdl = characterPrefab.GetComponentInChildren<ModelLocator>().modelTransform.gameObject;
            var charMdl = mdl.GetComponent<CharacterModel>();
            // The skin controller receives the seven SkinDefs built below; their array order is
            // the skin order.
            var skinController = mdl.AddComponent<ModelSkinController>();
            var childLocator = mdl.GetComponent<ChildLocator>();
            // This renderer receives every skin's mesh replacement.
            var mesh = charMdl.GetFieldValue<SkinnedMeshRenderer>("mainSkinnedMeshRenderer");

            // Display names of all seven skins, referenced by NameToken in each SkinDefInfo.
            LanguageAPI.Add("RENGARBODY_DEFAULT_SKIN_NAME", "Default");
            LanguageAPI.Add("RENGARBODY_HEADHUNTER_SKIN_NAME", "Headhunter");
            LanguageAPI.Add("RENGARBODY_NIGHTHUNTER_SKIN_NAME", "Night Hunter");
            LanguageAPI.Add("RENGARBODY_MECHA_SKIN_NAME", "Mecha");
            LanguageAPI.Add("RENGARBODY_KITTY_SKIN_NAME", "Pretty Kitty");
            LanguageAPI.Add("RENGARBODY_GUARDIAN_SKIN_NAME", "Guardian of the Sands");
            LanguageAPI.Add("RENGARBODY_SSW_SKIN_NAME", "SSW");

            // Base skin. Its mesh replacement puts back the renderer's own mesh, and its renderer
            // infos start from the model's base infos.
            var defaultSkin = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                Icon = MainAssetBundle.LoadAsset<Sprite>("portraitskin"),
                MeshReplacements = new SkinDef.MeshReplacement[]
                {
                new SkinDef.MeshReplacement
                    {
                        // sharedMesh is the mesh already on the renderer, so the default skin
                        // keeps the model as bundled.
                        renderer = mesh,
                        mesh = mesh.sharedMesh
                    }
                },
                Name = "RENGARBODY_DEFAULT_SKIN_NAME",
                NameToken = "RENGARBODY_DEFAULT_SKIN_NAME",
                RendererInfos = charMdl.baseRendererInfos,
                RootObject = mdl
            };

            // Copies into a new array so the material swap below edits the skin's own renderer
            // infos rather than the model's base array.
            var defaultRenderInfos = defaultSkin.RendererInfos;
            var defaultRendererinfo = new CharacterModel.RendererInfo[defaultRenderInfos.Length];
            defaultRenderInfos.CopyTo(defaultRendererinfo, 0);

            var defaultSkinmat = defaultRendererinfo[0].defaultMaterial;

            // Unity's bool conversion of an Object is true only when the material exists and is
            // not destroyed, so the custom material is built only over an existing one.
            bool flag = defaultSkinmat;
            if (flag)
            {
                // A copy of Commando's first default material is used to get its shader. Because
                // it is a copy, the property changes below leave Commando's material unchanged.
                defaultSkinmat = UnityEngine.Object.Instantiate<Material>(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody")
                    .GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);

                // White base color, the skin's texture taken from the named bundled material,
                // emission turned off (black with zero power) and normal strength 1.
                defaultSkinmat.SetColor("_Color", Color.white);
                defaultSkinmat.SetTexture("_MainTex", MainAssetBundle.LoadAsset<Material>("mat").GetTexture("_MainTex"));
                defaultSkinmat.SetColor("_EmColor", Color.black);
                defaultSkinmat.SetFloat("_EmPower", 0.0f);
                defaultSkinmat.SetFloat("_NormalStrength", 1f);
                // Because the array is a copy, only this skin's infos get the new material.
                defaultRendererinfo[0].defaultMaterial = defaultSkinmat;
            }

            // Default skin now uses the textured copy; CreateNewSkinDef turns the info into the
            // SkinDef placed first in the skins array.
            defaultSkin.RendererInfos = defaultRendererinfo;
            SkinDef mainSkin = CreateNewSkinDef(defaultSkin);

            //-----//

            var headhunterSkin = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                Icon = MainAssetBundle.LoadAsset<Sprite>("portraitheadhunter"),
                MeshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                        // Same renderer, with the bundled mesh "skin01" swapped in.
                        renderer = mesh,
                        mesh = MainAssetBundle.LoadAsset<Mesh>("skin01")
                        }
                    },
                Name = "RENGARBODY_HEADHUNTER_SKIN_NAME",
                NameToken = "RENGARBODY_HEADHUNTER_SKIN_NAME",
                RendererInfos = charMdl.baseRendererInfos,
                RootObject = mdl
            };

            // Each later skin copies defaultSkin's infos, which since the default skin was set
            // already carry its textured material, and then replaces that material with its own.
            defaultRenderInfos = defaultSkin.RendererInfos;
            defaultRendererinfo = new CharacterModel.RendererInfo[defaultRenderInfos.Length];
            defaultRenderInfos.CopyTo(defaultRendererinfo, 0);

            defaultSkinmat = defaultRendererinfo[0].defaultMaterial;

            flag = defaultSkinmat;
            if (flag)
            {
                defaultSkinmat = UnityEngine.Object.Instantiate<Material>(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody")
                    .GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);

                defaultSkinmat.SetColor("_Color", Color.white);
                // Same shader setup as the default, with the texture from "headhuntermat".
                defaultSkinmat.SetTexture("_MainTex", MainAssetBundle.LoadAsset<Material>("headhuntermat").GetTexture("_MainTex"));
                defaultSkinmat.SetColor("_EmColor", Color.black);
                defaultSkinmat.SetFloat("_EmPower", 0.0f);
                defaultSkinmat.SetFloat("_NormalStrength", 1f);
                defaultRendererinfo[0].defaultMaterial = defaultSkinmat;
            }

            headhunterSkin.RendererInfos = defaultRendererinfo;
            SkinDef headhunterDef = CreateNewSkinDef(headhunterSkin);

            //-----//

            var nighthunterSkin = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                Icon = MainAssetBundle.LoadAsset<Sprite>("portraitnighthunter"),
                MeshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                        // Night Hunter skin: mesh "skin02", texture from "nighthuntermat".
                        renderer = mesh,
                        mesh = MainAssetBundle.LoadAsset<Mesh>("skin02")
                        }
                    },
                Name = "RENGARBODY_NIGHTUNTER_SKIN_NAME",
                NameToken = "RENGARBODY_NIGHTHUNTER_SKIN_NAME",
                RendererInfos = charMdl.baseRendererInfos,
                RootObject = mdl
            };

            defaultRenderInfos = defaultSkin.RendererInfos;
            defaultRendererinfo = new CharacterModel.RendererInfo[defaultRenderInfos.Length];
            defaultRenderInfos.CopyTo(defaultRendererinfo, 0);

            defaultSkinmat = defaultRendererinfo[0].defaultMaterial;

            if (flag)
            {
                defaultSkinmat = UnityEngine.Object.Instantiate<Material>(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody")
                    .GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);

                defaultSkinmat.SetColor("_Color", Color.white);
                defaultSkinmat.SetTexture("_MainTex", MainAssetBundle.LoadAsset<Material>("nighthuntermat").GetTexture("_MainTex"));
                defaultSkinmat.SetColor("_EmColor", Color.black);
                defaultSkinmat.SetFloat("_EmPower", 0.0f);
                defaultSkinmat.SetFloat("_NormalStrength", 1f);
                defaultRendererinfo[0].defaultMaterial = defaultSkinmat;
            }

            nighthunterSkin.RendererInfos = defaultRendererinfo;
            SkinDef nighthunterDef = CreateNewSkinDef(nighthunterSkin);

            //-----//

            var sswSkin = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                Icon = MainAssetBundle.LoadAsset<Sprite>("portraitssw"),
                MeshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                        // SSW skin: mesh "skin03", texture from "sswmat".
                        renderer = mesh,
                        mesh = MainAssetBundle.LoadAsset<Mesh>("skin03")
                        }
                    },
                Name = "RENGARBODY_SSW_SKIN_NAME",
                NameToken = "RENGARBODY_SSW_SKIN_NAME",
                RendererInfos = charMdl.baseRendererInfos,
                RootObject = mdl
            };

            defaultRenderInfos = defaultSkin.RendererInfos;
            defaultRendererinfo = new CharacterModel.RendererInfo[defaultRenderInfos.Length];
            defaultRenderInfos.CopyTo(defaultRendererinfo, 0);

            defaultSkinmat = defaultRendererinfo[0].defaultMaterial;

            if (flag)
            {
                defaultSkinmat = UnityEngine.Object.Instantiate<Material>(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody")
                    .GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);

                defaultSkinmat.SetColor("_Color", Color.white);
                defaultSkinmat.SetTexture("_MainTex", MainAssetBundle.LoadAsset<Material>("sswmat").GetTexture("_MainTex"));
                defaultSkinmat.SetColor("_EmColor", Color.black);
                defaultSkinmat.SetFloat("_EmPower", 0.0f);
                defaultSkinmat.SetFloat("_NormalStrength", 1f);
                defaultRendererinfo[0].defaultMaterial = defaultSkinmat;
            }

            sswSkin.RendererInfos = defaultRendererinfo;
            SkinDef sswDef = CreateNewSkinDef(sswSkin);

            //-----//

            var kittySkin = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                Icon = MainAssetBundle.LoadAsset<Sprite>("portraitkitty"),
                MeshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                        // Pretty Kitty skin: mesh "skin04", texture from "kittymat".
                        renderer = mesh,
                        mesh = MainAssetBundle.LoadAsset<Mesh>("skin04")
                        }
                    },
                Name = "RENGARBODY_KITTY_SKIN_NAME",
                NameToken = "RENGARBODY_KITTY_SKIN_NAME",
                RendererInfos = charMdl.baseRendererInfos,
                RootObject = mdl
            };

            defaultRenderInfos = defaultSkin.RendererInfos;
            defaultRendererinfo = new CharacterModel.RendererInfo[defaultRenderInfos.Length];
            defaultRenderInfos.CopyTo(defaultRendererinfo, 0);

            defaultSkinmat = defaultRendererinfo[0].defaultMaterial;

            if (flag)
            {
                defaultSkinmat = UnityEngine.Object.Instantiate<Material>(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody")
                    .GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);

                defaultSkinmat.SetColor("_Color", Color.white);
                defaultSkinmat.SetTexture("_MainTex", MainAssetBundle.LoadAsset<Material>("kittymat").GetTexture("_MainTex"));
                defaultSkinmat.SetColor("_EmColor", Color.black);
                defaultSkinmat.SetFloat("_EmPower", 0.0f);
                defaultSkinmat.SetFloat("_NormalStrength", 1f);
                defaultRendererinfo[0].defaultMaterial = defaultSkinmat;
            }

            kittySkin.RendererInfos = defaultRendererinfo;
            SkinDef kittyDef = CreateNewSkinDef(kittySkin);

            //-----//

            var guardianSkin = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                Icon = MainAssetBundle.LoadAsset<Sprite>("portraitguardian"),
                MeshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                        // Guardian skin: mesh "skin05", texture from "guardianmat".
                        renderer = mesh,
                        mesh = MainAssetBundle.LoadAsset<Mesh>("skin05")
                        }
                    },
                Name = "RENGARBODY_GUARDIAN_SKIN_NAME",
                NameToken = "RENGARBODY_GUARDIAN_SKIN_NAME",
                RendererInfos = charMdl.baseRendererInfos,
                RootObject = mdl
            };

            defaultRenderInfos = defaultSkin.RendererInfos;
            defaultRendererinfo = new CharacterModel.RendererInfo[defaultRenderInfos.Length];
            defaultRenderInfos.CopyTo(defaultRendererinfo, 0);

            defaultSkinmat = defaultRendererinfo[0].defaultMaterial;

            if (flag)
            {
                defaultSkinmat = UnityEngine.Object.Instantiate<Material>(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody")
                    .GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);

                defaultSkinmat.SetColor("_Color", Color.white);
                defaultSkinmat.SetTexture("_MainTex", MainAssetBundle.LoadAsset<Material>("guardianmat").GetTexture("_MainTex"));
                defaultSkinmat.SetColor("_EmColor", Color.black);
                defaultSkinmat.SetFloat("_EmPower", 0.0f);
                defaultSkinmat.SetFloat("_NormalStrength", 1f);
                defaultRendererinfo[0].defaultMaterial = defaultSkinmat;
            }

            guardianSkin.RendererInfos = defaultRendererinfo;
            SkinDef guardianDef = CreateNewSkinDef(guardianSkin);

            //-----//

            var mechaSkin = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[0],
                Icon = MainAssetBundle.LoadAsset<Sprite>("portraitmecha"),
                MeshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                        // Mecha skin: mesh "skin06", texture from "mechamat".
                        renderer = mesh,
                        mesh = MainAssetBundle.LoadAsset<Mesh>("skin06")
                        }
                    },
                Name = "RENGARBODY_MECHA_SKIN_NAME",
                NameToken = "RENGARBODY_MECHA_SKIN_NAME",
                RendererInfos = charMdl.baseRendererInfos,
                RootObject = mdl
            };

            defaultRenderInfos = defaultSkin.RendererInfos;
            defaultRendererinfo = new CharacterModel.RendererInfo[defaultRenderInfos.Length];
            defaultRenderInfos.CopyTo(defaultRendererinfo, 0);

            defaultSkinmat = defaultRendererinfo[0].defaultMaterial;

            if (flag)
            {
                defaultSkinmat = UnityEngine.Object.Instantiate<Material>(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody")
                    .GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);

                defaultSkinmat.SetColor("_Color", Color.white);
                defaultSkinmat.SetTexture("_MainTex", MainAssetBundle.LoadAsset<Material>("mechamat").GetTexture("_MainTex"));
                defaultSkinmat.SetColor("_EmColor", Color.black);
                defaultSkinmat.SetFloat("_EmPower", 0.0f);
                defaultSkinmat.SetFloat("_NormalStrength", 1f);
                defaultRendererinfo[0].defaultMaterial = defaultSkinmat;
            }

            mechaSkin.RendererInfos = defaultRendererinfo;
            // Last of the seven SkinDefs. The array built next sets the skin order: default at
            // index 0 (matching skinIndex 0 on the body), then headhunter, nighthunter, SSW,
            // kitty, guardian and mecha.
            SkinDef mechaDef = CreateNewSkinDef(mechaSkin);

            //-----//

            skinController.skins = new SkinDef[]
            {
            mainSkin,
            headhunterDef,
            nighthunterDef,
            sswDef,
            kittyDef,
            guardianDef,
            mechaDef,
            };

            TeamComponent teamComponent = null;
            if (characterPrefab.GetComponent<TeamComponent>() != null)
                teamComponent = characterPrefab.GetComponent<TeamComponent>();
            else teamComponent = characterPrefab.GetComponent<TeamComponent>();
            // The prefab itself carries no team; hideAllyCardDisplay false leaves the ally card
            // visible.
            teamComponent.hideAllyCardDisplay = false;
            teamComponent.teamIndex = TeamIndex.None;

            // Starting health equals baseMaxHealth (135), with no shield or barrier.
            HealthComponent healthComponent = characterPrefab.GetComponent<HealthComponent>();
            healthComponent.health = bodyComponent.baseMaxHealth;
            healthComponent.shield = 0f;
            healthComponent.barrier = 0f;
            healthComponent.magnetiCharge = 0f;
            healthComponent.body = null;
            healthComponent.dontShowHealthbar = false;
            healthComponent.globalDeathEventChanceCoefficient = 1f;

            // Interactables must be within 3 units to be used.
            Interactor interactor = characterPrefab.GetComponent<Interactor>();
            interactor.maxInteractionDistance = 3f;

            InteractionDriver interactionDriver = characterPrefab.GetComponent<InteractionDriver>();
            interactionDriver.highlightInteractor = true;

            // Death is driven by the first EntityStateMachine on the body, which switches to the
            // generic death state.
            CharacterDeathBehavior characterDeathBehavior = characterPrefab.GetComponent<CharacterDeathBehavior>();
            characterDeathBehavior.deathStateMachine = characterPrefab.GetComponent<EntityStateMachine>();
            characterDeathBehavior.deathState = new SerializableEntityStateType(typeof(EntityStates.GenericCharacterDeath));

            // Empty strings leave those sounds unset; only death, landing and fall-damage sounds
            // play.
            SfxLocator sfxLocator = characterPrefab.GetComponent<SfxLocator>();
            sfxLocator.deathSound = "Play_ui_player_death";
            sfxLocator.barkSound = "";
            sfxLocator.openSound = "";
            sfxLocator.landingSound = "Play_char_land";
            sfxLocator.fallDamageSound = "Play_char_land_fall_damage";
            sfxLocator.aliveLoopStart = "";
            sfxLocator.aliveLoopStop = "";

            // Kinematic with no gravity, so the Rigidbody does not simulate motion on its own; the
            // kinematic motor wired below moves the body.
            Rigidbody rigidbody = characterPrefab.GetComponent<Rigidbody>();
            rigidbody.mass = 130f;
            rigidbody.drag = 0f;
            rigidbody.angularDrag = 0f;
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
            rigidbody.interpolation = RigidbodyInterpolation.None;
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rigidbody.constraints = RigidbodyConstraints.None;

            // Radius 0.75 and height 2.5 centered on the origin give a capsule from y -1.25 to
            // 1.25; direction 1 means it stands along the Y axis.
            CapsuleCollider capsuleCollider = characterPrefab.GetComponent<CapsuleCollider>();
            capsuleCollider.isTrigger = false;
            capsuleCollider.material = null;
            capsuleCollider.center = Vector3.zero;
            capsuleCollider.radius = 0.75f;
            capsuleCollider.height = 2.5f;
            capsuleCollider.direction = 1;

            // Wires the kinematic motor to the same CharacterMotor, capsule and Rigidbody
            // configured above.
            KinematicCharacterMotor kinematicCharacterMotor = characterPrefab.GetComponent<KinematicCharacterMotor>();
            kinematicCharacterMotor.CharacterController = characterMotor;
            kinematicCharacterMotor.Capsule = capsuleCollider;
            kinematicCharacterMotor.Rigidbody = rigidbody;
            capsuleCollider.radius = 0.75f;
            capsuleCollider.height = 2.5f;
            capsuleCollider.center = Vector3.zero;
            capsuleCollider.material = null;
            kinematicCharacterMotor.DetectDiscreteCollisions = false;
            kinematicCharacterMotor.GroundDetectionExtraDistance = 0f;
            // Steps up to 0.2 units high count as walkable, and slopes up to 55 degrees count as
            // stable ground.
            kinematicCharacterMotor.MaxStepHeight = 0.2f;
            kinematicCharacterMotor.MinRequiredStepDepth = 0.1f;
            kinematicCharacterMotor.MaxStableSlopeAngle = 55f;
            kinematicCharacterMotor.MaxStableDistanceFromLedge = 0.5f;
            kinematicCharacterMotor.PreventSnappingOnLedges = false;
            kinematicCharacterMotor.MaxStableDenivelationAngle = 55f;
            kinematicCharacterMotor.RigidbodyInteractionType = RigidbodyInteractionType.None;
            kinematicCharacterMotor.PreserveAttachedRigidbodyMomentum = true;
            kinematicCharacterMotor.HasPlanarConstraint = false;
            kinematicCharacterMotor.PlanarConstraintAxis = Vector3.up;
            kinematicCharacterMotor.StepHandling = StepHandlingMethod.None;
            kinematicCharacterMotor.LedgeHandling = true;
            kinematicCharacterMotor.InteractiveRigidbodyHandling = true;
            kinematicCharacterMotor.SafeMovement = false;

            // One hurtbox group with a single hurtbox, which is both the main and the bullseye
            // hurtbox.
            HurtBoxGroup hurtBoxGroup = model.AddComponent<HurtBoxGroup>();
            // The hurtbox goes on the first CapsuleCollider found under the model, not on the
            // body's movement capsule.
            HurtBox hurtBox = model.GetComponentInChildren<CapsuleCollider>().gameObject.AddComponent<HurtBox>();
            // Put on the entityPrecise layer, the layer of hurtboxes that precise hits test
            // against.
            hurtBox.gameObject.layer = LayerIndex.entityPrecise.intVal;
            hurtBox.healthComponent = healthComponent;
            hurtBox.isBullseye = true;
            hurtBox.damageModifier = HurtBox.DamageModifier.Normal;
            hurtBox.hurtBoxGroup = hurtBoxGroup;
            hurtBox.indexInGroup = 0;
            hurtBoxGroup.hurtBoxes = new HurtBox[]
            {
                hurtBox,
            };
            hurtBoxGroup.mainHurtBox = hurtBox;
            hurtBoxGroup.bullseyeCount = 1;

            // Each HitBoxGroup wraps one box under the model's "BladeHitBox" child. Attacks find a
            // group by its groupName, so these strings must match the ones the skill states ask
            // for.
            HitBoxGroup hitBoxGroup = mdl.AddComponent<HitBoxGroup>();

            GameObject hitBoxObject = new GameObject("Attack1Hitbox");
            hitBoxObject.transform.parent = childLocator.FindChild("BladeHitBox").transform;
            hitBoxObject.transform.localPosition = Vector3.zero;
            hitBoxObject.transform.localRotation = Quaternion.identity;
            // Local scale 5 on each axis, measured in BladeHitBox's local space.
            hitBoxObject.transform.localScale = new Vector3(5f, 5f, 5f);
            hitBoxObject.layer = LayerIndex.projectile.intVal;
            HitBox hitBox = hitBoxObject.AddComponent<HitBox>();

            hitBoxGroup.hitBoxes = new HitBox[]
            {
            hitBox,
            };
            hitBoxGroup.groupName = "Attack1Hitbox";

            HitBoxGroup hitBoxGroup2 = mdl.AddComponent<HitBoxGroup>();

            GameObject hitBoxObject2 = new GameObject("Attack2Hitbox");
            hitBoxObject2.transform.parent = childLocator.FindChild("BladeHitBox").transform;
            hitBoxObject2.transform.localPosition = Vector3.zero;
            hitBoxObject2.transform.localRotation = Quaternion.identity;
            // Wider than Attack1: 8 on X, 5 on Y and Z.
            hitBoxObject2.transform.localScale = new Vector3(8f, 5f, 5f);
            hitBoxObject2.layer = LayerIndex.projectile.intVal;
            HitBox hitBox2 = hitBoxObject2.AddComponent<HitBox>();

            hitBoxGroup2.hitBoxes = new HitBox[]
            {
            hitBox2,
            };
            hitBoxGroup2.groupName = "Attack2Hitbox";

            HitBoxGroup hitBoxGroup3 = mdl.AddComponent<HitBoxGroup>();

            GameObject hitBoxObject3 = new GameObject("Attack3Hitbox");
            hitBoxObject3.transform.parent = childLocator.FindChild("BladeHitBox").transform;
            hitBoxObject3.transform.localPosition = Vector3.zero;
            hitBoxObject3.transform.localRotation = Quaternion.identity;
            // Deeper than Attack1: 3 on X, 5 on Y, 8 on Z.
            hitBoxObject3.transform.localScale = new Vector3(3f, 5f, 8f);
            hitBoxObject3.layer = LayerIndex.projectile.intVal;
            HitBox hitBox3 = hitBoxObject3.AddComponent<HitBox>();

            hitBoxGroup3.hitBoxes = new HitBox[]
            {
            hitBox3,
            };
            hitBoxGroup3.groupName = "Attack3Hitbox";

            HitBoxGroup hitBoxGroup4 = mdl.AddComponent<HitBoxGroup>();

            GameObject hitBoxObject4 = new GameObject("Skill1Hitbox");
            hitBoxObject4.transform.parent = childLocator.FindChild("BladeHitBox").transform;
            hitBoxObject4.transform.localPosition = Vector3.zero;
            hitBoxObject4.transform.localRotation = Quaternion.identity;
            // The largest box, 9 on each axis.
            hitBoxObject4.transform.localScale = new Vector3(9f, 9f, 9f);
            hitBoxObject4.layer = LayerIndex.projectile.intVal;
            HitBox hitBox4 = hitBoxObject4.AddComponent<HitBox>();

            hitBoxGroup4.hitBoxes = new HitBox[]
            {
            hitBox4,
            };
            // Lookups use this exact string, so any code asking for this group must spell it the
            // same way.
            hitBoxGroup4.groupName = "Skill1HitBox";

            // Footsteps use the standard player sound with footstep dust; an empty override leaves
            // sprinting on the base sound.
            FootstepHandler footstepHandler = model.AddComponent<FootstepHandler>();
            footstepHandler.baseFootstepString = "Play_player_footstep";
            footstepHandler.sprintFootstepOverrideString = "";
            footstepHandler.enableFootstepDust = true;
            footstepHandler.footstepDustPrefab = Resources.Load<GameObject>("Prefabs/GenericFootstepDust");

            // With no bones and no components listed, the ragdoll controller has nothing to act
            // on.
            RagdollController ragdollController = model.AddComponent<RagdollController>();
            ragdollController.bones = null;
            ragdollController.componentsToDisableOnRagdoll = null;

            // Aim poses cover pitch from -50 to 55 degrees and yaw from -44 to 44 degrees; the
            // give-up ranges and duration decide when the aim pose relaxes.
            AimAnimator aimAnimator = model.AddComponent<AimAnimator>();
            aimAnimator.inputBank = inputBank;
            aimAnimator.directionComponent = characterDirection;
            aimAnimator.pitchRangeMax = 55f;
            aimAnimator.pitchRangeMin = -50f;
            aimAnimator.yawRangeMin = -44f;
            aimAnimator.yawRangeMax = 44f;
            aimAnimator.pitchGiveupRange = 30f;
            aimAnimator.yawGiveupRange = 10f;
            aimAnimator.giveupDuration = 8f;
        }

        // Needs characterPrefab from CreatePrefab. It builds the menu display, the survivor
        // definition and the skills, then adds the body to bodyPrefabs.
        private void RegisterCharacter()
        {
            // The display is a networked clone of ModelBase, so it carries the model and skins but
            // none of the body's components.
            characterDisplay = PrefabAPI.InstantiateClone(characterPrefab.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "RengarDisplay", true);
            characterDisplay.AddComponent<NetworkIdentity>();

            // The description ends with an opened color tag and two line breaks.
            string desc = "Prey on the weak and you will survive, prey on the strong and you will live." + "<color=#CCD3E0>" + Environment.NewLine + Environment.NewLine;

            string outro = "..and so he left, still in the hunt for The Beast.";

            LanguageAPI.Add("RENGAR_NAME", "Rengar");
            LanguageAPI.Add("RENGAR_DESCRIPTION", desc);
            LanguageAPI.Add("RENGAR_SUBTITLE", "Rengar, the Pridestalker");
            LanguageAPI.Add("RENGAR_OUTRO", outro);

            // Survivor definition linking the body, the display and the language tokens added just
            // above.
            var survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "RENGAR_NAME";
            survivorDef.unlockableName = "";
            survivorDef.descriptionToken = "RENGAR_DESCRIPTION";
            survivorDef.primaryColor = characterColor;
            survivorDef.bodyPrefab = characterPrefab;
            survivorDef.displayPrefab = characterDisplay;
            survivorDef.outroFlavorToken = "RENGAR_OUTRO";
            // Character-select order is sorted by this value.
            survivorDef.desiredSortPosition = 12.1f;
            survivorDefs.Add(survivorDef);

            // Skills are set up before the body is added to bodyPrefabs, so the listed prefab
            // already has its new slots.
            SkillSetup();
            bodyPrefabs.Add(characterPrefab);
        }

        //=====SKILLS=====//
        private void RegisterStates()
        {
            // Registers each entity state type with LoadoutAPI so skill definitions can reference
            // it.
            LoadoutAPI.AddSkill(typeof(Tear));
            LoadoutAPI.AddSkill(typeof(Savagery));
            // typeof(BolaStrike) names the entity state type, not this class's BolaStrike method.
            LoadoutAPI.AddSkill(typeof(BolaStrike));
            LoadoutAPI.AddSkill(typeof(Hunt));
            LoadoutAPI.AddSkill(typeof(SavageryEmp));
            LoadoutAPI.AddSkill(typeof(BolaStrikeEmp));
            LoadoutAPI.AddSkill(typeof(Trophy));
        }
        // Replaces Commando's inherited skill slots with new ones: passive text first, then
        // primary, secondary, utility and special.
        private void SkillSetup()
        {
            foreach (GenericSkill obj in characterPrefab.GetComponentsInChildren<GenericSkill>())
            {
                // DestroyImmediate removes the inherited GenericSkill components at once; the
                // deferred Object.Destroy would leave them in place while the setups below add new
                // ones.
                DestroyImmediate(obj);
            }
            PassiveSetup();
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }
        // The passive is text and icon only: name, description and a keyword token set on the
        // skill locator.
        private void PassiveSetup()
        {
            SkillLocator mySkillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("RENGAR_PASSIVE_NAME", "Unseen Predator");
            LanguageAPI.Add("RENGAR_PASSIVE_DESCRIPTION", "Innate: Rengar's attacks are Critical Strikes when striking an enemy from behind."
                + "                                                                                                                         Bonetooth Necklace: Rengar collects 1 Trophy when scoring a takedown against enemy bosses.");
            LanguageAPI.Add("TROPHY_KEYWORD", "<style=cKeywordName>Trophy</style>" + "<style=cSub>1 TROPHY: Rengar gains bonus movement speed after casting Empowered skills."
                + "                                                                                                                         3 TROPHIES: Thrill of the Hunt gains bonus range."
                + "                                                                                                                         6 TROPHIES: Thrill of the Hunt's duration is increased by 5 seconds."
                + "                                                                                                                         10 TROPHIES: Thrill of the Hunt's bonus movement speed while stealthed is doubled."
                + "                                                                                           <style=cKeywordName>Ferocity</style>"
                + "<style=cSub>FEROCITY: Rengar generates 1 Ferocity whenever he casts a basic ability. Reaching 3 Ferocity makes his next basic ability empowered.");

            // The keyword token adds the Trophy and Ferocity explanations to the passive's
            // tooltip.
            mySkillLocator.passiveSkill.enabled = true;
            mySkillLocator.passiveSkill.skillNameToken = "RENGAR_PASSIVE_NAME";
            mySkillLocator.passiveSkill.skillDescriptionToken = "RENGAR_PASSIVE_DESCRIPTION";
            mySkillLocator.passiveSkill.icon = MainAssetBundle.LoadAsset<Sprite>("rengar_passive");
            mySkillLocator.passiveSkill.keywordToken = "TROPHY_KEYWORD";


        }

        // Builds the primary slot around the Tear state with a single-variant skill family.
        private void PrimarySetup()
        {
            var blank = ScriptableObject.CreateInstance<SkillDef>();
            blank.activationState = new SerializableEntityStateType(typeof(Trophy));
            blank.activationStateMachineName = "Lmao";

            SkillLocator mySkillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("RENGAR_TEAR_NAME", "Rip and Tear");
            LanguageAPI.Add("RENGAR_TEAR_DESCRIPTION", "Rengar shreds his enemies to pieces with attacks in quick succession. The last attack tears their flesh, making a bleeding open wound.");

            // The primary runs on the "Weapon" state machine, the same machine as the special.
            SkillDef tear = ScriptableObject.CreateInstance<SkillDef>();
            tear.activationState = new SerializableEntityStateType(typeof(Tear));
            tear.activationStateMachineName = "Weapon";
            // With zero stock required and consumed and no recharge, the primary never waits on
            // stock.
            tear.baseMaxStock = 0;
            tear.baseRechargeInterval = 0f;
            tear.beginSkillCooldownOnSkillEnd = true;
            tear.canceledFromSprinting = false;
            tear.fullRestockOnAssign = true;
            // Any lets a higher-priority state interrupt the primary.
            tear.interruptPriority = InterruptPriority.Any;
            tear.isCombatSkill = true;
            tear.mustKeyPress = false;
            tear.cancelSprintingOnActivation = false;
            tear.rechargeStock = 0;
            tear.requiredStock = 0;
            tear.stockToConsume = 0;
            tear.icon = MainAssetBundle.LoadAsset<Sprite>("unusedskill1");
            tear.skillDescriptionToken = "RENGAR_TEAR_DESCRIPTION";
            tear.skillName = "RENGAR_TEAR_NAME";
            tear.skillNameToken = "RENGAR_TEAR_NAME";
            // The skill definition must be registered before it is used as a family variant.
            LoadoutAPI.AddSkillDef(tear);

            // The slot is a fresh GenericSkill on the body, since SkillSetup removed the inherited
            // ones.
            mySkillLocator.primary = characterPrefab.AddComponent<GenericSkill>();

            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();

            // One-variant array, filled below once the family is attached to the slot.
            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            // _skillFamily is a private field, so it is set through reflection.
            mySkillLocator.primary.SetFieldValue("_skillFamily", newFamily);


            SkillFamily skillFamily = mySkillLocator.primary.skillFamily;
            // The first and only variant; an empty unlockableName leaves it unlocked from the
            // start.
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = tear,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(tear.skillNameToken, false, null)
            };
        }
        // Builds the Savagery secondary: one charge, an 8-second cooldown, and the same
        // single-variant family pattern as the primary.
        private void SecondarySetup()
        {
            SkillLocator mySkillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("RENGAR_SAVAGERY_NAME", "Savagery");
            LanguageAPI.Add("RENGAR_SAVAGERY_DESCRIPTION", "Rengar brutally stabs his target for bonus damage. Ferocity effect: deals increased damage and grants Attack Speed.");

            savageryDef = ScriptableObject.CreateInstance<SkillDef>();
            savageryDef.activationState = new SerializableEntityStateType(typeof(Savagery));
            // Runs on the "Body" state machine, separate from the "Weapon" machine used by the
            // primary and special.
            savageryDef.activationStateMachineName = "Body";
            savageryDef.baseMaxStock = 1;
            // beginSkillCooldownOnSkillEnd means the 8 seconds start when the state ends, not when
            // it is cast.
            savageryDef.baseRechargeInterval = 8f;
            savageryDef.beginSkillCooldownOnSkillEnd = true;
            savageryDef.canceledFromSprinting = false;
            savageryDef.fullRestockOnAssign = false;
            savageryDef.interruptPriority = InterruptPriority.Any;
            savageryDef.isCombatSkill = true;
            // mustKeyPress means holding the key does not recast the skill; each cast needs a
            // fresh press.
            savageryDef.mustKeyPress = true;
            savageryDef.cancelSprintingOnActivation = false;
            savageryDef.rechargeStock = 1;
            savageryDef.requiredStock = 1;
            savageryDef.stockToConsume = 1;
            savageryDef.icon = MainAssetBundle.LoadAsset<Sprite>(secondaryIcon);
            savageryDef.skillDescriptionToken = "RENGAR_SAVAGERY_DESCRIPTION";
            savageryDef.skillName = "RENGAR_SAVAGERY_NAME";
            savageryDef.skillNameToken = "RENGAR_SAVAGERY_NAME";
            LoadoutAPI.AddSkillDef(savageryDef);

            mySkillLocator.secondary = characterPrefab.AddComponent<GenericSkill>();

            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();

            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            mySkillLocator.secondary.SetFieldValue("_skillFamily", newFamily);

            SkillFamily skillFamily = mySkillLocator.secondary.skillFamily;

            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = savageryDef,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(savageryDef.skillNameToken, false, null)
            };

        }
        // Builds the Bola Strike utility: one charge, a 4-second cooldown, on the "Slide" state
        // machine.
        private void UtilitySetup()
        {
            SkillLocator mySkillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("RENGAR_BOLASTRIKE_NAME", "Bola Strike");
            LanguageAPI.Add("RENGAR_BOLASTRIKE_DESCRIPTION", "Rengar throws a bola, slowing the first target hit for a short duration. Ferocity effect: roots the target.");


            bolaDef = ScriptableObject.CreateInstance<SkillDef>();
            bolaDef.activationState = new SerializableEntityStateType(typeof(BolaStrike));
            // A separate machine, so a throw can run alongside a Body or Weapon state.
            bolaDef.activationStateMachineName = "Slide";
            bolaDef.baseMaxStock = 1;
            bolaDef.baseRechargeInterval = 4f;
            bolaDef.beginSkillCooldownOnSkillEnd = true;
            bolaDef.canceledFromSprinting = false;
            bolaDef.fullRestockOnAssign = false;
            bolaDef.interruptPriority = InterruptPriority.Any;
            bolaDef.isCombatSkill = true;
            bolaDef.mustKeyPress = true;
            bolaDef.cancelSprintingOnActivation = false;
            bolaDef.rechargeStock = 1;
            bolaDef.requiredStock = 1;
            bolaDef.stockToConsume = 1;
            bolaDef.icon = MainAssetBundle.LoadAsset<Sprite>(utilityIcon);
            bolaDef.skillDescriptionToken = "RENGAR_BOLASTRIKE_DESCRIPTION";
            bolaDef.skillName = "RENGAR_BOLASTRIKE_NAME";
            bolaDef.skillNameToken = "RENGAR_BOLASTRIKE_NAME";
            LoadoutAPI.AddSkillDef(bolaDef);

            mySkillLocator.utility = characterPrefab.AddComponent<GenericSkill>();


            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();

            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            mySkillLocator.utility.SetFieldValue("_skillFamily", newFamily);

            SkillFamily skillFamily = mySkillLocator.utility.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = bolaDef,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(bolaDef.skillNameToken, false, null)
            };
        }

        // Builds Thrill of the Hunt: one charge and a 10-second cooldown.
        private void SpecialSetup()
        {
            SkillLocator mySkillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("RENGAR_HUNT_NAME", "Thrill of the Hunt");
            LanguageAPI.Add("RENGAR_HUNT_DESCRIPTION", "Rengar's predatory instincts take over, Camouflaging him and revealing the nearest enemy in a large radius around him. During Thrill of the Hunt, Rengar gains Movement Speed and he can leap to the tracked enemy, and bypasses their armor.");

            SkillDef hunt = ScriptableObject.CreateInstance<SkillDef>();
            hunt.activationState = new SerializableEntityStateType(typeof(Hunt));
            // Shares the "Weapon" machine with the primary, so the two cannot run at once; either
            // can interrupt the other, since both are set to InterruptPriority.Any.
            hunt.activationStateMachineName = "Weapon";
            hunt.baseMaxStock = 1;
            hunt.baseRechargeInterval = 10f;
            hunt.beginSkillCooldownOnSkillEnd = true;
            hunt.canceledFromSprinting = false;
            hunt.fullRestockOnAssign = false;
            hunt.interruptPriority = InterruptPriority.Any;
            hunt.isCombatSkill = true;
            hunt.mustKeyPress = true;
            hunt.cancelSprintingOnActivation = false;
            hunt.rechargeStock = 1;
            hunt.requiredStock = 1;
            hunt.stockToConsume = 1;
            hunt.icon = MainAssetBundle.LoadAsset<Sprite>("skill4");
            hunt.skillDescriptionToken = "RENGAR_HUNT_DESCRIPTION";
            hunt.skillName = "RENGAR_HUNT_NAME";
            hunt.skillNameToken = "RENGAR_HUNT_NAME";
            LoadoutAPI.AddSkillDef(hunt);

            mySkillLocator.special = characterPrefab.AddComponent<GenericSkill>();

            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();

            newFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(newFamily);
            mySkillLocator.special.SetFieldValue("_skillFamily", newFamily);

            SkillFamily skillFamily = mySkillLocator.special.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = hunt,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(hunt.skillNameToken, false, null)
            };

        }

        // Creates two non-stacking, non-debuff buffs with game icons and registers them through
        // BuffAPI. The hook reads them from the static fields assigned here.
        private void Buffs()
        {
            BuffDef moveSpeedBuff = ScriptableObject.CreateInstance<BuffDef>();
            moveSpeedBuff.name = "Thrill of the Hunt";
            moveSpeedBuff.iconSprite = Resources.Load<Sprite>("textures/bufficons/texmovespeedbufficon");
            moveSpeedBuff.buffColor = characterColor;
            // Non-stacking, so HasBuff in the hook is the only check that matters and repeated
            // applications never multiply further.
            moveSpeedBuff.canStack = false;
            moveSpeedBuff.isDebuff = false;
            moveSpeedBuff.eliteDef = null;

            // BuffAPI takes the definition wrapped in a CustomBuff.
            var moveSpeedBuffCustom = new CustomBuff(moveSpeedBuff);

            R2API.BuffAPI.Add(moveSpeedBuffCustom);

            // The stat hook compares against this same instance.
            HuntSpeed = moveSpeedBuff;

            BuffDef savageryBuff = ScriptableObject.CreateInstance<BuffDef>();
            savageryBuff.name = "Savagery Empowered";
            savageryBuff.iconSprite = Resources.Load<Sprite>("textures/bufficons/texbuffattackspeedoncriticon");
            savageryBuff.buffColor = characterColor;
            savageryBuff.canStack = false;
            savageryBuff.isDebuff = false;
            savageryBuff.eliteDef = null;

            var savageryBuffCustom = new CustomBuff(savageryBuff);

            R2API.BuffAPI.Add(savageryBuffCustom);

            SavageryEmpSpeed = savageryBuff;
        }
        
        // Runs after every stat recalculation. A body with the hunt buff and a FerocityController
        // gets its move speed multiplied by 1.4, or 1.8 with the trophy flag; a body with the
        // Savagery buff gets attack speed multiplied by 1.4.
        private void CharacterBody_RecalculateStats(On.RoR2.CharacterBody.orig_RecalculateStats orig, CharacterBody self)
        {
            // The original recalculation runs first, so the multipliers apply to freshly computed
            // stats and do not compound across repeated recalculations.
            orig.Invoke(self);
            if (self)
            {
                if (self.HasBuff(HuntSpeed))
                {
                    // Bodies with the buff but without a FerocityController get no speed bonus.
                    FerocityController ferocity = self.GetComponent<FerocityController>();
                    if (ferocity)
                    {
                        if (ferocity.huntTrophyR4 == true)
                        {
                            // For example, a move speed of 7 becomes 12.6 with the trophy flag (7
                            // × 1.8), or 9.8 without it (7 × 1.4).
                            huntmoveSpeed = 1.8f;
                        }
                        else
                        {
                            huntmoveSpeed = 1.4f;
                        }
                        // The property's setter is not public, so R2API's reflection helper writes
                        // the scaled value.
                        self.SetPropertyValue<float>("moveSpeed", self.moveSpeed * huntmoveSpeed);
                    }
                }
            }
            if (self)
            {
                if (self.HasBuff(SavageryEmpSpeed))
                {
                    // For example, an attack speed of 1.0 becomes 1.4 while the buff lasts.
                    self.SetPropertyValue<float>("attackSpeed", self.attackSpeed * 1.4f);
                }
            }
        }
        // Clones Commando's AI master, swaps in this body and adds it to masterPrefabs.
        private void CreateDoppelganger()
        {
            // Registered as a network prefab (third argument true), so AI-controlled copies can be
            // spawned.
            doppelganger = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterMasters/CommandoMonsterMaster"), "RengarMaster", true);
            Rengar.masterPrefabs.Add(doppelganger);

            var characterMaster = doppelganger.GetComponent<CharacterMaster>();
            // The master keeps Commando's AI but spawns this character's body.
            characterMaster.bodyPrefab = characterPrefab;
        }


        //Itemdisplay:
        public static void RegisterDisplays()
        {
            // Builds item display rules for the model: copies Commando's rule set, fills the
            // copy's item and equipment groups through reflection and assigns it to the model.
            var mdl = characterPrefab.GetComponentInChildren<ModelLocator>().modelTransform.gameObject;
            var charMdl = mdl.GetComponent<CharacterModel>();
            // A copy of the Commando's item display rule set, so writing into it by reflection
            // below leaves that shared asset as it is.
            var ruleSet = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet);


            // itemRuleGroups stays empty, so every item rule group is cleared; only the two
            // equipment groups below are set.
            itemRuleGroups = new List<ItemDisplayRuleSet.NamedRuleGroup>();
            // Only two equipment groups are defined, each matched by equipment name.
            equipmentRuleGroups = new List<ItemDisplayRuleSet.NamedRuleGroup>();


            // Attaches the display to the model child named "MuzzleEye"; the child name must exist
            // in the model's ChildLocator.
            equipmentRuleGroups.Add(new ItemDisplayRuleSet.NamedRuleGroup
            {
                name = "Jetpack",
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new ItemDisplayRule[]
                    {
                        new ItemDisplayRule()
                        {
                            // ParentedPrefab parents the follower prefab to the named child at the
                            // given local position, rotation and scale.
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayBugWings"),
                            childName = "MuzzleEye",
                            localPos = new Vector3( 0f, 0.25f , 0f),
                            localAngles = new Vector3( 90f, 0f , 0f),
                            localScale = new Vector3(0.001f, 0.001f , 0.001f),
                            limbMask = LimbFlags.None,
                        },
                    }
                }
            });

            equipmentRuleGroups.Add(new ItemDisplayRuleSet.NamedRuleGroup
            {
                name = "GoldGat",
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new ItemDisplayRule[]
                    {
                        new ItemDisplayRule()
                        {
                            // Attached to the "MuzzleClaw" child with a 90-degree roll around Z.
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayGoldGat"),
                            childName = "MuzzleClaw",
                            localPos = new Vector3( 0f, -0.2f , 0f),
                            localAngles = new Vector3( 0f, 0f , 90f),
                            localScale = new Vector3(0.001f, 0.001f , 0.001f),
                            limbMask = LimbFlags.None,
                        },
                    }
                }
            });

            // The flags include NonPublic because the group fields on ItemDisplayRuleSet are
            // written by name through reflection.
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static;

            // Writes both arrays into the copied rule set, replacing whatever Commando's groups
            // held.
            typeof(ItemDisplayRuleSet).GetField("namedItemRuleGroups", flags).SetValue(ruleSet, itemRuleGroups.ToArray());
            typeof(ItemDisplayRuleSet).GetField("namedEquipmentRuleGroups", flags).SetValue(ruleSet, equipmentRuleGroups.ToArray());

            // The model now uses the edited copy rather than Commando's rule set.
            charMdl.itemDisplayRuleSet = ruleSet;
        }

        // Looks up a display prefab by name, case-insensitively, since keys are stored in lower
        // case.
        private static GameObject LoadDisplay(string name)
        {
            // The name is lowered on every access, so "DisplayGoldGat" and "displaygoldgat" find
            // the same entry.
            if (itemDisplayPrefabs.ContainsKey(name.ToLower()))
            {
                if (itemDisplayPrefabs[name.ToLower()] != null)
                {
                    return itemDisplayPrefabs[name.ToLower()];
                }
            }
            // Both a missing key and a stored null end here, so callers get null either way.
            return null;
        }

    }
}
