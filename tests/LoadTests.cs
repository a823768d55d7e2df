/*
 * Checks the start-up lines of a run with no commands: survivor, master, skill and skin lists,
 * item displays and crosshair size. One test instead creates the plug-in component in this process
 * and reads the buff, projectile, effect and sound registries after one engine frame. The others
 * round-trip the Tear combo step through a network writer and reader. They also check that the
 * config file is written with defaults and that edited values take effect on a second run in the
 * same folder, and that skins set their mesh and texture.
 */
using System.IO;
using System.Linq;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    // Jobs 1, 10, 11 and 12: the plug-in loads, Rengar is a survivor, and the settings come from
    // the config file.
    public class LoadTests
    {
        [Fact]
        public void LoadOffersRengarWithBodyDisplayMasterSkillsSkinsAndItemDisplays()
        {
            // An empty command string yields only the start lines and no blocks.
            var start = Game.Play("").Start;
            Assert.Contains("survivor \"Rengar\" (\"Rengar, the Pridestalker\") body RengarBody display RengarDisplay", start);
            Assert.Contains("master RengarMaster body RengarBody", start);
            Assert.Contains("skills: primary Rip and Tear, secondary Savagery, utility Bola Strike, special Thrill of the Hunt, passive Unseen Predator", start);
            Assert.Contains("skins: Default, Headhunter, Night Hunter, SSW, Pretty Kitty, Guardian of the Sands, Mecha", start);
            Assert.Contains("item display GoldGat shown as DisplayGoldGat on MuzzleClaw", start);
            Assert.Contains("item display Jetpack shown as DisplayBugWings on MuzzleClaw", start);
            Assert.Contains("crosshair 40", start);
        }

        // The one test that loads the plug-in in this process, as the example does.
        [Fact]
        public void AwakeRegistersBuffsProjectilesWithTheirEffectsAndEffects()
        {
            // The registries are read only after EndFrame has run once following AddComponent.
            new GameObject("BepInEx_Manager").AddComponent<Rengar.Rengar>();
            Engine.EndFrame();
            Assert.Equal(new[] { "Thrill of the Hunt", "Savagery Empowered" }, BuffAPI.BuffDefs.Select(b => b.name));
            Assert.Equal(new[] { "BolaStrikeProjectile", "BolaStrikeProjectile2" }, ProjectileAPI.Projectiles.Select(p => p.name));
            Assert.Equal(new[] { "Sling", "SlingEmp" }, ProjectileAPI.Projectiles.Select(p => p.GetComponent<ProjectileController>().ghostPrefab.name));
            Assert.All(ProjectileAPI.Projectiles, p => Assert.Equal("Net", p.GetComponent<ProjectileImpactExplosion>().impactEffect.name));
            // Only the first projectile is checked for having no stick-on-impact component.
            Assert.Null(ProjectileAPI.Projectiles[0].GetComponent<ProjectileStickOnImpact>());
            Assert.Equal(12, EffectAPI.Effects.Count);
            Assert.Single(SoundAPI.SoundBanks);
        }

        [Fact]
        public void TearComboStepSurvivesSerialisation()
        {
            var writer = new NetworkWriter();
            new Rengar.Tear { comboState = Rengar.Tear.ComboState.Attack3 }.OnSerialize(writer);
            // The copy starts as a fresh Tear, so a match shows the step was written and read
            // back.
            var copy = new Rengar.Tear();
            copy.OnDeserialize(new NetworkReader(writer.ToArray()));
            Assert.Equal(Rengar.Tear.ComboState.Attack3, copy.comboState);
        }

        [Fact]
        public void SettingsAreWrittenWithDefaultsAndReadBack()
        {
            // "wait 0" produces one block, where the HUD lines are printed.
            var game = Game.Play("wait 0");
            var config = File.ReadAllText(game.ConfigPath);
            Assert.Contains("[Crosshair Size]", config);
            Assert.Contains("Size = 40", config);
            Assert.Contains("Size = 300", config);
            Assert.Contains("Position = -684, -217", config);
            Assert.All(game.Block(0).Where(l => l.StartsWith("hud ")), l => Assert.EndsWith("size (300, 300) at (-684, -217)", l));

            // Run reuses this folder, so the edited file is what the second run reads.
            File.WriteAllText(game.ConfigPath, config.Replace("Size = 40", "Size = 64").Replace("Size = 300", "Size = 200").Replace("-684, -217", "10, 20"));
            game.Run("wait 0");
            Assert.Contains("crosshair 64", game.Start);
            var images = game.Block(0).Where(l => l.StartsWith("hud ")).ToList();
            // Eight images: the ferocity bar image, four trophy images and three ferocity
            // segments.
            Assert.Equal(8, images.Count);
            Assert.All(images, l => Assert.EndsWith("size (200, 200) at (10, 20)", l));
        }

        [Fact]
        public void SkinsPutTheirMeshAndTextureOnTheModel()
        {
            // Each skin command prints its mesh and texture, and index 0 gives the default pair.
            var output = Game.Play("skin 1 skin 6 skin 0").Output;
            Assert.Contains("skin 1: mesh skin01 texture headhuntermat", output);
            Assert.Contains("skin 6: mesh skin06 texture mechamat", output);
            Assert.Contains("skin 0: mesh RengarMesh texture mat", output);
        }
    }
}
