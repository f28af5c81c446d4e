/*
 * Gives each test its own empty folder under program-tests in the system temp directory.
 */
using System;
using System.IO;

namespace Program.Tests
{
    /// <summary>A new empty folder for one test.</summary>
    public static class TestDir
    {
        public static string New()
        {
            // A GUID in "N" form keeps every folder name unique.
            string dir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
