/*
 * Builds the item display rule set for the character's model. PopulateDisplays collects display
 * prefabs from three built-in bodies into a cache keyed by lowercase name. RegisterDisplays
 * creates an empty rule set and assigns it to the character model. SetIDRS fills that set with
 * equipment rules whose prefabs LoadDisplay fetches from the cache. SetIDRS needs both other calls
 * to run first: without RegisterDisplays the rule set is null, and without PopulateDisplays every
 * display prefab resolves to null.
 */
using R2API;
using RoR2;
using UnityEngine;
using System.Collections.Generic;

namespace Rengar
{
	internal class ItemDisplays
	{
        internal static ItemDisplayRuleSet itemDisplayRuleSet;
        internal static List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules;
        /// <summary>
        /// Display prefabs keyed by lowercased prefab name, filled by PopulateFromBody and read by
        /// LoadDisplay.
        /// </summary>
        private static Dictionary<string, GameObject> itemDisplayPrefabs = new Dictionary<string, GameObject>();
        public static void SetIDRS()
        {
            // The list is rebuilt on every call, so earlier rules are replaced rather than added
            // to.
            itemDisplayRules = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();
            // Both displays hang off the MuzzleClaw child. Positions and scales are in that
            // child's local space, and angles are Euler degrees.
            NewEquipIDRS(RoR2Content.Equipment.GoldGat, "DisplayGoldGat", "MuzzleClaw", new Vector3(0.2108f, 0.502f, -0.1499f), new Vector3(26.8435f, 106.9748f, 323.6808f), new Vector3(0.0814f, 0.0814f, 0.0814f));
            NewEquipIDRS(RoR2Content.Equipment.Jetpack, "DisplayBugWings", "MuzzleClaw", new Vector3(-0.0059f, 0.2339f, -0.1829f), new Vector3(348.5288f, 1.0278f, 0.6968f), new Vector3(0.1298f, 0.1298f, 0.1298f));
            itemDisplayRuleSet.keyAssetRuleGroups = itemDisplayRules.ToArray();
            // Runtime lookup values are regenerated after the groups are assigned, so the new
            // rules are what the model reads.
            itemDisplayRuleSet.GenerateRuntimeValues();
        }
        internal static void PopulateDisplays()
        {
            PopulateFromBody("Commando");
            PopulateFromBody("Croco");
            PopulateFromBody("Mage");
        }

        private static void PopulateFromBody(string bodyName)
        {
            // Reads the rule set from the body prefab's model, assuming the body, its ModelLocator
            // and its CharacterModel all exist.
            ItemDisplayRuleSet itemDisplayRuleSet = Resources.Load<GameObject>("Prefabs/CharacterBodies/" + bodyName + "Body").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;
            foreach (ItemDisplayRuleSet.KeyAssetRuleGroup keyAssetRuleGroup in itemDisplayRuleSet.keyAssetRuleGroups)
            {
                foreach (ItemDisplayRule itemDisplayRule in keyAssetRuleGroup.displayRuleGroup.rules)
                {
                    GameObject followerPrefab = itemDisplayRule.followerPrefab;
                    if (followerPrefab)
                    {
                        string key = followerPrefab.name?.ToLower();
                        // When several bodies use a prefab with the same name, the first one found
                        // is kept, and Commando is read first.
                        if (!itemDisplayPrefabs.ContainsKey(key))
                        {
                            itemDisplayPrefabs[key] = followerPrefab;
                        }
                    }
                }
            }
        }

        public static void RegisterDisplays()
        {
            itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            itemDisplayRuleSet.name = "RengarIDRS";
            // fetch display from the character body prefab
            var prefab = Rengar.characterPrefab;
            // GetComponentInChildren finds the ModelLocator on the prefab or any child, and the
            // rule set is attached to the model it points to.
            var body = prefab.GetComponentInChildren<ModelLocator>().modelTransform.gameObject;
            var component = body.GetComponent<CharacterModel>();
            component.itemDisplayRuleSet = itemDisplayRuleSet;
        }
        /// <summary>
        /// Adds one rule group that attaches the named display as a parented prefab to childName,
        /// with no limb hidden. The equipment version below is the same except for its key asset.
        /// </summary>
        private static void NewItemIDRS(ItemDef itemDef, string itemName, string childName, Vector3 localPos, Vector3 localAngles, Vector3 localScale)
        {
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup()
            {
                keyAsset = itemDef,
                displayRuleGroup = new DisplayRuleGroup()
                {
                    rules = new RoR2.ItemDisplayRule[]
                    {
                            new ItemDisplayRule()
                            {
                                ruleType = ItemDisplayRuleType.ParentedPrefab,
                                followerPrefab = LoadDisplay(itemName),
                                childName = childName,
                                localPos = localPos,
                                localAngles = localAngles,
                                localScale = localScale,
                                limbMask = LimbFlags.None
                            }
                        }
                }
            });
        }

        private static void NewEquipIDRS(EquipmentDef equipDef, string equipName, string childName, Vector3 localPos, Vector3 localAngles, Vector3 localScale)
        {
            itemDisplayRules.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup()
            {
                keyAsset = equipDef,
                displayRuleGroup = new DisplayRuleGroup()
                {
                    rules = new RoR2.ItemDisplayRule[]
                    {
                            new RoR2.ItemDisplayRule()
                            {
                                ruleType = ItemDisplayRuleType.ParentedPrefab,
                                followerPrefab = LoadDisplay(equipName),
                                childName = childName,
                                localPos = localPos,
                                localAngles = localAngles,
                                localScale = localScale,
                                limbMask = LimbFlags.None
                            }
                        }
                }
            });
        }

        /// <summary>
        /// Matching ignores case because keys were lowercased. A name that is not cached, or is
        /// cached to a destroyed object, returns null.
        /// </summary>
        internal static GameObject LoadDisplay(string name)
        {
            if (itemDisplayPrefabs.ContainsKey(name.ToLower()))
            {
                if(itemDisplayPrefabs[name.ToLower()])return itemDisplayPrefabs[name.ToLower()];
            }
            return null;
        }
	}
}
