/*
 * Integration tests that run a node script from the repository root as a MongoDB server on
 * localhost:27017, run each console program as a separate dotnet process, then read the
 * collections back through the driver to check what was stored. The constructor waits until the
 * server prints a line containing "listening", and Dispose stops it after the test. Run reads
 * output line by line until every expected fragment has appeared, then presses Enter so the
 * program can finish. Parallel test execution is disabled because every test uses the same port.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    // Each test starts its own stand-in (stubs/mongod.js), so it begins on an empty database.
    public class ProgramTests : IDisposable
    {
        private readonly Process mongod;

        public ProgramTests()
        {
            // The working folder is five levels above the test build output, which is where
            // stubs/mongod.js is resolved.
            mongod = Start("node", "stubs/mongod.js", Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../..")));
            // Only the first output line is checked, and Read throws if no line arrives within 30
            // seconds.
            Assert.Contains("listening", Read(mongod));
        }

        public void Dispose()
        {
            mongod.Kill();
            // Waiting for exit frees the port before the next test starts its own server.
            mongod.WaitForExit();
        }

        private static Process Start(string file, string arguments, string folder) => Process.Start(new ProcessStartInfo(file, arguments)
        {
            WorkingDirectory = folder,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        });

        private static string Read(Process process) =>
            process.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(30)).Result ?? throw new InvalidOperationException("the process ended");

        // Runs a program as a user does and sends Enter once all the expected text has been printed.
        private static void Run(string program, params string[] expected)
        {
            using var process = Start("dotnet", program + ".dll", AppContext.BaseDirectory);
            var output = "";
            // Lines are rejoined with newlines so that fragments such as "Marko 23\n" match only
            // complete lines. If the program exits early, Read throws instead of looping forever.
            while (!expected.All(output.Contains))
            {
                output += Read(process) + "\n";
            }
            process.StandardInput.WriteLine();
            // The test fails if the program is still running 30 seconds after Enter.
            Assert.True(process.WaitForExit(30000));
        }

        private static List<BsonDocument> Stored(string database, string collection) =>
            new MongoClient("mongodb://localhost:27017").GetDatabase(database).GetCollection<BsonDocument>(collection)
                .Find(FilterDefinition<BsonDocument>.Empty).ToList();

        private static string[] Students() =>
            Stored("school", "student").Select(s => $"{s["FirstName"]} {s["LastName"]} {s["Age"]}").ToArray();

        [Fact]
        public void MongoDbSchoolPrintsMarkoAndRenamesIvo()
        {
            Run("MongoDbSchool", "\"FirstName\" : \"Marko\", \"LastName\" : \"Horvat\", \"Age\" : 23", "Marko Horvat\n", "Marko 23\n");
            Assert.Equal(new[] { "Marko Horvat 23", "Ante Ivić 55" }, Students());
        }

        [Fact]
        public void MongoDbTestInsertsAndPrintsThePost()
        {
            Run("MongoDbTest", "\"title\" : \"Spajanje iz c# na MongoDb\"", "\"author\" : \"Perić\"");
            var post = Assert.Single(Stored("mydb", "post"));
            Assert.Equal(("Spajanje iz c# na MongoDb", "Perić"), (post["title"].AsString, post["author"].AsString));
            Assert.Equal(new BsonArray { "MongoDb", "C#" }, post["tags"]);
        }

        [Fact]
        public void Vjeba01UpdatesPrintsAndDeletesMarko()
        {
            Run("Vjeba_01", "Marko Marković 23\n", "Ante Ivić 55\n", "\"FirstName\" : \"Marko\", \"LastName\" : \"Marković\"");
            Assert.Equal(new[] { "Ante Ivić 55", "Ana Anić 19" }, Students());
        }
    }
}
