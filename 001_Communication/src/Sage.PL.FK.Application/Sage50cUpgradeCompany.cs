/*
 * Runs a company upgrade in one pass: it loads the admin modules, loads each module to install or
 * upgrade in the order given, and adds rights for the current user. It then unloads the admin
 * modules in a finally block, even when a step throws.
 */
namespace Sage.PL.FK.Application
{
    using System.Collections.Generic;
    using Symfonia.Common.Defs;
    using Symfonia.Common.Application;

    public class Sage50cUpgradeCompany : Sage50cCreateOrUpgradeCompany
    {
        /// <summary>
        /// Konwersja firmy: moduły do zainstalowania lub aktualizacji konwertują swoje dane przy ładowaniu.
        /// </summary>
        public IResult Upgrade(IEnumerable<CModuleToLoad> modulesToInstallOrUpgrade)
        {
            var result = CResult.New("Konwersja firmy Sage50c");
            try
            {
                result.AddAndVerify(LoadAdminModules());
                foreach (var module in modulesToInstallOrUpgrade)
                {
                    result.AddAndVerify(FModules.Load(module));
                }
                result.AddAndVerify(AddRightsForCurrentUser());
            }
            finally
            {
                // Plain Add, not AddAndVerify, records the unload outcome without verifying it
                // here.
                result.Add(UnloadAdminModules());
            }
            return result;
        }
    }
}
