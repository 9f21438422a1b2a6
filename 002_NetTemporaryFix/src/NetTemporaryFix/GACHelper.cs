/*
 * Uses the EnterpriseServices Publish helper to uninstall or install assemblies in the global
 * assembly cache one path at a time, printing each file name to the console.
 */
using System;
using System.Collections.Generic;
using System.EnterpriseServices.Internal;
using System.IO;

namespace NetTemporaryFix
{
    class GACHelper
    {
        public void RemoveFromGac(IList<string> paths)
        {
            // One try wraps the whole loop, so an exception from any path skips all the paths
            // after it and only its message is printed.
            try
            {
                Publish assemblyPublish = new Publish();

                foreach (var path in paths)
                {
                    assemblyPublish.GacRemove(path);
                    Console.WriteLine("Usunięto z GAC'a " + Path.GetFileName(path));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public void AddToGac(IList<string> paths)
        {
            // This uses the same single try as removal, so the paths after a failing one are not
            // installed.
            try
            {
                Publish assemblyPublish = new Publish();

                foreach (var path in paths)
                {
                    assemblyPublish.GacInstall(path);
                    Console.WriteLine("Zainstalowano w GAC " + Path.GetFileName(path));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
