// Plain stand-in for the game's own assets that src/ loads through Resources, built with what
// src/ and the run read from them. All are blank prefabs (inactive) and blank assets.
using System;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using EntityStates;
using KinematicCharacterController;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace RoR2
{
    internal static class GameAssets
    {
        static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.activeSelf = false;
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        static GameObject Child(Transform parent, string name, Vector3 localPosition, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent);
            go.transform.localPosition = localPosition;
            return go;
        }

        static T Asset<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

        internal static UnityEngine.Object Build(string path)
        {
            switch (path)
            {
                // Each body's rule set holds only the one or two equipment rules listed; the
                // game's rule sets have rules for many items and equipment.
                case "prefabs/characterbodies/commandobody": return Body("CommandoBody", (RoR2Content.Equipment.GoldGat, "DisplayGoldGat"));
                case "prefabs/characterbodies/crocobody": return Body("CrocoBody", (RoR2Content.Equipment.Jetpack, "DisplayBugWings"), (RoR2Content.Equipment.GoldGat, null));
                case "prefabs/characterbodies/magebody": return Body("MageBody", (RoR2Content.Equipment.GoldGat, "DisplayGoldGat"), (RoR2Content.Equipment.Jetpack, "DisplayBugWings"));
                case "prefabs/charactermasters/commandomonstermaster":
                    var master = Prefab("CommandoMonsterMaster", typeof(CharacterMaster), typeof(BaseAI));
                    master.GetComponent<CharacterMaster>().bodyPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
                    return master;
                case "prefabs/projectiles/captaintazer":
                    var tazer = Prefab("CaptainTazer", typeof(ProjectileController), typeof(ProjectileDamage), typeof(ProjectileSimple),
                        typeof(ProjectileImpactExplosion), typeof(ProjectileDeployToOwner), typeof(ProjectileStickOnImpact), typeof(SphereCollider));
                    tazer.GetComponent<ProjectileSimple>().desiredForwardSpeed = 60f;
                    tazer.GetComponent<ProjectileSimple>().lifetime = 5f;
                    tazer.GetComponent<ProjectileImpactExplosion>().blastRadius = 2f;
                    return tazer;
                case "prefabs/genericfootstepdust": return Prefab("GenericFootstepDust");
                case "textures/bufficons/texmovespeedbufficon":
                case "textures/bufficons/texbuffattackspeedoncriticon":
                    return new Sprite { name = path.Substring(path.LastIndexOf('/') + 1), texture = Asset<Texture2D>("blank") };
                case "materials/matfullcrit": return Asset<Material>("matFullCrit");
                default: return null;
            }
        }

        // A playable body: its components, state machines Body, Weapon and Slide, four skills, a
        // crosshair, and a model with a hurt box, a material and an item display rule set.
        static GameObject Body(string name, params (UnityEngine.Object key, string display)[] rules)
        {
            var body = Prefab(name, typeof(CharacterBody), typeof(HealthComponent), typeof(TeamComponent), typeof(CharacterMotor),
                typeof(CharacterDirection), typeof(InputBankTest), typeof(SkillLocator), typeof(ModelLocator), typeof(CameraTargetParams),
                typeof(Interactor), typeof(InteractionDriver), typeof(CharacterDeathBehavior), typeof(SfxLocator), typeof(Rigidbody),
                typeof(CapsuleCollider), typeof(KinematicCharacterMotor), typeof(NetworkIdentity));
            foreach (var (machine, main) in new[] { ("Body", typeof(GenericCharacterMain)), ("Weapon", typeof(Idle)), ("Slide", typeof(Idle)) })
            {
                var esm = body.AddComponent<EntityStateMachine>();
                esm.customName = machine;
                esm.initialStateType = esm.mainStateType = new SerializableEntityStateType(main);
            }
            var skills = body.GetComponent<SkillLocator>();
            skills.primary = body.AddComponent<GenericSkill>();
            skills.secondary = body.AddComponent<GenericSkill>();
            skills.utility = body.AddComponent<GenericSkill>();
            skills.special = body.AddComponent<GenericSkill>();

            var stats = body.GetComponent<CharacterBody>();
            stats.baseNameToken = name.ToUpperInvariant() + "_NAME";
            // Every body built here gets these same base stats, whereas in the game they differ by
            // survivor.
            stats.baseMaxHealth = 110f;
            stats.baseDamage = 12f;
            stats.baseMoveSpeed = 7f;
            stats.baseAttackSpeed = 1f;
            stats.baseCrit = 1f;
            stats.baseAcceleration = 80f;
            stats.aimOriginTransform = Child(body.transform, "AimOrigin", new Vector3(0, 1.4f, 0)).transform;
            Child(body.transform, "CameraPivot", new Vector3(0, 1.6f, 0));
            var crosshair = stats.crosshairPrefab = Prefab("StandardCrosshair", typeof(RawImage), typeof(CrosshairController));
            Child(crosshair.transform, "Left", Vector3.zero, typeof(RectTransform), typeof(Image));
            Child(crosshair.transform, "Right", Vector3.zero, typeof(RectTransform), typeof(Image));
            body.GetComponent<CameraTargetParams>().cameraParams = Asset<CharacterCameraParams>("ccpStandard");

            var modelBase = Child(body.transform, "ModelBase", new Vector3(0, -0.9f, 0));
            var model = Child(modelBase.transform, "mdl" + name, Vector3.zero, typeof(CharacterModel), typeof(HurtBoxGroup), typeof(ChildLocator), typeof(Animator));
            var renderer = Child(model.transform, "Mesh", Vector3.zero).AddComponent<SkinnedMeshRenderer>();
            renderer.sharedMesh = Asset<Mesh>("mesh" + name);
            renderer.sharedMaterial = Asset<Material>("mat" + name);
            var hurtBox = Child(model.transform, "Chest", new Vector3(0, 1.4f, 0), typeof(CapsuleCollider)).AddComponent<HurtBox>();
            hurtBox.healthComponent = body.GetComponent<HealthComponent>();
            hurtBox.isBullseye = true;
            model.GetComponent<HurtBoxGroup>().hurtBoxes = new[] { hurtBox };
            var locator = body.GetComponent<ModelLocator>();
            locator.modelBaseTransform = modelBase.transform;
            locator.modelTransform = model.transform;

            var characterModel = model.GetComponent<CharacterModel>();
            characterModel.body = stats;
            characterModel.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = renderer, defaultMaterial = renderer.sharedMaterial } };
            var ruleSet = characterModel.itemDisplayRuleSet = Asset<ItemDisplayRuleSet>("idrs" + name);
            ruleSet.keyAssetRuleGroups = Array.ConvertAll(rules, r => new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = r.key,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        r.display == null
                            ? new ItemDisplayRule { ruleType = ItemDisplayRuleType.LimbMask }
                            : new ItemDisplayRule { ruleType = ItemDisplayRuleType.ParentedPrefab, followerPrefab = Prefab(r.display), childName = "Chest" },
                    },
                },
            });
            ruleSet.GenerateRuntimeValues();
            return body;
        }
    }
}
