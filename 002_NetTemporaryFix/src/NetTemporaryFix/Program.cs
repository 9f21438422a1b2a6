/*
 * Copies patch files from a Files folder beside the executable into install directories read from
 * the registry, then replaces EntityFramework in the global assembly cache. Each install directory
 * carries a version string, and that string selects which version-named subfolders of Files\EXE
 * and Files\GAC apply to it. Files\ITG and Files\ACC go to a fixed folder and to registry-listed
 * folders. The steps run in a set order: file copies, registry cleanup, GAC removal, GAC install,
 * then a wait for a key.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NetTemporaryFix
{
    class Program
    {
        static void Main(string[] args)
        {
            var regeditHelper = new RegeditHelper();

            var itgPath = regeditHelper.GetItgPath();
            // Keys are install directories and values are full version strings; a directory found
            // by both lookups appears twice in the sequence.
            var versions = regeditHelper.Get50cPaths().Concat(regeditHelper.GetERPPaths());
            var accPaths = regeditHelper.GetAccPaths();
            var currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            foreach (var pathVersion in versions)
            {
                var commonAndSuitableDirectories = Directory.GetDirectories(currentPath + "\\Files\\EXE\\").Where(d => d.EndsWith("Common") || d.EndsWith(pathVersion.Value));
                foreach (var directory in commonAndSuitableDirectories)
                {
                    foreach (var file in Directory.GetFiles(directory))
                    {
                        // Each file has its own try, so one failed copy is reported and the rest
                        // still run, overwriting any existing files.
                        try
                        {
                            var fileName = Path.GetFileName(file);
                            File.Copy(file, pathVersion.Key + fileName, true);
                            Console.WriteLine("Skopiowano " + fileName + " do " + pathVersion.Key);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.Message);
                        }
                    }
                }
            }

            // Here one try wraps the loop, so the first failed copy ends the remaining ITG copies.
            try
            {
                foreach (var file in Directory.GetFiles(currentPath + "\\Files\\ITG\\"))
                {
                    var fileName = Path.GetFileName(file);
                    File.Copy(file, itgPath + fileName, true);
                    Console.WriteLine("Skopiowano " + fileName + " do " + itgPath);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            try
            {
                foreach (var file in Directory.GetFiles(currentPath + "\\Files\\ACC\\"))
                {
                    var fileName = Path.GetFileName(file);

                    // Every file goes to every listed directory, and an empty list copies nothing.
                    foreach (string accPath in accPaths)
                    {
                        File.Copy(file, accPath + fileName, true);
                        Console.WriteLine("Skopiowano " + fileName + " do " + accPath);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            regeditHelper.RemoveEntityFrameworkRegeditEntry();

            try
            {
                var gacHelper = new GACHelper();

                gacHelper.RemoveFromGac(new[]
                {
                    Environment.ExpandEnvironmentVariables("%windir%\\Microsoft.NET\\assembly\\GAC_MSIL\\EntityFramework\\v4.0_6.0.0.0__b77a5c561934e089\\EntityFramework.dll"),
                    Environment.ExpandEnvironmentVariables("%windir%\\Microsoft.NET\\assembly\\GAC_MSIL\\EntityFramework.SqlServer\\v4.0_6.0.0.0__b77a5c561934e089\\EntityFramework.SqlServer.dll")
                });

                // A file is added once for each matching install directory, so the same path can
                // reach AddToGac more than once.
                var files = new System.Collections.Generic.List<string>();

                foreach (var pathVersion in versions)
                {
                    foreach (var directory in Directory.GetDirectories(currentPath + "\\Files\\GAC\\").Where(d => d.EndsWith(pathVersion.Value)))
                    {
                        files.AddRange(Directory.GetFiles(directory));
                    }
                }

                gacHelper.AddToGac(files);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            Console.WriteLine("Proszę nacisnąć dowolny przycisk...");
            // Keeps the console open until a key is pressed.
            Console.ReadKey();
        }
    }
}
