/*
 * Builds a small folder tree with an exclusion list in a temporary directory, runs the built
 * updater on it as a child process, and checks the updates.xml it writes: success message, version
 * sign, non-excluded files, sequential ids and dates.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace FennoTra.Tests {
    public class ProgramTests {
        [Fact]
        public void WritesUpdatesXmlForNotExcludedFolders() {
            string root = Directory.CreateTempSubdirectory().FullName;
            foreach (string dir in new[] { "system/a/b", "system/cache", "system/update" }) {
                Directory.CreateDirectory(Path.Combine(root, dir));
            }
            foreach (string file in new[] { "system/top.php", "system/a/one.php", "system/a/b/two.php", "system/cache/old.php" }) {
                File.WriteAllText(Path.Combine(root, file), file);
            }
            // The name matches the system/cache folder, and the trailing empty lines must not
            // exclude anything else.
            File.WriteAllText(Path.Combine(root, "exclude.txt"), "cache\n\n");

            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = root, RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "CMF2CMS.Updater.dll"));
            start.ArgumentList.Add(".");
            using Process process = Process.Start(start);
            // Closing the redirected input makes any read by the program hit end of stream instead
            // of waiting.
            process.StandardInput.Close();
            // Reading all output before WaitForExit keeps a full pipe buffer from blocking the
            // child.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            Assert.Contains("Файл обновлений записан", output);
            XElement update = XElement.Load(Path.Combine(root, "system/update/updates.xml"));
            Assert.Equal("0.1", update.Element("UpdateSign").Attribute("version").Value);
            var files = update.Element("Files").Elements("File").ToList();
            // Names are sorted ordinally, so only their set is checked, while ids are checked in
            // document order.
            Assert.Equal(new[] { "/system/a/b/two.php", "/system/a/one.php", "/system/top.php" }, files.Select(f => f.Attribute("name").Value).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(new[] { "1", "2", "3" }, files.Select(f => f.Attribute("id").Value));
            XElement one = files.Single(f => f.Attribute("name").Value == "/system/a/one.php");
            Assert.Equal(File.GetLastWriteTime(Path.Combine(root, "system/a/one.php")).ToString(), one.Attribute("date").Value);
        }
    }
}
