/*
 * Runs the game process with command scripts that first build three ferocity through stabs or bola
 * throws, then checks the output blocks of the empowered casts and of Thrill of the Hunt. Block i
 * is the output of the i-th command, so block 6 of ThreeStabs plus "secondary wait 5" is the
 * fourth, empowered stab and block 7 is the wait after it. Hits, buff lists, numbers and skill
 * slots are read from those blocks through the Game helpers.
 */
using System.Linq;
using Xunit;
using static Tests.Game;

namespace Tests
{
    // Jobs 5, 6 and 7: the empowered skills, Thrill of the Hunt, and the stat hook.
    public class EmpoweredTests
    {
        /// <summary>
        /// Six commands give blocks 0 to 5. The waits of 9 let each stab cast instead of falling in
        /// the cooldown, and the last wait 1 gives block 5, where the swap to empowered skills
        /// shows.
        /// </summary>
        const string ThreeStabs = "secondary wait 9 secondary wait 9 secondary wait 1 ";
        /// <summary>
        /// Same six-block shape with Bola Strike, with waits of 5 between throws.
        /// </summary>
        const string ThreeThrows = "utility wait 5 utility wait 5 utility wait 1 ";

        [Fact]
        public void SavageryEmpoweredSpendsFerocityAndGivesAttackSpeedForFiveSeconds()
        {
            // Block 6 is the empowered stab and block 7 is the wait 5 after it, so the attack
            // speed buff must be gone by the end of that wait.
            var game = Play(ThreeStabs + "secondary wait 5");
            var cast = game.Block(6);
            Assert.Equal((36f, "Generic"), Hits(cast).Select(h => (h.damage, h.type)).Single());
            Assert.Equal(0f, Number(cast, @"ferocity (\S+)"));
            Assert.Contains("Savagery Empowered", Value(cast, "rengar buffs ([^;]*)"));
            // Attack speed is 1.4 while the buff holds and 1 again in block 7.
            Assert.Equal(1.4f, Number(cast, @"attack speed (\S+)"));
            Assert.DoesNotContain("CloakSpeed", Value(cast, "rengar buffs ([^;]*)"));
            var after = game.Block(7);
            Assert.Equal(1f, Number(after, @"attack speed (\S+)"));
            // After the empowered cast the slots hold the base skills again.
            Assert.Equal("Savagery \"Savagery\"", Slot(after, "secondary"));
            Assert.Equal("BolaStrike \"Bola Strike\"", Slot(after, "utility"));
        }

        [Fact]
        public void BolaStrikeEmpoweredStunsForFiveTimesDamageAndPutsBackTheBaseSkills()
        {
            // Block 6 is the fourth throw, which fires the second projectile with the SlingEmp
            // ghost.
            var game = Play(ThreeThrows + "utility wait 1");
            var cast = game.Block(6);
            Assert.Contains("projectile BolaStrikeProjectile2 ghost SlingEmp", cast);
            // With damage 12, five times damage is 5 × 12 = 60.
            Assert.Equal((60f, "Stun1s"), Hits(cast).Select(h => (h.damage, h.type)).Single());
            Assert.Contains("Stunned", Value(cast, "debuffs (.*)"));
            Assert.Equal(0f, Number(cast, @"ferocity (\S+)"));
            Assert.Equal("Savagery \"Savagery\"", Slot(game.Block(7), "secondary"));
            Assert.Equal("BolaStrike \"Bola Strike\"", Slot(game.Block(7), "utility"));
        }

        [Fact]
        public void SavageryEmpowersAgainAfterAnEmpoweredBolaStrike()
        {
            // The empowered throw spends ferocity to 0, and the three stabs after the wait 9 raise
            // it back to 3, so the swap happens a second time.
            var game = Play(ThreeThrows + "utility wait 9 " + ThreeStabs);
            var last = game.Blocks.Last();
            Assert.Equal(3f, Number(last, @"ferocity (\S+)"));
            Assert.Equal("SavageryEmp \"Savagery Empowered\"", Slot(last, "secondary"));
            Assert.Equal("BolaStrikeEmp \"Bola Strike Empowered\"", Slot(last, "utility"));
        }

        [Fact]
        public void AStabWhileTheThirdBolaFliesStillSwapsAndTheEmpoweredStabSwapsBack()
        {
            // Blocks run 0 to 8. Block 5 is a stab issued while the third bola is still in flight,
            // and block 6 shows ferocity 4 from three bolas plus that stab. Block 7 is the
            // empowered stab, and block 8 shows the base skills back.
            var game = Play("utility wait 5 utility wait 5 utility secondary wait 1 secondary wait 1");
            Assert.Equal(4f, Number(game.Block(6), @"ferocity (\S+)"));
            Assert.Equal("SavageryEmp \"Savagery Empowered\"", Slot(game.Block(6), "secondary"));
            Assert.Equal("Savagery \"Savagery\"", Slot(game.Block(8), "secondary"));
            Assert.Equal("BolaStrike \"Bola Strike\"", Slot(game.Block(8), "utility"));
        }

        [Fact]
        public void HuntCloaksMarksTheEnemyThenLungesWithAnArmourIgnoringStrike()
        {
            // Blocks are special (0), wait 5 (1) and wait 0.1 (2).
            var game = Play("special wait 5 wait 0.1");
            var cast = game.Block(0);
            Assert.Equal("Cloak, Thrill of the Hunt", Value(cast, "rengar buffs ([^;]*)"));
            Assert.Equal("True", Value(cast, @"cloaked (\w+)"));
            // 9.8 against the 7 shown once the hunt ends is a factor of 1.4.
            Assert.Equal(9.8f, Number(cast, @"move speed (\S+)"));
            Assert.Contains("effect EyeOverlay at (0, 0.5, 3)", cast);
            Assert.Empty(Hits(cast));

            var end = game.Block(1);
            var strike = Hits(end).Single();
            Assert.Equal((48f, "BypassArmor"), (strike.damage, strike.type));
            // The health lost is twice the damage on a crit, so either roll passes.
            Assert.Equal(strike.crit ? 96f : 48f, strike.lost);
            Assert.Equal("(0, 0, 40)", Value(end, @"velocity (\([^)]*\))"));
            Assert.Contains("destroyed EyeOverlay", end);
            Assert.Contains("sound stopped 2898775462", end);
            Assert.Equal("none", Value(end, "rengar buffs ([^;]*)"));
            Assert.Equal(7f, Number(end, @"move speed (\S+)"));
            // The 0.1 s wait at the lunge velocity of 40 gives 40 × 0.1 = 4 along z.
            Assert.Equal("(0, 0, 4)", Value(game.Block(2), @"position (\([^)]*\))"));
        }
    }
}
