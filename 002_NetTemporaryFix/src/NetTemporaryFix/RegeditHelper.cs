/*
 * Reads install locations under HKEY_LOCAL_MACHINE and removes EntityFramework entries from the
 * installer assembly list. Product lookups walk every version key and a list of application
 * subkeys, and return install directories mapped to the full version strings that Program matches
 * against folder names. A separate lookup builds directories from shared DLL value names. Each
 * registry read either prints or swallows its exceptions and does not throw.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NetTemporaryFix
{
    class RegeditHelper
    {
        /// <summary>
        /// Keys are the version subkey names under a product key; values are the strings matched
        /// against folder-name endings.
        /// </summary>
        private readonly Dictionary<string, string> Versions = new Dictionary<string, string>
        {
            { "23.0", "23.0.1.0" },
            { "22.21", "22.21.1.0" },
            { "22.20", "22.20.2.0" },
            { "22.10", "22.10.2.0" },
            { "22.0", "22.0.2.0" }
        };

        private readonly IList<string> Applications50c = new List<string>
        {
            "F50",
            "ST50",
            "HMF",
            "RDF"
        };

        private readonly IList<string> ApplicationsERP = new List<string>
        {
            "ADM",
            "FKF",
            "STF",
            "HMF",
            "RDF"
        };

        internal Dictionary<string, string> Get50cPaths()
        {
            // On 64-bit Windows the WOW6432Node branch holds the 32-bit registry view, and these
            // keys are read from there.
            return GetPaths(@"SOFTWARE" + (Environment.Is64BitOperatingSystem ? @"\WOW6432Node" : "") + @"\Sage\Sage50c\", Applications50c);
        }
        internal Dictionary<string, string> GetERPPaths()
        {
            return GetPaths(@"SOFTWARE" + (Environment.Is64BitOperatingSystem ? @"\WOW6432Node" : "") + @"\Sage\Symfonia ERP\", ApplicationsERP);
        }

        internal string GetItgPath()
        {
            // On 64-bit systems this is CommonProgramFiles(x86), otherwise CommonProgramFiles,
            // plus a fixed subfolder with a trailing separator.
            return Environment.ExpandEnvironmentVariables(Environment.Is64BitOperatingSystem ? @"%CommonProgramFiles(x86)%" : @"%CommonProgramFiles%") + @"\Sage\OCX\";
        }

        internal IEnumerable<string> GetAccPaths()
        {
            return GetAccPaths(@"SOFTWARE" + (Environment.Is64BitOperatingSystem ? @"\WOW6432Node" : "") + @"\Microsoft\Windows\CurrentVersion\SharedDLLs\");
        }

        private Dictionary<string, string> GetPaths(string regeditPath, IList<string> applications)
        {
            var paths = new Dictionary<string, string>();
            foreach (var version in Versions)
            {
                foreach (var application in applications)
                {
                    var path = GetPath(regeditPath + version.Key + @"\" + application);
                    if (!string.IsNullOrEmpty(path))
                    {
                        // A directory that is already recorded for another version keeps that
                        // first version.
                        if (!paths.ContainsKey(path))
                        {
                            paths.Add(path, version.Value);
                        }
                        break;
                    }
                }
            }
            return paths;
        }

        private string GetPath(string regeditPath)
        {
            // Any exception, such as denied access, is swallowed and the method returns an empty
            // string.
            try
            {
                using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(regeditPath))
                {
                    if (registryKey != null)
                    {
                        var installDir = registryKey.GetValue("InstallDir");

                        if (installDir != null)
                        {
                            // A value that is not a string becomes null, and the caller treats
                            // that like a missing value.
                            return installDir as string;
                        }
                    }
                }
            }
            catch {}
            return string.Empty;
        }
        private IEnumerable<string> GetAccPaths(string regeditPath)
        {
            var paths = new List<string>();
            try
            {
                using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(regeditPath))
                {
                    if (registryKey != null)
                    {
                        foreach (var name in registryKey.GetValueNames().Where(n => n.EndsWith("Sage Asystent.exe")))
                        {
                            // Value names are file paths, so cutting off the executable name
                            // leaves the directory with its trailing separator: C:\Dir\<name>
                            // gives C:\Dir\.
                            paths.Add(name.Remove(name.Length - "Sage Asystent.exe".Length));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return paths;
        }

        internal void RemoveEntityFrameworkRegeditEntry()
        {
            try
            {
                // The key is opened writable because its values are deleted.
                using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Assemblies\Global", true))
                {
                    if (registryKey != null)
                    {
                        // GetValueNames returns an array, so deleting values during the loop does
                        // not disturb it; any name beginning with the prefix matches.
                        foreach (var name in registryKey.GetValueNames().Where(n => n.StartsWith("EntityFramework")))
                        {
                            registryKey.DeleteValue(name);
                            Console.WriteLine("Usunieto klucz: " + name);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
