// Plain stand-in for R2API: the submodules that src/ calls keep what they are given, and the
// reflection helpers reach private fields and private setters.
using System;
using System.Collections.Generic;
using System.Reflection;
using RoR2;
using UnityEngine;

namespace R2API
{
    [AttributeUsage(AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute { public R2APISubmoduleDependency(params string[] submodules) { } }

    public static class PrefabAPI
    {
        // A renamed, inactive copy: a prefab, whose components do not wake.
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork = true)
        {
            // registerNetwork is ignored here; R2API registers the clone as a network prefab when
            // it is true.
            var clone = (GameObject)Engine.Copy(g, false);
            clone.name = nameToSet;
            return clone;
        }
    }

    public static class LanguageAPI
    {
        public static void Add(string key, string value) => Language.strings[key] = value;
    }

    public static class LoadoutAPI
    {
        public static readonly List<Type> EntityStates = new List<Type>();
        public static readonly List<RoR2.Skills.SkillDef> SkillDefs = new List<RoR2.Skills.SkillDef>();
        public static readonly List<RoR2.Skills.SkillFamily> SkillFamilies = new List<RoR2.Skills.SkillFamily>();
        public static bool AddSkill(Type t) { EntityStates.Add(t); return true; }
        public static bool AddSkillDef(RoR2.Skills.SkillDef s) { SkillDefs.Add(s); return true; }
        public static bool AddSkillFamily(RoR2.Skills.SkillFamily sf) { SkillFamilies.Add(sf); return true; }

        public struct SkinDefInfo
        {
            public SkinDef[] BaseSkins;
            public Sprite Icon;
            public string NameToken, Name;
            public GameObject RootObject;
            public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.MeshReplacement[] MeshReplacements;
            public SkinDef.GameObjectActivation[] GameObjectActivations;
            public SkinDef.ProjectileGhostReplacement[] ProjectileGhostReplacements;
            public SkinDef.MinionSkinReplacement[] MinionSkinReplacements;
        }

        /// <summary>
        /// BaseSkins, GameObjectActivations, ProjectileGhostReplacements and MinionSkinReplacements
        /// are dropped; R2API copies every field of the info into the SkinDef.
        /// </summary>
        public static SkinDef CreateNewSkinDef(SkinDefInfo skin)
        {
            var skinDef = ScriptableObject.CreateInstance<SkinDef>();
            skinDef.name = skin.Name;
            skinDef.nameToken = skin.NameToken;
            skinDef.icon = skin.Icon;
            skinDef.rootObject = skin.RootObject;
            skinDef.rendererInfos = skin.RendererInfos;
            skinDef.meshReplacements = skin.MeshReplacements;
            return skinDef;
        }
    }

    public class CustomBuff
    {
        public BuffDef BuffDef;
        public CustomBuff(BuffDef buffDef) { BuffDef = buffDef; }
    }

    public static class BuffAPI
    {
        public static readonly List<BuffDef> BuffDefs = new List<BuffDef>();
        public static void Add(CustomBuff buff) => BuffDefs.Add(buff.BuffDef);
    }

    public static class ProjectileAPI
    {
        public static readonly List<GameObject> Projectiles = new List<GameObject>();
        public static bool Add(GameObject projectile) { Projectiles.Add(projectile); return true; }
    }

    public static class EffectAPI
    {
        public static readonly List<GameObject> Effects = new List<GameObject>();
        public static bool AddEffect(GameObject effect) { Effects.Add(effect); return true; }
    }

    public static class SoundAPI
    {
        public static readonly List<byte[]> SoundBanks = new List<byte[]>();
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { NoNeedForSync, EveryoneMustHaveMod }
    public enum VersionStrictness { DifferentModVersionsAreOk, EveryoneNeedSameModVersion }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel compatibility = CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness versionStrictness = VersionStrictness.EveryoneNeedSameModVersion) { }
    }

    public static class Reflection
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static FieldInfo Field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
                if (type.GetField(name, All | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
            return null;
        }
        public static void SetFieldValue(this object instance, string fieldName, object value) => Field(instance.GetType(), fieldName).SetValue(instance, value);
        public static T GetFieldValue<T>(this object instance, string fieldName) => (T)Field(instance.GetType(), fieldName).GetValue(instance);
        public static void SetPropertyValue<T>(this object instance, string propName, T value) =>
            instance.GetType().GetProperty(propName, All).GetSetMethod(true).Invoke(instance, new object[] { value });
    }
}

// Namespaces that src/ imports but takes nothing from; each holds one empty type so that the
// import resolves.
namespace R2API.Networking { internal static class Imported { } }
namespace R2API.Networking.Interfaces { internal static class Imported { } }
namespace RoR2.Audio { internal static class Imported { } }
namespace RoR2.Navigation { internal static class Imported { } }
namespace RoR2.Networking { internal static class Imported { } }
namespace RoR2.Orbs { internal static class Imported { } }
namespace RoR2.ExpansionManagement { internal static class Imported { } }
