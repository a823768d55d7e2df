// The host's part, short: it loads the plug-in as BepInEx would, loads the content as the game
// would, prints what the game then offers, and plays a run from typed commands (the arguments,
// else lines on standard input): primary S, secondary, utility, special, wait S, boss, stage, run,
// skin N.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RoR2;
using RoR2.ContentManagement;
using RoR2.UI;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// body and enemy are replaced by StartStage on each new stage, while the player and monster
    /// masters made by StartRun stay for the whole run.
    /// </summary>
    static CharacterBody body, enemy;
    static CharacterMaster player, monster;
    static HUD hud;
    /// <summary>
    /// Counts of Records and Chat entries already printed, so Report prints only what the latest
    /// command added.
    /// </summary>
    static int recordsShown, chatShown;

    static string Text(string token) => Language.GetString(token);
    /// <summary>
    /// Shows a skill as the type name of the state it activates, followed by its name token looked
    /// up through Language.
    /// </summary>
    static string Name(RoR2.Skills.SkillDef s) => $"{s.activationState.stateType.Name} \"{Text(s.skillNameToken)}\"";
    /// <summary>
    /// Rounds to three places and prints with the invariant culture, so 1.23456 prints as 1.235
    /// whatever the machine's locale.
    /// </summary>
    static string F(float f) => Math.Round(f, 3).ToString(CultureInfo.InvariantCulture);

    static void Main(string[] args)
    {
        // The plug-in has to exist before LoadContentPacks, which asks the handlers of
        // collectContentPackProviders for providers only at that call, so a handler added later
        // would be missed.
        new GameObject("BepInEx_Manager").AddComponent<Rengar.Rengar>();
        Engine.EndFrame();
        ContentManager.LoadContentPacks();

        foreach (var survivor in ContentManager.survivorDefs)
        {
            var prefab = survivor.bodyPrefab.GetComponent<CharacterBody>();
            Console.WriteLine($"survivor \"{Text(survivor.cachedName)}\" (\"{Text(prefab.subtitleNameToken)}\") body {survivor.bodyPrefab.name} display {survivor.displayPrefab.name}");
            var skills = prefab.GetComponent<SkillLocator>();
            Console.WriteLine($"skills: primary {Text(skills.primary.skillDef.skillNameToken)}, secondary {Text(skills.secondary.skillDef.skillNameToken)}, " +
                $"utility {Text(skills.utility.skillDef.skillNameToken)}, special {Text(skills.special.skillDef.skillNameToken)}, passive {Text(skills.passiveSkill.skillNameToken)}");
            var model = prefab.GetComponent<ModelLocator>().modelTransform;
            Console.WriteLine("skins: " + string.Join(", ", model.GetComponent<ModelSkinController>().skins.Select(s => Text(s.nameToken))));
            var ruleSet = model.GetComponent<CharacterModel>().itemDisplayRuleSet;
            // FindDisplayRuleGroup reads the table that GenerateRuntimeValues builds, so each
            // printed rule set must have had that called after its groups were set.
            foreach (var group in ruleSet.keyAssetRuleGroups)
                foreach (var rule in ruleSet.FindDisplayRuleGroup(group.keyAsset).rules)
                    Console.WriteLine($"item display {group.keyAsset.name} shown as {(rule.followerPrefab ? rule.followerPrefab.name : "none")} on {rule.childName}");
            // Each crosshair child is cast to RectTransform and its width is printed, so every
            // child has to carry one.
            foreach (Transform image in prefab.crosshairPrefab.transform)
                Console.WriteLine($"crosshair {F(((RectTransform)image).sizeDelta.x)}");
        }
        foreach (var master in ContentManager.masterPrefabs)
            Console.WriteLine($"master {master.name} body {master.GetComponent<CharacterMaster>().bodyPrefab.name}");

        // The run plays as the first survivor the content load produced.
        StartRun(ContentManager.survivorDefs[0]);
        // All arguments form one command line; with none, lines are read from standard input until
        // it closes.
        var commands = args.Length > 0 ? new[] { string.Join(" ", args) } : ReadLines();
        foreach (var line in commands)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < words.Length; i++)
            {
                var command = words[i];
                bool takesNumber = command == "primary" || command == "wait" || command == "skin";
                // A number is read only after primary, wait and skin, from the next word, which is
                // then skipped; with no word after it the number is 0. For example, "primary 0.5
                // special" gives primary with 0.5 and then special.
                var number = takesNumber && i + 1 < words.Length ? float.Parse(words[++i], CultureInfo.InvariantCulture) : 0f;
                Console.WriteLine($"> {command}{(takesNumber ? " " + F(number) : "")}");
                Do(command, number);
                Report();
            }
        }
    }

    /// <summary>
    /// Yields lazily, so each typed line runs before the next one is read.
    /// </summary>
    static IEnumerable<string> ReadLines()
    {
        for (string line; (line = Console.ReadLine()) != null;) yield return line;
    }

    // What the game does when a run starts: its event, the masters, and the first stage.
    static void StartRun(SurvivorDef survivor)
    {
        // Run raises onRunStartGlobal from its Awake, and Stage does the same for its event, so
        // adding the component is what announces the start.
        new GameObject("Run").AddComponent<Run>();
        player = new GameObject("PlayerMaster").AddComponent<CharacterMaster>();
        player.bodyPrefab = survivor.bodyPrefab;
        // The enemy's master is a copy of the CommandoMonsterMaster asset, and its bodyPrefab is
        // what StartStage spawns as the enemy on each stage.
        monster = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/CharacterMasters/CommandoMonsterMaster")).GetComponent<CharacterMaster>();
        StartStage();
        // Records made during setup are marked as shown, so the first Report lists only the first
        // command's records.
        recordsShown = Records.All.Count;
    }

    // What the game does when a stage starts: its event, Rengar's body from its master, one enemy
    // ahead of it, and the HUD.
    static void StartStage()
    {
        new GameObject("Stage").AddComponent<Stage>();
        // Each stage gets a new body from the player master's prefab at the origin, with the enemy
        // 3 units ahead along z.
        body = UnityEngine.Object.Instantiate(player.bodyPrefab, Vector3.zero, Quaternion.identity).GetComponent<CharacterBody>();
        body.master = player;
        body.GetComponent<TeamComponent>().teamIndex = TeamIndex.Player;

        enemy = UnityEngine.Object.Instantiate(monster.bodyPrefab, new Vector3(0, 0, 3), Quaternion.identity).GetComponent<CharacterBody>();
        enemy.name = "Enemy";
        enemy.master = monster;
        enemy.GetComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
        enemy.baseArmor = 20;
        enemy.baseMaxHealth = 5000;
        // Stats are recomputed after the base values change, and health is then set to the new
        // maxHealth so the enemy starts at full health.
        enemy.RecalculateStats();
        enemy.GetComponent<HealthComponent>().health = enemy.maxHealth;

        hud = new GameObject("HUD").AddComponent<HUD>();
        Engine.Step();
    }

    /// <summary>
    /// down and justPressed take the same value, so a press reads as a fresh press and a release
    /// clears both; a skill number outside 1 to 4 changes nothing.
    /// </summary>
    static void Press(int skill, bool down)
    {
        var input = body.GetComponent<InputBankTest>();
        var state = new InputBankTest.ButtonState { down = down, justPressed = down };
        if (skill == 1) input.skill1 = state;
        if (skill == 2) input.skill2 = state;
        if (skill == 3) input.skill3 = state;
        if (skill == 4) input.skill4 = state;
    }

    static void Do(string command, float number)
    {
        // The skill number is the command's place in the list plus one, so utility gives 3 and any
        // other command gives 0 and falls through to the switch.
        int skill = Array.IndexOf(new[] { "primary", "secondary", "utility", "special" }, command) + 1;
        if (skill > 0)
        {
            Press(skill, true);
            Engine.Step();
            if (skill == 1)
            {
                body.GetComponent<InputBankTest>().skill1.justPressed = false;
                Engine.Run(number - Time.fixedDeltaTime);
            }
            // The release gets its own step so the skill sees the button go up.
            Press(skill, false);
            Engine.Step();
            return;
        }
        switch (command)
        {
            case "wait": Engine.Run(number); return;
            // Raises the boss-defeated event at once, with no boss in play.
            case "boss": new GameObject("BossGroup").AddComponent<BossGroup>().OnDefeatedServer(); break;
            case "stage":
                // The stage's bodies and HUD go with the old scene; the masters stay.
                foreach (var old in new Component[] { body, enemy, hud }) UnityEngine.Object.Destroy(old.gameObject);
                Engine.EndFrame();
                StartStage();
                return;
            // A second Run raises the run start event again and keeps the current masters, bodies
            // and stage.
            case "run": new GameObject("Run").AddComponent<Run>(); break;
            case "skin":
                var model = body.GetComponent<ModelLocator>().modelTransform;
                // The number is cut to an int, so skin 1.9 applies skin 1.
                model.GetComponent<ModelSkinController>().ApplySkin((int)number);
                var renderer = model.GetComponentInChildren<SkinnedMeshRenderer>();
                Console.WriteLine($"skin {number}: mesh {renderer.sharedMesh.name} texture {renderer.sharedMaterial.GetTexture("_MainTex").name}");
                break;
            // Unknown commands return before the step that boss, run and skin share below.
            default: Console.WriteLine("unknown command " + command); return;
        }
        Engine.Step();
    }

    static void Report()
    {
        // Prints only the entries past the counts left by the last Report, then moves the counts
        // to the current ends.
        foreach (var record in Records.All.Skip(recordsShown)) Console.WriteLine("  " + record);
        foreach (var message in Chat.log.Skip(chatShown)) Console.WriteLine("  chat: " + message);
        recordsShown = Records.All.Count;
        chatShown = Chat.log.Count;

        var skills = body.GetComponent<SkillLocator>();
        var ferocity = body.GetComponent<Rengar.FerocityController>();
        string Buffs(CharacterBody b) => string.Join(", ", b.activeBuffsList.Select(d => d.name).DefaultIfEmpty("none"));
        Console.WriteLine($"state: primary {Name(skills.primary.skillDef)}, secondary {Name(skills.secondary.skillDef)}, utility {Name(skills.utility.skillDef)}, special {Name(skills.special.skillDef)}");
        Console.WriteLine("  machines " + string.Join(", ", body.GetComponents<EntityStateMachine>().Select(m => m.customName + " " + m.state.GetType().Name)));
        Console.WriteLine($"  ferocity {F(ferocity.ferocityBarValue)} trophies {F(ferocity.trophyStackValue)}");
        Console.WriteLine($"  rengar buffs {Buffs(body)}; cloaked {body.hasCloakBuff}; position {body.transform.position}; velocity {body.GetComponent<CharacterMotor>().velocity}; move speed {F(body.moveSpeed)}; attack speed {F(body.attackSpeed)}");
        Console.WriteLine($"  enemy health {F(enemy.GetComponent<HealthComponent>().health)}/{F(enemy.maxHealth)}; debuffs {Buffs(enemy)}");
        foreach (Transform child in hud.mainContainer.transform)
        {
            var image = child.GetComponent<Image>();
            var colour = image.material ? image.material.GetColor("_Color").ToString() : "no material";
            // The cast to Vector2 drops z from the child's local position.
            Console.WriteLine($"  hud {child.name} sprite {image.sprite.name} {colour} size {((RectTransform)child).sizeDelta} at {(Vector2)child.localPosition}");
        }
    }
}
