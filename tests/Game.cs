/*
 * Starts Example.dll under dotnet in a fresh temporary folder with the commands as arguments,
 * closes its input and keeps all it printed. The output is cut into the start lines before the
 * first "> " prompt and one trimmed block per command. Static helpers pull regex groups, numbers,
 * hits and skill slots out of a block. Run can be called again on the same Game, so a config file
 * written by one run is read by the next.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tests
{
    /// <summary>Runs the example, the host's part, in a folder of its own and reads what it
    /// prints: the lines before the first command, then a block per command.</summary>
    public class Game
    {
        /// <summary>
        /// Each Game gets its own folder, so config files from separate tests don't mix.
        /// </summary>
        public readonly string Folder = Directory.CreateTempSubdirectory("rengar").FullName;
        public string Output;

        public string ConfigPath => Path.Combine(Folder, "BepInEx", "config", "com.Garterio.Rengar.cfg");

        public static Game Play(string commands) => new Game().Run(commands);

        public Game Run(string commands)
        {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Folder, RedirectStandardOutput = true, RedirectStandardInput = true };
            start.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, "Example.dll"));
            // Each space-separated word, numbers such as 1.8 included, becomes its own argument.
            foreach (var word in commands.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)) start.ArgumentList.Add(word);
            using var process = Process.Start(start);
            // Closing standard input first means the process reads end of input instead of waiting
            // for more.
            process.StandardInput.Close();
            Output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // A non-zero exit code fails the test before any output is checked.
            Xunit.Assert.Equal(0, process.ExitCode);
            return this;
        }

        public string[] Start => Output.Split('\n').TakeWhile(l => !l.StartsWith("> ")).ToArray();

        /// <summary>
        /// Splitting on "\n&gt; " and skipping the first piece drops the start lines, so list index
        /// i is the i-th command's block.
        /// </summary>
        public List<string[]> Blocks => Output.Split("\n> ").Skip(1).Select(b => b.Split('\n').Select(l => l.Trim()).ToArray()).ToList();

        public string[] Block(int i) => Blocks[i];

        /// <summary>
        /// Returns group 1 of the first matching line, and throws if no line matches.
        /// </summary>
        public static string Value(string[] block, string pattern) => block.Select(l => Regex.Match(l, pattern)).First(m => m.Success).Groups[1].Value;

        /// <summary>
        /// Drops a trailing ';' separator and parses with the invariant culture, so "9.8" reads the
        /// same on any locale.
        /// </summary>
        public static float Number(string[] block, string pattern) => float.Parse(Value(block, pattern).TrimEnd(';'), CultureInfo.InvariantCulture);

        /// <summary>Each hit in the block: the damage given, its type and the health lost.</summary>
        public static List<(float damage, bool crit, string type, float lost)> Hits(string[] block) => block
            .Select(l => Regex.Match(l, @"^damage (\S+) crit (\S+) (.+) lost (\S+) \(Enemy\)"))
            .Where(m => m.Success)
            .Select(m => (float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), m.Groups[2].Value == "True", m.Groups[3].Value,
                float.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture)))
            .ToList();

        /// <summary>
        /// Matches a skill id followed by its quoted name, e.g. SavageryEmp "Savagery Empowered".
        /// </summary>
        public static string Slot(string[] block, string slot) => Value(block, slot + @" (\w+ ""[^""]*"")");
    }
}
