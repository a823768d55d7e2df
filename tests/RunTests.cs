/*
 * Plays short command scripts against the base skills and checks, block by block, the hits, swing
 * effects, debuffs, ferocity, skill slots and HUD images. Block i is the output of the i-th
 * command, so a stab followed by a wait puts its results in even blocks and the wait's in odd
 * ones.
 */
using System.Linq;
using Xunit;
using static Tests.Game;

namespace Tests
{
    // Jobs 2, 3, 4 and 8: Rip and Tear, Savagery, Bola Strike, the ferocity swap and the HUD.
    // Rengar's damage is 12; hits before armour are the damage given.
    public class RunTests
    {
        [Fact]
        public void HoldingPrimaryChainsFourSwingsAndTheFourthBleeds()
        {
            // Holding for 1.8 gives four swings, while 0.3 in the next test gives one.
            var game = Play("primary 1.8 wait 1");
            // Bleed ticks are printed as DoT hits and are left out of the swing list.
            var swings = Hits(game.Block(0)).Where(h => h.type != "DoT").ToList();
            // With damage 12 the swings are 1.7 × 12 = 20.4 and 2 × 12 = 24.
            Assert.Equal(new[] { 20.4f, 20.4f, 24f, 24f }, swings.Select(h => h.damage));
            Assert.Equal(new[] { "Generic", "Generic", "Generic", "BleedOnHit" }, swings.Select(h => h.type));
            Assert.Equal(new[] { "SwingLeft", "SwingRight", "SwingMiddle", "SwingStraight" },
                game.Block(0).Where(l => l.StartsWith("effect Swing")).Select(l => l.Split(' ')[1]));
            Assert.Contains("Bleeding", Value(game.Block(0), "debuffs (.*)"));
            // The bleed keeps ticking into the following wait block.
            Assert.Contains(Hits(game.Block(1)), h => h.type == "DoT");
            Assert.Contains("Weapon Idle", Value(game.Block(1), "machines (.*)"));
        }

        [Fact]
        public void ReleasingPrimaryEarlySwingsOnce()
        {
            var game = Play("primary 0.3 wait 1");
            Assert.Single(game.Blocks.SelectMany(Hits));
            Assert.Contains("Weapon Idle", Value(game.Block(1), "machines (.*)"));
        }

        [Fact]
        public void SavageryStabsAddFerocityAndTheThirdSwapsToEmpoweredSkills()
        {
            var game = Play("secondary wait 9 secondary wait 9 secondary wait 1");
            // Each stab deals 2.5 × 12 = 30.
            Assert.Equal(new[] { 30f, 30f, 30f }, game.Blocks.SelectMany(Hits).Select(h => h.damage));
            // Blocks 0, 2 and 4 are the three stabs.
            Assert.Equal(new[] { 1f, 2f, 3f }, new[] { 0, 2, 4 }.Select(i => Number(game.Block(i), @"ferocity (\S+)")));
            // Block 1 shows the first stab moved Rengar 0.5 along z.
            Assert.Equal("(0, 0, 0.5)", Value(game.Block(1), @"position (\([^)]*\))"));
            // The third stab's own block still shows the base skill, and the swap shows in block
            // 5.
            Assert.StartsWith("Savagery ", Slot(game.Block(4), "secondary"));
            Assert.StartsWith("SavageryEmp ", Slot(game.Block(5), "secondary"));
            Assert.StartsWith("BolaStrikeEmp ", Slot(game.Block(5), "utility"));
            Assert.Contains("sound 2372100903", game.Block(5));
        }

        [Fact]
        public void SavageryIsNotCastAgainDuringItsCooldown()
        {
            // Blocks are secondary (0), secondary (1), wait 7 (2), secondary (3), wait 2 (4) and
            // secondary (5). The presses at 0 s and 7 s fall in the cooldown, and the one after 9
            // s casts, bringing ferocity to 2.
            var game = Play("secondary secondary wait 7 secondary wait 2 secondary");
            Assert.Single(Hits(game.Block(0)));
            Assert.Empty(Hits(game.Block(1)));
            Assert.Empty(Hits(game.Block(3)));
            Assert.Single(Hits(game.Block(5)));
            Assert.Equal(2f, Number(game.Block(5), @"ferocity (\S+)"));
        }

        [Fact]
        public void BolaStrikeSlowsTheFirstEnemyHitAndTheThirdSwapsToEmpoweredSkills()
        {
            var game = Play("utility wait 5 utility wait 5 utility wait 1");
            foreach (var i in new[] { 0, 2, 4 })
            {
                Assert.Contains("projectile BolaStrikeProjectile ghost Sling", game.Block(i));
                Assert.Contains(game.Block(i), l => l.StartsWith("effect Net at"));
                // Each throw deals 3 × 12 = 36.
                Assert.Equal((36f, "SlowOnHit"), Hits(game.Block(i)).Select(h => (h.damage, h.type)).Single());
                Assert.Contains("Slow50", Value(game.Block(i), "debuffs (.*)"));
                // i / 2 + 1 maps blocks 0, 2 and 4 to ferocity 1, 2 and 3.
                Assert.Equal(i / 2 + 1f, Number(game.Block(i), @"ferocity (\S+)"));
            }
            Assert.StartsWith("SavageryEmp ", Slot(game.Block(5), "secondary"));
            Assert.StartsWith("BolaStrikeEmp ", Slot(game.Block(5), "utility"));
        }

        [Fact]
        public void HudLightsOneSegmentPerFerocityAndNoTrophyImage()
        {
            // Block 2 is the second stab, with ferocity 2.
            var game = Play("secondary wait 9 secondary");
            var images = game.Block(2).Where(l => l.StartsWith("hud ")).ToList();
            Assert.Equal(new[] { "RengarFerocityBarImage", "RengarTrophyBarImage1", "RengarTrophyBarImage2", "RengarTrophyBarImage3",
                "RengarTrophyBarImage4", "FerocityBar1", "FerocityBar2", "FerocityBar3" }, images.Select(l => l.Split(' ')[1]));
            const string white = "RGBA(1.000, 1.000, 1.000, 1.000)", clear = "RGBA(0.000, 0.000, 0.000, 0.000)";
            // The three segments after the five fixed images: two ferocity light two of them
            // white.
            Assert.Equal(new[] { true, true, false }, images.Skip(5).Select(l => l.Contains(white)));
            // With no bosses killed all four trophy images are clear.
            Assert.All(images.Skip(1).Take(4), l => Assert.Contains(clear, l));
            Assert.All(images, l => Assert.EndsWith("size (300, 300) at (-684, -217)", l));
        }
    }
}
