/*
 * Uses boss commands to add trophies, then checks the chat rank announcements, the lit trophy
 * images and how each rank changes later skill output. A last test checks that a stage command
 * clears ferocity but keeps trophies, and a run command clears the trophies.
 */
using System.Linq;
using Xunit;
using static Tests.Game;

namespace Tests
{
    // Job 9: trophies from bosses, their rank effects, and what a new stage or run clears.
    public class TrophyTests
    {
        /// <summary>
        /// Bosses(3) gives "boss boss boss ", one command per trophy.
        /// </summary>
        static string Bosses(int n) => string.Concat(Enumerable.Repeat("boss ", n));

        [Fact]
        public void EachBossAddsOneTrophyAndRanksAreAnnouncedAtOneThreeSixAndTen()
        {
            var game = Play(Bosses(10));
            Assert.Equal(new[] { "Rengar reached Trophy Rank 1!", "Rengar reached Trophy Rank 2!", "Rengar reached Trophy Rank 3!", "Rengar reached Trophy Rank 4!" },
                game.Output.Split('\n').Where(l => l.Contains("chat: ")).Select(l => l.Split("chat: ")[1].Trim()));
            // Block 5 is the sixth boss, where rank 3 is announced.
            Assert.Contains("chat: Rengar reached Trophy Rank 3!", game.Block(5));
            Assert.Equal(10f, Number(game.Block(9), @"trophies (\S+)"));
            int Lit(string[] block) => block.Count(l => l.StartsWith("hud RengarTrophyBarImage") && l.Contains("RGBA(1.000"));
            // The lit counts step up at the 1st, 3rd, 6th and 10th boss.
            Assert.Equal(new[] { 1, 1, 2, 2, 2, 3, 3, 3, 3, 4 }, game.Blocks.Select(Lit));
        }

        [Fact]
        public void TrophyRanksStrengthenTheHuntAndTheEmpoweredSkills()
        {
            // One boss gives rank 1, and the last block is the empowered stab, which at rank 0
            // showed no CloakSpeed.
            var rank1 = Play("boss secondary wait 9 secondary wait 9 secondary wait 1 secondary").Blocks.Last();
            Assert.Contains("CloakSpeed", Value(rank1, "rengar buffs ([^;]*)"));
            Assert.Equal(9.8f, Number(rank1, @"move speed (\S+)"));

            var rank2 = Play(Bosses(3) + "special wait 5").Blocks.Last();
            // The lunge velocity is 70 at rank 2, against 40 at rank 0.
            Assert.Equal("(0, 0, 70)", Value(rank2, @"velocity (\([^)]*\))"));

            // Blocks 0 to 5 are bosses, 6 is special, 7 is wait 9 and 8 is wait 1.1, so the cloak
            // holds past 9 s and ends by 10.1 s.
            var rank3 = Play(Bosses(6) + "special wait 9 wait 1.1").Blocks;
            Assert.Equal("Cloak, Thrill of the Hunt", Value(rank3[7], "rengar buffs ([^;]*)"));
            Assert.Equal("none", Value(rank3[8], "rengar buffs ([^;]*)"));

            var rank4 = Play(Bosses(10) + "special").Blocks.Last();
            // 12.6 is 1.8 × 7, against 9.8 at lower ranks.
            Assert.Equal(12.6f, Number(rank4, @"move speed (\S+)"));
        }

        [Fact]
        public void NewStageClearsFerocityAndNewRunClearsTrophies()
        {
            // A new stage spawns a new body and HUD; the trophies stay with the master.
            var game = Play("boss secondary wait 9 secondary stage boss run");
            var stage = game.Block(4);
            Assert.Equal(0f, Number(stage, @"ferocity (\S+)"));
            Assert.All(stage.Where(l => l.StartsWith("hud FerocityBar")), l => Assert.Contains("RGBA(0.000, 0.000, 0.000, 0.000)", l));
            Assert.Equal(1f, Number(stage, @"trophies (\S+)"));
            // The new HUD still has all eight images.
            Assert.Equal(8, stage.Count(l => l.StartsWith("hud ")));
            Assert.Contains(stage, l => l.StartsWith("hud RengarTrophyBarImage1") && l.Contains("RGBA(1.000"));
            Assert.Equal(2f, Number(game.Block(5), @"trophies (\S+)"));
            // The run command takes trophies from 2 back to 0.
            Assert.Equal(0f, Number(game.Block(6), @"trophies (\S+)"));
            Assert.All(game.Block(6).Where(l => l.StartsWith("hud RengarTrophy")), l => Assert.Contains("RGBA(0.000, 0.000, 0.000, 0.000)", l));
        }
    }
}
