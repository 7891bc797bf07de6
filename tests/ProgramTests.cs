/*
 * xUnit tests that start a Python script on port 8766, point STEAM_API_URL at it, then run the
 * SteamApiApp entry point in-process with console input and output redirected. They check the
 * printed game listing and the retry after a refused key.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

namespace SteamApiApp.Tests
{
    public class ProgramTests
    {
        private const string _details = "76561198000000001\n0123456789ABCDEF0123456789ABCDEF\n";

        private static readonly string _listing = string.Join(Environment.NewLine,
            "Alpha Quest: Hours: 20", "Beta Racer: Hours: 3", "Beta Racer: Hours: 1", "Gamma Puzzle: Hours: 0");

        // Runs the program's entry point against the stand-in API, typing the given input.
        private static string Run(string input)
        {
            var script = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/steam_api.py");
            var stub = Process.Start(new ProcessStartInfo("python3", script + " 8766") { RedirectStandardOutput = true });
            try
            {
                // Blocks until the script writes its first line, so the program does not start
                // before then.
                stub.StandardOutput.ReadLine();
                Environment.SetEnvironmentVariable("STEAM_API_URL", "http://127.0.0.1:8766");
                var output = new StringWriter();
                Console.SetIn(new StringReader(input));
                Console.SetOut(output);
                // The entry point takes a single string array, so the empty array is wrapped in an
                // object array.
                Assembly.Load("SteamApiApp").EntryPoint.Invoke(null, new object[] { new string[0] });
                return output.ToString();
            }
            finally
            {
                // Runs even if the program throws, so port 8766 is released for the next test.
                stub.Kill();
                stub.WaitForExit();
            }
        }

        [Fact]
        public void ListsOwnedGamesByWholeHoursMostFirst()
        {
            // The expected listing runs from most hours to fewest, keeps both "Beta Racer" lines,
            // and includes zero hours.
            Assert.Contains(_listing, Run(_details));

            var rule = "////////////////////////////////////" + Environment.NewLine;
            // A different SteamID must print two rule lines back to back, with nothing between
            // them.
            Assert.Contains(rule + rule, Run("76561198000000002\n0123456789ABCDEF0123456789ABCDEF\n"));
        }

        [Fact]
        public void RefusedKeyShowsIncorrectDetailsAndAsksAgain()
        {
            var output = Run("76561198000000001\nWRONGKEY\n" + _details);

            // The error must be followed directly by a fresh SteamID prompt, and the valid details
            // typed next still produce the listing.
            Assert.Contains("Incorrect Details" + Environment.NewLine + "Enter your SteamID:", output);
            Assert.Contains(_listing, output);
        }
    }
}
