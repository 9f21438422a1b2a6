/*
 * Base for Sage50c company creation or upgrade steps that load and unload Forte and Sage modules
 * and grant the current user rights. The loaders build strong assembly names whose version is read
 * from a type this project already references. That way each loaded module matches the referenced
 * build, and each load result is collected. The unloaders unregister module versions by code and
 * unload modules by the GUIDs held in the fields. UnloadAdminModules repeats the
 * version-registering unload sequence and then also removes the administration modules.
 */
namespace Sage.PL.FK.Application
{
    using System;
    using System.Linq;
    using Symfonia.Common.Defs;
    using Symfonia.Common.Application;
    using System.Reflection;
    using Symfonia.Common.UI;
    using Symfonia.Common.DAL;
    using global::Forte.ForteVersions;
    using System.Windows;
    using Symfonia.Common.Users;
    using Sage.PL.Scheduler;
    using Sage.PL.Manufacturing.Module;
    using Sage.PL.BI.Forte;
    using Sage.PL.Dimensioning;

    public abstract class Sage50cCreateOrUpgradeCompany
    {
        /// <summary>
        /// These are instance fields, so a derived class can replace them, and both unload methods
        /// read them.
        /// </summary>
        protected internal Guid DIMModuleGuid = new Guid("9961CEBF-31E1-4BA0-B7BB-AE1E82DC387B");
        protected internal Guid MFModuleGuid = new Guid("F4D4ED55-ECB2-40D9-ABC8-1B6BE6D2F921");
        protected internal Guid BIModuleGuid = new Guid("B7C2BE04-E081-4736-B3B9-178BD98FFC07");
        protected internal Guid MSCHFAModuleGuid = new Guid("F97F25A8-2DAB-4E3D-BD68-AAC855069296");
        protected internal Guid MSCHModuleGuid = new Guid("4502BA95-8D34-4153-A054-1594D8498A4E");
        protected internal Guid CMFModuleGuid = new Guid("626FA886-030D-4CA7-9A9A-04F919881D5C");

        /// <summary>
        /// Loads five module assemblies by strong name. Each is requested with throwIfNotFound set,
        /// and its result is passed to AddAndVerify.
        /// </summary>
        internal IResult LoadVersionRegisteringModules()
        {
            var result = CResult.New("Ładowanie modułów rejestrujących wersje Sage50c");

            // Both scheduler assemblies take their version from the assembly that defines
            // AppointmentTypes, so they must share that version number.
            string versionCollaborationPortal = "Sage.PL.Modules.Scheduler, Version = " + typeof(AppointmentTypes).Assembly.GetName().Version.ToString() + ", Culture=neutral, PublicKeyToken=b8fb64f945fdfed8";
            result.AddAndVerify(FModules.Load(new CModuleToLoad(new AssemblyName(versionCollaborationPortal), throwIfNotFound: true)));

            string versionCollaborationPortalFixedAssests = "Sage.PL.Modules.Scheduler.FixedAssets, Version = " + typeof(AppointmentTypes).Assembly.GetName().Version.ToString() + ", Culture=neutral, PublicKeyToken=b8fb64f945fdfed8";
            result.AddAndVerify(FModules.Load(new CModuleToLoad(new AssemblyName(versionCollaborationPortalFixedAssests), throwIfNotFound: true)));

            string versionBI = "Sage.PL.Modules.BI.Forte, Version = " + typeof(BIForteVersionInfo).Assembly.GetName().Version + ", Culture = neutral, PublicKeyToken = 25d14b7fd03bed92";
            result.AddAndVerify(FModules.Load(new CModuleToLoad(new AssemblyName(versionBI), throwIfNotFound: true)));


            // The manufacturing module takes its version from VersionModule.AssemblyVersion rather
            // than from a referenced type's assembly.
            string manufacturingAssemblyName = "Sage.PL.Manufacturing.Module" + string.Format(", Version = {0}, Culture = neutral, PublicKeytoken = 0caf12c287a8ddfa", VersionModule.AssemblyVersion.ToString());
            result.AddAndVerify(FModules.Load(new CModuleToLoad(new AssemblyName(manufacturingAssemblyName), throwIfNotFound: true)));

            // The dimensioning module takes its version from the assembly that defines Definition.
            string versionDimensioning = "Sage.PL.Modules.Dimensioning, Version = " + typeof(Definition).Assembly.GetName().Version + ", Culture = neutral, PublicKeyToken = 12f078cdb3d7210e";
            result.AddAndVerify(FModules.Load(new CModuleToLoad(new AssemblyName(versionDimensioning), throwIfNotFound: true)));
            return result;
        }

        /// <summary>
        /// All six administration assemblies are named with the version of the assembly containing
        /// Sage50cModule, so each must be built with that same version number.
        /// </summary>
        protected internal IResult LoadAdminModules()
        {
            var result = CResult.New("Ładowanie administracyjnych modułów Sage50c");

            var adminAssemblyNameCMN = "Forte.Modules.Administration.CMN, Version = " + typeof(Forte.FK.Module.Sage50cModule).Assembly.GetName().Version + ", Culture = neutral, PublicKeytoken = 0caf12c287a8ddfa";
            result.AddAndVerify(FModules.Load(new CModuleToLoad(new AssemblyName(adminAssemblyNameCMN), throwIfNotFound: true)));

            var adminAssemblyNameFKF = "Forte.Modules.Administration.FKF, Version = " + typeof(Forte.FK.Module.Sage50cModule).Assembly.GetName().Version + ", Culture = neutral, PublicKeytoken = 0caf12c287a8ddfa";
            result.AddAndVerify(FModules.Load(new CModuleToLoad(new AssemblyName(adminAssemblyNameFKF), throwIfNotFound: true)));

            var adminAssemblyNameHMF = "Forte.Modules.Administration.HMF, Version = " + typeof(Forte.FK.Module.Sage50cModule).Assembly.GetName().Version + ", Culture = neutral, PublicKeytoken = 0caf12c287a8ddfa";
            result.AddAndVerify(FModules.Load(new CModuleToLoad(new AssemblyName(adminAssemblyNameHMF), throwIfNotFound: true)));

            var adminAssemblyNameSTF = "Forte.Modules.Administration.STF, Version = " + typeof(Forte.FK.Module.Sage50cModule).Assembly.GetName().Version + ", Culture = neutral, PublicKeytoken = 0caf12c287a8ddfa";
            result.AddAndVerify(FModules.Load(new CModuleToLoad(new AssemblyName(adminAssemblyNameSTF), throwIfNotFound: true)));

            var adminAssemblyNameCMF = "Forte.Modules.Administration.CMF, Version = " + typeof(Forte.FK.Module.Sage50cModule).Assembly.GetName().Version + ", Culture = neutral, PublicKeytoken = 0caf12c287a8ddfa";
            result.AddAndVerify(FModules.Load(new CModuleToLoad(new AssemblyName(adminAssemblyNameCMF), throwIfNotFound: true)));

            var adminAssemblyNameERPCMN = "Forte.Modules.Administration.ERP.CMN.Last, Version = " + typeof(Forte.FK.Module.Sage50cModule).Assembly.GetName().Version + ", Culture = neutral, PublicKeytoken = 0caf12c287a8ddfa";
            result.AddAndVerify(FModules.Load(new CModuleToLoad(new AssemblyName(adminAssemblyNameERPCMN), throwIfNotFound: true)));

            return result;
        }

        /// <summary>
        /// Each GUID unload, except the final CMF one, is preceded by unregistering a version code.
        /// Results are gathered with Add rather than the AddAndVerify used by the loaders.
        /// </summary>
        internal IResult UnloadVersionRegisteringModules()
        {
            var result = CResult.New("Wyładowanie modułów rejestrujących wersje Sage50c");
            result.Add(FModulesVersions.UnregisterModule("DIM"));
            result.Add(FModules.Unload(DIMModuleGuid));
            result.Add(FModulesVersions.UnregisterModule("PZF"));
            result.Add(FModules.Unload(MFModuleGuid));
            result.Add(FModulesVersions.UnregisterModule("BIF"));
            result.Add(FModules.Unload(BIModuleGuid));
            result.Add(FModulesVersions.UnregisterModule("MSCHFA"));
            result.Add(FModules.Unload(MSCHFAModuleGuid));
            result.Add(FModulesVersions.UnregisterModule("MSCH"));
            result.Add(FModules.Unload(MSCHModuleGuid));
            result.Add(FModules.Unload(CMFModuleGuid));
            return result;
        }
        /// <summary>
        /// Runs the same unregister-and-unload sequence as UnloadVersionRegisteringModules, then
        /// removes the administration modules.
        /// </summary>
        protected internal IResult UnloadAdminModules()
        {
            var result = CResult.New("Wyładowanie modułów administracyjnych Sage50c");
            result.Add(FModulesVersions.UnregisterModule("DIM"));
            result.Add(FModules.Unload(DIMModuleGuid));
            result.Add(FModulesVersions.UnregisterModule("PZF"));
            result.Add(FModules.Unload(MFModuleGuid));
            result.Add(FModulesVersions.UnregisterModule("BIF"));
            result.Add(FModules.Unload(BIModuleGuid));
            result.Add(FModulesVersions.UnregisterModule("MSCHFA"));
            result.Add(FModules.Unload(MSCHFAModuleGuid));
            result.Add(FModulesVersions.UnregisterModule("MSCH"));
            result.Add(FModules.Unload(MSCHModuleGuid));
            result.Add(FModules.Unload(CMFModuleGuid));

            // The STF, HMF and FKF GUIDs are looked up among the registered module versions, and a
            // code with no entry is skipped instead of unloaded.
            ModuleAndSystemVersionPairsForModule sfaData = FForteVersions.ModulesVersions.FirstOrDefault(
                   m => m.ModuleCode.Equals("STF"));
            if (sfaData != null)
            {
                result.Add(FModules.Unload(sfaData.ModuleGuid));
            }
            ModuleAndSystemVersionPairsForModule hmfData = FForteVersions.ModulesVersions.FirstOrDefault(
                   m => m.ModuleCode.Equals("HMF"));
            if (hmfData != null)
            {
                result.Add(FModules.Unload(hmfData.ModuleGuid));
            }
            ModuleAndSystemVersionPairsForModule erpData = FForteVersions.ModulesVersions.FirstOrDefault(
                   m => m.ModuleCode.Equals("FKF"));
            if (erpData != null)
            {
                result.Add(FModules.Unload(erpData.ModuleGuid));
            }

            // Two more modules are unloaded by fixed GUIDs that are not kept in fields.
            result.Add(FModules.Unload(new Guid("{4E1BAFE3-279F-487D-8E18-E7F5A047A9C3}")));
            result.Add(FModules.Unload(new Guid("{67F14D30-9267-4542-82E4-A1E81056CB1C}")));

            return result;
        }
        /// <summary>
        /// Grants the current user access to all operations returned by GetAllOperationsCached. The
        /// user id and the operation list must both be fetched before GrantAccess, and each step's
        /// result goes through AddAndVerify.
        /// </summary>
        protected internal IResult AddRightsForCurrentUser()
        {
            //Ustal UzytkownikaWinNT
            var result = CResult.New("Nadawanie praw użytkownikowi");
            IIdentifier userID;
            result.AddAndVerify(FLoginService.GetCurrentUserIdWithoutLogon(out userID));
            COperation[] operations;
            result.AddAndVerify(FEKOperations.GetAllOperationsCached(out operations));
            result.AddAndVerify(FOPermissions.GrantAccess(userID, operations, true));
            return result;
        }

    }
}
