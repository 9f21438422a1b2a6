/*
 * Exercises the FK and Sage 50c application layer against static host types (FCompany,
 * FPermissions, FDatabase and others), whose state the constructor resets before every test. The
 * company list tests register databases through Configure, call a list service, and check which
 * databases survive. They also check how names, versions, credentials and statuses are mapped and
 * what gets cached. The event tests construct a Sage50cBootstrapper so it subscribes to the host's
 * events, then raise those events and inspect loaded, unloaded and unregistered modules and
 * granted or cancelled permissions. The remaining tests cover licensing, the update controller,
 * application info, run parameters and module initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using Forte.ForteVersions;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Sage.PL.Administration.ApplicationLayer.Cache;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.Common.Application;
using Sage.PL.FK.Application;
using Sage.PL.FK.Application.Properties;
using Sage.PL.OnlineLicencing.Interfaces;
using Sage.PL.OnlineLicencing.Interfaces.Entities;
using Sage.PL.OnlineLicencing.SQL.Module;
using Symfonia.Common.Application;
using Symfonia.Common.DAL;
using Symfonia.Common.Defs;
using Symfonia.Common.Resources;
using Symfonia.Common.Subjects.Company;
using Symfonia.Common.UI.Controls;
using Symfonia.Common.Users;
using Xunit;
using FKCompany = Sage.PL.Company.Interfaces.DTO.CompanyInfo;
using FKStatus = Sage.PL.Company.Interfaces.DTO.CompanyStatus;
using Sage50cCompany = Sage.PL.Administration.BusinessLayer.Models.CompanyInfo;
using Sage50cStatus = Sage.PL.Administration.BusinessLayer.Models.CompanyStatus;

namespace Tests
{
    public class FKApplicationTests
    {
        /// <summary>
        /// DIM has a fixed guid so tests can count how often it is unloaded. STF's guid is random
        /// but stays the same for the whole run, and the constructor registers it as the STF module
        /// version.
        /// </summary>
        private static readonly Guid DIMModuleGuid = new Guid("9961CEBF-31E1-4BA0-B7BB-AE1E82DC387B");
        private static readonly Guid STFModuleGuid = Guid.NewGuid();

        /// <summary>
        /// PlainDbInfo implements only IConfiguredDatabaseInfo, DbInfo adds status and database
        /// type, and CompanyDbInfo adds company data, so tests can feed services entries with and
        /// without the extra interfaces.
        /// </summary>
        public class PlainDbInfo : IConfiguredDatabaseInfo
        {
            public string FirmName { get; set; }
            public string ServerName { get; set; }
            public string DatabaseName { get; set; }
            public Version SystemVersion { get; set; }
            public string[] SelectedModules { get; set; }
            /// <summary>
            /// Configure keys credentials by this value, and the list services show it as the
            /// company name when FirmName is null, e.g. "SRV.b".
            /// </summary>
            public string ServerAndDatabaseName => ServerName + "." + DatabaseName;
        }

        public class DbInfo : PlainDbInfo, IConfiguredDatabaseInfo2
        {
            public DatabaseStatus DataBaseStatus { get; set; }
            public string SageDatabaseType { get; set; }
        }

        public class CompanyDbInfo : DbInfo, IConfiguredDatabaseCompanyInfo
        {
            public string CompanyNIP { get; set; }
            public string CompanyFullName { get; set; }
            public int? ArchCompanyId { get; set; }
        }

        // stan hosta jest statyczny: każdy test zaczyna od pustego
        public FKApplicationTests()
        {
            // Nulls every static non-public delegate field of the three host types, so handlers
            // subscribed by an earlier test's bootstrapper do not fire again.
            foreach (var type in new[] { typeof(FCompany), typeof(FPermissions), typeof(FDatabase) })
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                {
                    field.SetValue(null, null);
                }
            }
            // The FK list filters databases against this type, so entries typed "ERP" are dropped.
            FDatabase.ExpectedDatabaseType = "FK";
            FDatabase.ServersDatabasesInformations.Clear();
            FDALPluginForteAppsDRUT.MainPluginParameters.Clear();
            CompanyToOpenCache.Companies.Clear();
            FModules.Loaded.Clear();
            FModules.Unloaded.Clear();
            FModulesVersions.Unregistered.Clear();
            FOPermissions.Granted.Clear();
            FForteVersions.ModulesVersions.Clear();
            // STF is the only registered module version; its guid is what the upgrade tests expect
            // among unloaded modules.
            FForteVersions.ModulesVersions.Add(new ModuleAndSystemVersionPairsForModule { ModuleCode = "STF", ModuleGuid = STFModuleGuid });
            // The user part 1 matches UserId = 1 in the permission test.
            FLoginService.CurrentUserId = new CIdentifier(Guid.NewGuid(), 1);
            // The first operation carries the module permission guid and id 42, the second a
            // random guid and id 7; the permission test uses 42 and 7 to tell the module right
            // from another right.
            FEKOperations.Operations = new[] { new COperation { Id = new CIdentifier(Sage50cConstants.PermissionToModuleGuid, 42) }, new COperation { Id = new CIdentifier(Guid.NewGuid(), 7) } };
        }

        /// <summary>
        /// The constructor does not clear the shared configured list, so tests set it to null
        /// before the first call. When credentials are given they must be four values in this
        /// order: admin user, user name, admin password, password.
        /// </summary>
        private static T Configure<T>(T info, params string[] credentials) where T : PlainDbInfo
        {
            (FDALPlugin.ConfiguredDatabases = FDALPlugin.ConfiguredDatabases ?? new List<IConfiguredDatabaseInfo>()).Add(info);
            if (credentials.Length > 0)
            {
                FDALPluginForteAppsDRUT.MainPluginParameters[info.ServerAndDatabaseName] = new DALPluginParameterHolderList { { "SAUser", credentials[0] }, { "UserName", credentials[1] }, { "SAPwd", credentials[2] }, { "Password", credentials[3] } };
            }
            return info;
        }

        /// <summary>
        /// Reads the plain text back out of a SecureString through NetworkCredential.
        /// </summary>
        private static string Plain(SecureString text)
        {
            return new NetworkCredential(string.Empty, text).Password;
        }

        /// <summary>
        /// The assertions compare this output with the passwords read back from the services, so
        /// the services hold the encrypted text inside the SecureString.
        /// </summary>
        private static string Encrypted(string text)
        {
            FCrypt.Symmetric.EncryptString(ref text);
            return text;
        }

        [Fact]
        public void FKCompanyListKeepsExpectedTypeAndMapsCompanies()
        {
            FDALPlugin.ConfiguredDatabases = null;
            Configure(new CompanyDbInfo { ServerName = "srv", DatabaseName = "a", FirmName = "Firma A", SystemVersion = new Version(23, 0, 1, 0), SageDatabaseType = "FK", DataBaseStatus = DatabaseStatus.Archived, CompanyNIP = "5260001246", CompanyFullName = "Firma A sp. z o.o.", ArchCompanyId = 3 }, "sa", "user", "sapwd", "pwd");
            Configure(new DbInfo { ServerName = "SRV", DatabaseName = "b", DataBaseStatus = DatabaseStatus.Normal });
            Configure(new CompanyDbInfo { ServerName = "other", DatabaseName = "c", SageDatabaseType = "FK", DataBaseStatus = DatabaseStatus.Maintance });
            Configure(new DbInfo { ServerName = "other", DatabaseName = "d", SageDatabaseType = "FK", DataBaseStatus = DatabaseStatus.Available });
            // Dropped, because its type "ERP" differs from the expected "FK".
            Configure(new DbInfo { ServerName = "srv", DatabaseName = "erp", SageDatabaseType = "ERP" });
            Configure(new PlainDbInfo { ServerName = "plain", DatabaseName = "e" });

            var companies = new FKCompanyListService().GetCompanyInfoCollection().Cast<FKCompany>().ToDictionary(c => c.DatabaseName);

            // Only the ERP database is missing: b with no type and e without
            // IConfiguredDatabaseInfo2 are both kept.
            Assert.Equal(new[] { "a", "b", "c", "d", "e" }, companies.Keys);
            var a = companies["a"];
            // The version is formatted with all four parts, and both passwords come back
            // encrypted.
            Assert.Equal(new object[] { "Firma A", "23.0.1.0", "sa", "user", Encrypted("sapwd"), Encrypted("pwd"), "5260001246", "Firma A sp. z o.o.", 3 },
                new object[] { a.CompanyName, a.DatabaseVersion, a.DbAdminName, a.DbUserName, Plain(a.DbAdminPassword), Plain(a.DbUserPassword), a.CompanyNIP, a.CompanyFullName, a.ArchCompanyId });
            // With no FirmName the name falls back to "SRV.b" in the server's own casing, no
            // SystemVersion gives the text "Nieznana", and no credentials gives a null user name.
            Assert.Equal(new object[] { "SRV.b", "Nieznana", null }, new object[] { companies["b"].CompanyName, companies["b"].DatabaseVersion, companies["b"].DbUserName });
            // Archived, Normal and Maintance map to statuses of the same name, while Available
            // maps to Unknown.
            Assert.Equal(new[] { FKStatus.Archived, FKStatus.Normal, FKStatus.Maintance, FKStatus.Unknown }, companies.Values.Take(4).Select(c => c.Status).ToArray());

            FDALPlugin.ConfiguredDatabases = null;
            // A null configured list yields an empty collection rather than an exception.
            Assert.Empty(new FKCompanyListService().GetCompanyInfoCollection());
        }

        [Fact]
        public void Sage50cCompanyListMapsStatusesAndFollowsAutoRefresh()
        {
            FDALPlugin.ConfiguredDatabases = null;
            Configure(new CompanyDbInfo { ServerName = "srv", DatabaseName = "a", SageDatabaseType = "FK", DataBaseStatus = DatabaseStatus.UnAvailable }, "sa", "user", "sapwd", "pwd");
            Configure(new DbInfo { ServerName = "srv", DatabaseName = "b", DataBaseStatus = DatabaseStatus.PermanentlyUnAvailable });
            Configure(new DbInfo { ServerName = "srv", DatabaseName = "c", DataBaseStatus = DatabaseStatus.Available });
            Configure(new DbInfo { ServerName = "srv", DatabaseName = "d", DataBaseStatus = DatabaseStatus.Archived });
            Configure(new DbInfo { ServerName = "srv", DatabaseName = "erp", SageDatabaseType = "ERP" });
            Configure(new PlainDbInfo { ServerName = "srv", DatabaseName = "e" });
            var service = new Sage50cCompanyInfoService();

            FCompany.CompanyListAutoRefresh = false;
            var companies = service.GetCompanyInfoCollection().Cast<Sage50cCompany>().ToList();

            // Names are server.database in configured order, with the ERP entry left out.
            Assert.Equal(new[] { "srv.a", "srv.b", "srv.c", "srv.d", "srv.e" }, companies.Select(c => c.CompanyName));
            // Unlike the FK list, Available stays Available here and Archived becomes Checking.
            Assert.Equal(new[] { Sage50cStatus.UnAvailable, Sage50cStatus.PermanentlyUnAvailable, Sage50cStatus.Available, Sage50cStatus.Checking }, companies.Take(4).Select(c => c.Status).ToArray());
            Assert.Equal(Encrypted("pwd"), Plain(companies[0].DbUserPassword));

            FCompany.CompanyListAutoRefresh = true;
            // With auto-refresh on, the parameterless call returns nothing.
            Assert.Empty(service.GetCompanyInfoCollection());

            FDALPlugin.ConfiguredDatabases = null;
            Assert.Empty(service.GetCompanyInfoCollection(false));
        }

        [Fact]
        public void Sage50cCompanyListUpdateReplacesChangedDatabasesAndCachesCompanies()
        {
            FDALPlugin.ConfiguredDatabases = null;
            var changed = Configure(new DbInfo { ServerName = "srv", DatabaseName = "a", FirmName = "Stara" }, "sa", "user", "sapwd", "pwd");
            var same = Configure(new DbInfo { ServerName = "srv", DatabaseName = "b", FirmName = "B" });
            Configure(new DbInfo { ServerName = "down", DatabaseName = "c", FirmName = "C" });
            var updated = new DbInfo { ServerName = "srv", DatabaseName = "a", FirmName = "Nowa", DataBaseStatus = DatabaseStatus.Available };
            // The key "SRV" differs in case from the configured "srv" yet is matched. Server
            // "down" gets no entry.
            FDatabase.ServersDatabasesInformations["SRV"] = new List<IConfiguredDatabaseInfo> { updated, same };

            var companies = new Sage50cCompanyInfoService().GetCompanyInfoCollection(true).Cast<Sage50cCompany>().ToList();

            // c, whose server has no refreshed information, drops out, and a shows its new firm
            // name and status.
            Assert.Equal(new[] { "Nowa", "B" }, companies.Select(c => c.CompanyName));
            Assert.Equal(Sage50cStatus.Available, companies[0].Status);
            // The first two configured entries are replaced by the refreshed objects.
            Assert.Equal(new IConfiguredDatabaseInfo[] { updated, same }, FDALPlugin.ConfiguredDatabases.Take(2));
            // Every returned company is also stored in CompanyToOpenCache.
            Assert.Equal(companies, CompanyToOpenCache.Companies.Values);
        }

        [Fact]
        public void LicenceUseIsRefusedByLicenceServerAndReleased()
        {
            var container = new UnityContainer();
            // Initializing the module registers the licensing types in the container that the
            // lines below resolve.
            new OnlineLicencingSQLModule(container).Initialize();
            var registrar = container.Resolve<LicenceUseRegistrar>();

            // The licence server refuses the module licence, so registration throws; unregistering
            // afterwards still records a release.
            Assert.Throws<InvalidOperationException>(() => registrar.RegisterLicenceUse(Sage50cConstants.ModuleLicenceCode));
            registrar.UnregisterLicenceUse(Sage50cConstants.ModuleLicenceCode);

            var required = ((LicencingManager)container.Resolve<ILicencingManager>()).RequiredModuleLicencesAndFunctionalitiesCodes;
            // Even the refused registration left the main functionality listed as required under
            // the module licence code.
            Assert.Equal(new[] { FunctionalityUse.MainFunctionalityCode }, required[Sage50cConstants.ModuleLicenceCode]);
            // The released entry is the main functionality code prefixed with "F50/".
            Assert.Equal(new[] { "F50/" + FunctionalityUse.MainFunctionalityCode }, ((FunctionalitiesUseManager)container.Resolve<IFunctionalitiesUseManager>()).Released);
        }

        [Fact]
        public void UpdateControllerAllowsUpdatesAfterRetry()
        {
            var controller = new FKUpdateController();
            var retried = false;
            // The handler reads CanRunUpdates while the event runs, so the assertion below proves
            // the flag is set before the event is raised.
            controller.RetryRunUpdates += (s, e) => retried = controller.CanRunUpdates();

            Assert.False(controller.CanRunUpdates());
            controller.FireRetryRunUpdates();
            Assert.True(retried);

            var unobserved = new FKUpdateController();
            // Firing with no subscribers still enables updates.
            unobserved.FireRetryRunUpdates();
            Assert.True(unobserved.CanRunUpdates());
        }

        [Fact]
        public void ApplicationInfoDescribesFKAndSage50c()
        {
            var fk = new FKUIApplicationInfo();
            // FK and Sage 50c share product name and module code but differ in licence code (FKF
            // versus F50) and product line.
            Assert.Equal(new object[] { "Finanse i Księgowość", "FKF", "FKF", AppDistribution.Rtm, SageProductLine.Finanse, Resources.SageCopyrights },
                new object[] { fk.ProductName, fk.ModuleCode, fk.ModuleLicenceCode, fk.Distribution, fk.ProductLine, fk.Copyright });
            Assert.Equal(new[] { Resources.MicrosoftCopyrights }, fk.OuterCopyrights);

            var sage50c = new Sage50cUIApplicationInfo();
            Assert.IsAssignableFrom<IUIApplicationInfo>(sage50c);
            Assert.Equal(new object[] { "Finanse i Księgowość", "FKF", "F50", AppDistribution.Rtm, SageProductLine.Sage50c }, new object[] { sage50c.ProductName, sage50c.ModuleCode, sage50c.ModuleLicenceCode, sage50c.Distribution, sage50c.ProductLine });
            Assert.Equal(new[] { Resources.MicrosoftCopyrights }, sage50c.OuterCopyrights);
        }

        [Fact]
        public void RunParamsNameModuleAndCurrentSession()
        {
            // CMNLibsRunParams takes its session id from the session open at construction time.
            FCommonServer.OpenSession("sesja-1");

            var runParams = new CMNLibsRunParams(new Sage50cApplicationInfo());

            // The client id is the module code FKF, and both flags are on.
            Assert.Equal(new object[] { "FKF", "sesja-1", true, true }, new object[] { runParams.ClientId, runParams.SessionId, runParams.UIAllowed, runParams.RegisterForteModulesVersion });
        }

        [Fact]
        public void UpgradeStartLoadsVersionRegisteringModulesOnceAndUnloadsThemWhenItCantStart()
        {
            // Only the constructor matters: it subscribes to the host events, and the instance is
            // not kept.
            new Sage50cBootstrapper();

            FCompany.RaiseStartingDBAndCompanyUpgrade();
            // The second raise loads nothing more, so exactly five modules are listed.
            FCompany.RaiseStartingDBAndCompanyUpgrade();
            Assert.Equal(new[] { "Sage.PL.Modules.Scheduler", "Sage.PL.Modules.Scheduler.FixedAssets", "Sage.PL.Modules.BI.Forte", "Sage.PL.Manufacturing.Module", "Sage.PL.Modules.Dimensioning" }, FModules.Loaded.Select(m => m.AssemblyName.Name));

            Assert.True(FCompany.RaiseCantStartDBAndCompanyUpgrade().Success);
            FCompany.RaiseCantStartDBAndCompanyUpgrade();
            // The five codes come in the reverse order of the five assemblies loaded above, each
            // listed once despite two calls.
            Assert.Equal(new[] { "DIM", "PZF", "BIF", "MSCHFA", "MSCH" }, FModulesVersions.Unregistered);
            Assert.Equal(6, FModules.Unloaded.Count);
        }

        [Fact]
        public void UpgradeNeededUpgradesCompanyAndUnloadsModules()
        {
            new Sage50cBootstrapper();
            FCompany.RaiseStartingDBAndCompanyUpgrade();
            var fkModule = new CModuleToLoad(new AssemblyName("Forte.Modules.FKF"), throwIfNotFound: true);

            // The FKF module passed in is loaded after the administration modules.
            Assert.True(FCompany.RaiseUpgradeDBAndCompanyNeeded(new Dictionary<string, CModuleToLoad> { { "FKF", fkModule } }).Success);

            // Skip(5) passes over the modules loaded by the starting event; the six administration
            // modules follow in order, and the passed FKF module comes last.
            Assert.Equal(new[] { "CMN", "FKF", "HMF", "STF", "CMF", "ERP.CMN.Last" }.Select(m => "Forte.Modules.Administration." + m).Concat(new[] { "Forte.Modules.FKF" }), FModules.Loaded.Skip(5).Select(m => m.AssemblyName.Name));
            // Exactly one grant: the current user, all operations, and a true flag.
            var grant = FOPermissions.Granted.Single();
            Assert.Equal(new object[] { FLoginService.CurrentUserId, FEKOperations.Operations, true }, new object[] { grant.Item1, grant.Item2, grant.Item3 });
            Assert.Contains(STFModuleGuid, FModules.Unloaded);
            // DIM's guid appears twice among the unloaded modules.
            Assert.Equal(2, FModules.Unloaded.Count(g => g == DIMModuleGuid));
        }

        [Fact]
        public void FailedUpgradeStillUnloadsModules()
        {
            new Sage50cBootstrapper();
            FCompany.RaiseStartingDBAndCompanyUpgrade();
            // With no current user the upgrade throws.
            FLoginService.CurrentUserId = null;

            Assert.Throws<InvalidOperationException>(() => FCompany.RaiseUpgradeDBAndCompanyNeeded(new Dictionary<string, CModuleToLoad>()));

            // No permission is granted, yet the same modules are unloaded as on success.
            Assert.Empty(FOPermissions.Granted);
            Assert.Contains(STFModuleGuid, FModules.Unloaded);
            Assert.Equal(2, FModules.Unloaded.Count(g => g == DIMModuleGuid));
        }

        [Fact]
        public void UserCantDeleteOwnRightToSage50cModule()
        {
            new Sage50cBootstrapper();
            // Four changes: user 1 deleting right 42, user 1 deleting right 7, user 2 deleting
            // right 42, and user 1 updating right 42.
            var ownRight = new CancelPermissionsChangingEventArgs(DataChangeType.Deleting, new[] { new PermissionChangeRow { OperId = 42, UserId = 1 } });
            var otherRight = new CancelPermissionsChangingEventArgs(DataChangeType.Deleting, new[] { new PermissionChangeRow { OperId = 7, UserId = 1 } });
            var otherUsersRight = new CancelPermissionsChangingEventArgs(DataChangeType.Deleting, new[] { new PermissionChangeRow { OperId = 42, UserId = 2 } });
            var update = new CancelPermissionsChangingEventArgs(DataChangeType.Updating, new[] { new PermissionChangeRow { OperId = 42, UserId = 1 } });

            foreach (var change in new[] { ownRight, otherRight, otherUsersRight, update })
            {
                FPermissions.RaisePermissionsChanging(change);
            }

            // Only the first change is cancelled, carrying the module operation's id and the
            // prohibition message.
            var cancelled = ownRight.Cancelled.Single();
            Assert.Equal(new object[] { FEKOperations.Operations[0].Id, Resources.ProhibitedOwnPermissionDelete }, new object[] { cancelled.Item1, cancelled.Item2 });
            Assert.Empty(otherRight.Cancelled.Concat(otherUsersRight.Cancelled).Concat(update.Cancelled));
        }

        [Fact]
        public void InstalledNotRegisteredModulesAreDisabledOnlyWhenUserAgrees()
        {
            new Sage50cBootstrapper();
            // This name is inserted into both the question and the title.
            FResources.ModuleNameWithCompanyAndProductLine = "Sage 50c Finanse i Księgowość";

            UserInteraction.Answer = InteractionResult.Yes;
            // Answering Yes succeeds; the module codes appear joined by comma and space.
            Assert.True(FDatabase.RaiseDisableInstalledNotRegisteredModules(new[] { "HMF", "STF" }).Success);
            Assert.Equal(string.Format(Sage50cResource.DisableInstalledNotRegisteredModulesQuestion, "HMF, STF", "Sage 50c Finanse i Księgowość"), UserInteraction.LastMessage);
            Assert.Equal(string.Format(Sage50cResource.DisableInstalledNotRegisteredModulesTitle, "Sage 50c Finanse i Księgowość"), UserInteraction.LastTitle);

            UserInteraction.Answer = InteractionResult.No;
            // Answering No fails, and the result's text carries the login exception message.
            var result = FDatabase.RaiseDisableInstalledNotRegisteredModules(new[] { "HMF" });
            Assert.False(result.Success);
            Assert.Contains(Sage50cResource.NotLoadedExceptedModulesLoginException, result.ToString());
        }

        [Fact]
        public void JpkSFModuleForFKInitializesInItsScope()
        {
            var module = new JPK_SFModule4FK(new UnityContainer(), new RegionManager());

            module.Initialize();

            // Initializing adds the module as the last entry of the scope's list.
            Assert.Same(module, ModuleInitializeScope.InitializedModules.Last());
        }
    }
}
