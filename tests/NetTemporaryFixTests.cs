/*
 * Runs NetTemporaryFix.exe under mono in a fresh temporary folder and checks the files it copies
 * and the HKLM registry values it removes. Each test lays out source files under run/Files with
 * Put, creates target folders with Folder, writes registry values with Set, then calls Run and
 * checks the console output and the folders' contents. Dispose removes every value recorded by
 * Set, deletes keys left empty, and deletes the temporary folder.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class NetTemporaryFixTests : IDisposable
    {
        /// <summary>
        /// Value names under this key are file paths; the ACC test relies on names ending in "Sage
        /// Asystent.exe".
        /// </summary>
        private const string SharedDLLs = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\SharedDLLs";
        private const string Global = @"SOFTWARE\Classes\Installer\Assemblies\Global";

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own random folder; the
        /// trailing "/" lets paths be joined by concatenation.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
        /// <summary>
        /// Key and value name pairs written by Set, for Dispose to remove.
        /// </summary>
        private readonly List<string[]> values = new List<string[]>();

        [Fact]
        public void CopiesCommonAndInstalledVersionFilesIntoProgramFolders()
        {
            Put("run/Files/EXE/Common/common.dll");
            Put("run/Files/EXE/23.0.1.0/v23.dll");
            Put("run/Files/EXE/22.0.2.0/v22.dll");
            // Neither install is 22.10, so these files are expected nowhere.
            Put("run/Files/EXE/22.10.2.0/v2210.dll");
            var sage50c = Folder("sage50c");
            var erp = Folder("erp");
            Set(@"SOFTWARE\WOW6432Node\Sage\Sage50c\23.0\F50", "InstallDir", sage50c);
            // Two Sage50c versions point to the same folder, yet only the 23.0 files are expected
            // there.
            Set(@"SOFTWARE\WOW6432Node\Sage\Sage50c\22.0\ST50", "InstallDir", sage50c);
            Set(@"SOFTWARE\WOW6432Node\Sage\Symfonia ERP\22.0\ADM", "InstallDir", erp);

            var output = Run();

            Assert.Contains("Skopiowano v23.dll do " + sage50c, output);
            Assert.Equal(new[] { "common.dll", "v23.dll" }, Names(sage50c));
            Assert.Equal(new[] { "common.dll", "v22.dll" }, Names(erp));
        }

        [Fact]
        public void CopiesItgFilesIntoCommonOcxFolder()
        {
            Put("run/Files/ITG/itg.ocx");
            var ocx = Folder("common/Sage/OCX");

            var output = Run();

            // The reported path uses backslashes and is built from the CommonProgramFiles(x86)
            // value set in Run.
            Assert.Contains("Skopiowano itg.ocx do " + root + @"common\Sage\OCX\", output);
            Assert.Equal(new[] { "itg.ocx" }, Names(ocx));
        }

        [Fact]
        public void CopiesAccFilesIntoAsystentFoldersAfterItgError()
        {
            Put("run/Files/ACC/acc.dll");
            var first = Folder("acc1");
            var second = Folder("acc2");
            var other = Folder("other");
            Set(SharedDLLs, first + "Sage Asystent.exe", 1);
            Set(SharedDLLs, second + "Sage Asystent.exe", 1);
            // Ends in .dll rather than Sage Asystent.exe, so this folder must stay empty.
            Set(SharedDLLs, other + "Sage Asystent.dll", 1);

            var output = Run();

            // No ITG folder exists, so the program reports that error and keeps going. InRange
            // requires the error to be found and printed before the first ACC copy.
            var itgError = output.IndexOf("Could not find a part of the path '" + root + "run/Files/ITG");
            Assert.InRange(itgError, 0, output.IndexOf("Skopiowano acc.dll do " + first));
            Assert.Equal(new[] { "acc.dll" }, Names(first));
            Assert.Equal(new[] { "acc.dll" }, Names(second));
            Assert.Empty(Names(other));
        }

        [Fact]
        public void RemovesOnlyEntityFrameworkInstallerEntries()
        {
            Set(Global, "EntityFramework,version=\"6.0.0.0\"", "");
            Set(Global, "EntityFramework.SqlServer,version=\"6.0.0.0\"", "");
            Set(Global, "Other,version=\"6.0.0.0\"", "");

            var output = Run();

            Assert.Contains("Usunieto klucz: EntityFramework.SqlServer,version=\"6.0.0.0\"", output);
            using (var key = Registry.LocalMachine.OpenSubKey(Global))
            {
                // Both EntityFramework entries are gone, while the other entry is untouched.
                Assert.DoesNotContain(key.GetValueNames(), n => n.StartsWith("EntityFramework"));
                Assert.Contains("Other,version=\"6.0.0.0\"", key.GetValueNames());
            }
        }

        public void Dispose()
        {
            foreach (var value in values)
            {
                using (var key = Registry.LocalMachine.OpenSubKey(value[0], true))
                {
                    key.DeleteValue(value[1], false);
                    // A key is deleted only when nothing else is left in it, so keys already
                    // holding other data stay.
                    if (key.ValueCount == 0 && key.SubKeyCount == 0)
                    {
                        Registry.LocalMachine.DeleteSubKey(value[0]);
                    }
                }
            }
            Directory.Delete(root, true);
        }

        private string Run()
        {
            // The program is copied into the run folder so that the relative Files paths resolve
            // against the working directory.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NetTemporaryFix.exe"), Folder("run") + "NetTemporaryFix.exe");
            var startInfo = new ProcessStartInfo("mono", "NetTemporaryFix.exe")
            {
                WorkingDirectory = root + "run",
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // MONO_IOMAP=all makes mono ignore path case and accept backslashes, matching the
            // Windows-style paths the program uses.
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Redirects the common program files folder into the temporary root for the ITG test.
            startInfo.EnvironmentVariables["CommonProgramFiles(x86)"] = root + "common";
            using (var process = Process.Start(startInfo))
            {
                // Writes one line to standard input, so a program waiting for Enter can finish.
                process.StandardInput.WriteLine();
                // After 60 seconds the process is killed and the test fails.
                var exited = process.WaitForExit(60000);
                if (!exited)
                {
                    process.Kill();
                }
                Assert.True(exited);
                return process.StandardOutput.ReadToEnd();
            }
        }

        private void Put(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(root + file));
            // Each file's content is its own relative path.
            File.WriteAllText(root + file, file);
        }

        private string Folder(string name)
        {
            // Returns the full path with a trailing "/" so file names can be appended directly.
            return Directory.CreateDirectory(root + name).FullName + "/";
        }

        private void Set(string key, string name, object value)
        {
            using (var registryKey = Registry.LocalMachine.CreateSubKey(key))
            {
                registryKey.SetValue(name, value);
            }
            values.Add(new[] { key, name });
        }

        private static string[] Names(string folder)
        {
            // Names are sorted so comparisons do not depend on the order in which files are
            // enumerated.
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }
    }
}
