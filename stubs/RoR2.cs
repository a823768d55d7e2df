// Plain stand-in for the game's own types (namespace RoR2 and its parts) that src/ and the example
// use: the body's components, skins, item displays, content loading, language, chat, the run's
// events and the HUD. Fields that src/ only sets are kept as plain data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HG;
using RoR2.ContentManagement;
using UnityEngine;

public class ChildLocator : MonoBehaviour
{
    /// <summary>
    /// Searches the whole hierarchy below by name. The game's ChildLocator looks names up in the
    /// list of name and transform pairs set on the component, so a child missing from that list is
    /// not found there.
    /// </summary>
    public Transform FindChild(string childName) =>
        GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == childName);
}

namespace HG
{
    public struct ReadOnlyArray<T>
    {
        readonly T[] items;
        public ReadOnlyArray(T[] items) { this.items = items; }
    }
}

namespace RoR2
{
    public enum TeamIndex { None = -1, Neutral, Player, Monster }

    public struct TeamMask
    {
        int mask;
        public bool HasTeam(TeamIndex team) => team >= 0 && (mask & (1 << (int)team)) != 0;
        public static TeamMask GetUnprotectedTeams(TeamIndex team) => new TeamMask { mask = ~(team >= 0 ? 1 << (int)team : 0) };
    }

    public class TeamComponent : MonoBehaviour
    {
        public bool hideAllyCardDisplay;
        public TeamIndex teamIndex = TeamIndex.None;
        public static TeamIndex GetObjectTeam(GameObject go) => go ? go.GetComponent<TeamComponent>()?.teamIndex ?? TeamIndex.None : TeamIndex.None;
    }

    public enum HullClassification { Human, Golem, BeetleQueen }

    public struct LayerIndex
    {
        public int intVal;
        public static LayerIndex entityPrecise => new LayerIndex { intVal = 9 };
        public static LayerIndex projectile => new LayerIndex { intVal = 14 };
    }

    public class CharacterMaster : MonoBehaviour
    {
        static readonly List<CharacterMaster> instances = new List<CharacterMaster>();
        public static IReadOnlyList<CharacterMaster> readOnlyInstancesList => instances;
        public GameObject bodyPrefab;
        void Awake() => instances.Add(this);
        void OnDestroy() => instances.Remove(this);
    }

    public class SurvivorDef : ScriptableObject
    {
        public string cachedName, unlockableName, descriptionToken, outroFlavorToken;
        public Color primaryColor;
        public GameObject bodyPrefab, displayPrefab;
        public float desiredSortPosition;
    }

    public class ItemDef : ScriptableObject { }
    public class EquipmentDef : ScriptableObject { }
    public class EliteDef : ScriptableObject { }

    public class BuffDef : ScriptableObject
    {
        public Sprite iconSprite;
        public Color buffColor;
        public bool canStack, isDebuff;
        public EliteDef eliteDef;
    }

    /// <summary>The game's own content that src/ refers to.</summary>
    public static class RoR2Content
    {
        internal static T Def<T>(string name) where T : ScriptableObject
        {
            var def = ScriptableObject.CreateInstance<T>();
            def.name = name;
            return def;
        }

        public static class Buffs
        {
            public static readonly BuffDef Cloak = Def<BuffDef>("Cloak");
            public static readonly BuffDef CloakSpeed = Def<BuffDef>("CloakSpeed");
            public static readonly BuffDef Slow50 = Def<BuffDef>("Slow50");
            public static readonly BuffDef Bleeding = Def<BuffDef>("Bleeding");
            public static readonly BuffDef Weak = Def<BuffDef>("Weak");
        }

        public static class Equipment
        {
            public static readonly EquipmentDef GoldGat = Def<EquipmentDef>("GoldGat");
            public static readonly EquipmentDef Jetpack = Def<EquipmentDef>("Jetpack");
        }
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        public static string GetString(string token) => token != null && strings.TryGetValue(token, out var s) ? s : token;
    }

    public static class Chat
    {
        public static readonly List<string> log = new List<string>();
        public static void AddMessage(string message) => log.Add(message);
    }

    public class Run : MonoBehaviour
    {
        public static event Action<Run> onRunStartGlobal;
        void Awake() => onRunStartGlobal?.Invoke(this);
    }

    public class Stage : MonoBehaviour
    {
        public static event Action<Stage> onStageStartGlobal;
        void Awake() => onStageStartGlobal?.Invoke(this);
    }

    public class BossGroup : MonoBehaviour
    {
        public static event Action<BossGroup> onBossGroupDefeatedServer;
        public void OnDefeatedServer() => onBossGroupDefeatedServer?.Invoke(this);
    }

    public class ViewablesCatalog
    {
        public class Node
        {
            public Node(string name, bool isFolder, Node parent = null) { }
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform, modelBaseTransform;
        public bool dontReleaseModelOnDeath, autoUpdateModelTransform, dontDetatchFromParent, noCorpse, normalizeToFloor, preserveModel;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
        public CharacterBody body;
        public RendererInfo[] baseRendererInfos = Array.Empty<RendererInfo>();
        public bool autoPopulateLightInfos;
        public int invisibilityCount;
        public List<TemporaryOverlay> temporaryOverlays = new List<TemporaryOverlay>();
        public ItemDisplayRuleSet itemDisplayRuleSet;
        private SkinnedMeshRenderer mainSkinnedMeshRenderer;
    }

    public class TemporaryOverlay : MonoBehaviour
    {
        public float duration;
        public bool animateShaderAlpha, destroyComponentOnEnd;
        public AnimationCurve alphaCurve;
        public Material originalMaterial;
        CharacterModel model;
        public void AddToCharacerModel(CharacterModel characterModel)
        {
            model = characterModel;
            model?.temporaryOverlays.Add(this);
        }
        void OnDestroy() => model?.temporaryOverlays.Remove(this);
    }

    public class SkinDef : ScriptableObject
    {
        public struct MeshReplacement { public Renderer renderer; public Mesh mesh; }
        public struct MinionSkinReplacement { }
        public struct ProjectileGhostReplacement { }
        public struct GameObjectActivation { }

        public string nameToken;
        public Sprite icon;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;

        // Finds the renderer at the same place under the given model as under rootObject.
        Renderer Find(GameObject model, Renderer renderer)
        {
            var path = new List<string>();
            for (var t = renderer.transform; t != rootObject.transform; t = t.parent) path.Insert(0, t.name);
            var target = path.Count == 0 ? model.transform : model.transform.Find(string.Join("/", path));
            return target?.GetComponent<Renderer>();
        }

        /// <summary>
        /// Only mesh replacements and renderer materials are applied here; the game's SkinDef also
        /// applies its base skins first and its game object activations.
        /// </summary>
        public void Apply(GameObject model)
        {
            foreach (var replacement in meshReplacements)
                if (Find(model, replacement.renderer) is SkinnedMeshRenderer target) target.sharedMesh = replacement.mesh;
            // The model's renderers show the skin's materials from now on.
            model.GetComponent<CharacterModel>().baseRendererInfos = rendererInfos.Select(info =>
            {
                info.renderer = Find(model, info.renderer);
                if (info.renderer) info.renderer.sharedMaterial = info.defaultMaterial;
                return info;
            }).ToArray();
        }
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
        public void ApplySkin(int skinIndex) => skins[skinIndex].Apply(gameObject);
    }

    public enum ItemDisplayRuleType { ParentedPrefab, LimbMask }
    [Flags] public enum LimbFlags { None = 0 }

    public struct ItemDisplayRule
    {
        public ItemDisplayRuleType ruleType;
        public GameObject followerPrefab;
        public string childName;
        public Vector3 localPos, localAngles, localScale;
        public LimbFlags limbMask;
    }

    public struct DisplayRuleGroup { public ItemDisplayRule[] rules; }

    public class ItemDisplayRuleSet : ScriptableObject
    {
        public struct NamedRuleGroup { public string name; public DisplayRuleGroup displayRuleGroup; }
        public struct KeyAssetRuleGroup { public UnityEngine.Object keyAsset; public DisplayRuleGroup displayRuleGroup; }

        private NamedRuleGroup[] namedItemRuleGroups = Array.Empty<NamedRuleGroup>();
        private NamedRuleGroup[] namedEquipmentRuleGroups = Array.Empty<NamedRuleGroup>();
        public KeyAssetRuleGroup[] keyAssetRuleGroups = Array.Empty<KeyAssetRuleGroup>();
        readonly Dictionary<UnityEngine.Object, DisplayRuleGroup> runtime = new Dictionary<UnityEngine.Object, DisplayRuleGroup>();

        public void GenerateRuntimeValues()
        {
            runtime.Clear();
            foreach (var group in keyAssetRuleGroups) runtime[group.keyAsset] = group.displayRuleGroup;
        }
        public DisplayRuleGroup FindDisplayRuleGroup(UnityEngine.Object keyAsset) =>
            runtime.TryGetValue(keyAsset, out var group) ? group : default;
    }

    public class EffectComponent : MonoBehaviour
    {
        public bool applyScale, parentToReferencedTransform, positionAtReferencedTransform;
        public EffectIndex effectIndex;
        public string soundName;
    }
    public enum EffectIndex { Invalid = -1 }

    public class VFXAttributes : MonoBehaviour
    {
        public enum VFXPriority { Low, Medium, Always }
        public VFXPriority vfxPriority;
    }

    public struct Wave { public float frequency, amplitude, cycleOffset; }

    public class ShakeEmitter : MonoBehaviour
    {
        public bool shakeOnStart, scaleShakeRadiusWithLocalScale, amplitudeTimeDecay;
        public float duration, radius;
        public Wave wave;
    }

    public class DestroyOnTimer : MonoBehaviour { public float duration; }

    public static class EffectManager
    {
        static string Name(GameObject prefab) => prefab ? prefab.name : "none";
        /// <summary>
        /// Both methods only add a line to Records and spawn nothing, whereas the game's
        /// EffectManager creates the effect from the prefab.
        /// </summary>
        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit) =>
            Records.Add("effect " + Name(effectPrefab) + " at " + muzzleName);
        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit) =>
            Records.Add("effect " + Name(effectPrefab) + " at " + position);
    }

    public class Interactor : MonoBehaviour { public float maxInteractionDistance; }
    public class InteractionDriver : MonoBehaviour { public bool highlightInteractor; }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public EntityStateMachine deathStateMachine;
        public EntityStates.SerializableEntityStateType deathState;
    }

    public class SfxLocator : MonoBehaviour
    {
        public string deathSound, barkSound, openSound, landingSound, fallDamageSound, aliveLoopStart, aliveLoopStop;
    }

    public class FootstepHandler : MonoBehaviour
    {
        public string baseFootstepString, sprintFootstepOverrideString;
        public bool enableFootstepDust;
        public GameObject footstepDustPrefab;
    }

    public class RagdollController : MonoBehaviour
    {
        public Transform[] bones;
        public MonoBehaviour[] componentsToDisableOnRagdoll;
    }

    public class AimAnimator : MonoBehaviour
    {
        public InputBankTest inputBank;
        public CharacterDirection directionComponent;
        public float pitchRangeMax, pitchRangeMin, yawRangeMin, yawRangeMax, pitchGiveupRange, yawGiveupRange, giveupDuration;
    }

    public class CharacterCameraParams : ScriptableObject { }

    public class CameraTargetParams : MonoBehaviour
    {
        public CharacterCameraParams cameraParams;
        public Transform cameraPivotTransform;
        public Vector2 recoil;
        public Vector3 idealLocalCameraPos;
        public bool dontRaycastToPivot;
    }

    public class HitBox : MonoBehaviour { }
    public class HitBoxGroup : MonoBehaviour
    {
        public HitBox[] hitBoxes;
        public string groupName;
    }

    public class HurtBox : MonoBehaviour
    {
        public enum DamageModifier { Normal }
        public HealthComponent healthComponent;
        public bool isBullseye;
        public DamageModifier damageModifier;
        public HurtBoxGroup hurtBoxGroup;
        public short indexInGroup;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes;
        public HurtBox mainHurtBox;
        public int bullseyeCount;
    }
}

namespace RoR2.UI
{
    public class HUD : MonoBehaviour
    {
        public GameObject mainContainer;
        void Awake() => On.RoR2.UI.HUD.RunAwake(this);
        void Update() => On.RoR2.UI.HUD.RunUpdate(this);
        /// <summary>
        /// Builds an empty MainContainer; the game's HUD comes from a prefab whose main container
        /// already holds its layout.
        /// </summary>
        internal void AwakeBody()
        {
            mainContainer = new GameObject("MainContainer", typeof(RectTransform));
            mainContainer.transform.SetParent(transform);
        }
    }

    public class CrosshairController : MonoBehaviour
    {
        public struct SpritePosition { }
        public SpritePosition[] spriteSpreadPositions;
    }
}

namespace RoR2.Stats { public class PlayerStatsComponent : MonoBehaviour { } }

namespace RoR2.CharacterAI { public class BaseAI : MonoBehaviour { } }

namespace RoR2.ContentManagement
{
    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public class LoadStaticContentAsyncArgs { public void ReportProgress(float progress) { } }
    public class GetContentPackAsyncArgs { public ContentPack output = new ContentPack(); public void ReportProgress(float progress) { } }
    public class FinalizeAsyncArgs { public void ReportProgress(float progress) { } }

    public class NamedAssetCollection<T> : IEnumerable<T>
    {
        readonly List<T> items = new List<T>();
        public void Add(T[] assets) => items.AddRange(assets);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class ContentPack
    {
        public string identifier;
        public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        /// <summary>
        /// Only the identifier, bodies, masters and survivors are copied; the game's Copy carries
        /// every kind of content that a pack holds.
        /// </summary>
        public static void Copy(ContentPack src, ContentPack dest)
        {
            dest.identifier = src.identifier;
            dest.bodyPrefabs.Add(src.bodyPrefabs.ToArray());
            dest.masterPrefabs.Add(src.masterPrefabs.ToArray());
            dest.survivorDefs.Add(src.survivorDefs.ToArray());
        }
    }

    public struct ReadOnlyContentPack
    {
        readonly ContentPack pack;
        public ReadOnlyContentPack(ContentPack pack) { this.pack = pack; }
    }

    /// <summary>The game's content load: collects the providers, runs each one's three steps to
    /// the end, then makes the packs the game's content.</summary>
    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);
        public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;
        public static event Action<ReadOnlyArray<ReadOnlyContentPack>> onContentPacksAssigned;

        public static GameObject[] masterPrefabs = Array.Empty<GameObject>();
        public static SurvivorDef[] survivorDefs = Array.Empty<SurvivorDef>();

        static void RunToEnd(IEnumerator routine)
        {
            while (routine.MoveNext()) if (routine.Current is IEnumerator inner) RunToEnd(inner);
        }

        /// <summary>
        /// Runs every provider step to its end within this call, nested enumerators included, and
        /// makes only masters and survivors into the game's content. The game spreads the load over
        /// frames and assigns every kind of content.
        /// </summary>
        public static void LoadContentPacks()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            providers.ForEach(p => RunToEnd(p.LoadStaticContentAsync(new LoadStaticContentAsyncArgs())));
            var packs = providers.Select(p =>
            {
                var args = new GetContentPackAsyncArgs();
                RunToEnd(p.GenerateContentPackAsync(args));
                return args.output;
            }).ToList();
            providers.ForEach(p => RunToEnd(p.FinalizeAsync(new FinalizeAsyncArgs())));
            masterPrefabs = packs.SelectMany(p => p.masterPrefabs).ToArray();
            survivorDefs = packs.SelectMany(p => p.survivorDefs).ToArray();
            onContentPacksAssigned?.Invoke(new ReadOnlyArray<ReadOnlyContentPack>(packs.Select(p => new ReadOnlyContentPack(p)).ToArray()));
        }
    }
}
