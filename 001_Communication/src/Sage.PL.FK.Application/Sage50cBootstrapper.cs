/*
 * Starts the desktop application with Prism and Unity, and can run in a mode without a user
 * interface when isOleVersion is set. The constructor subscribes to static company, database and
 * permission events. Run then drives the Prism sequence: it creates the module catalog from a
 * configured folder, registers services in the container, adds modules in dependency order and
 * initializes them. The OLE flag controls which navigator is registered, whether the UI modules
 * and services are added, and whether the GUI is enabled. A shared flag ties together the handlers
 * that load and unload version-registering modules during a database and company upgrade.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Unity;
using SymfoniaUpdateClient;
using SymfoniaUpdateClient.Interfaces;
using SymfoniaUpdateModule;
using Symfonia.Common.Application;
using Symfonia.Common.DAL;
using Symfonia.Common.Defs;
using Symfonia.Common.Resources;
using Symfonia.Common.Subjects;
using Symfonia.Common.Subjects.Company;
using Symfonia.Common.UI.Controls;
using Symfonia.Common.UI.Controls.Interfaces;
using Symfonia.Common.Users;
using Symfonia.PL.Common.eArchive;
using Contacts.FK.Module;
using Sage.PL.Administration.ApplicationLayer.Services;
using Sage.PL.Administration.BusinessLayer;
using Sage.PL.Administration.Interfaces;
using Sage.PL.Administration.Interfaces.Services;
using Sage.PL.Administration.SQL.Module;
using Sage.PL.Anonymization.SQL.Module;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Links;
using Sage.PL.BackupOnline.Service;
using Sage.PL.Common;
using Sage.PL.Common.Application;
using Sage.PL.Common.Cryptography;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.Cryptography;
using Sage.PL.Common.Metadata.Module;
using Sage.PL.Common.Module;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.Common.Tools;
using Sage.PL.Common.Wpf;
using Sage.PL.Company.Interfaces;
using Sage.PL.Company.Interfaces.Repositories;
using Sage.PL.Company.Interfaces.Services;
using Sage.PL.Company.SQL.DAL;
using Sage.PL.Company.SQL.Module;
using Sage.PL.Database.Interfaces;
using Sage.PL.Database.SQL.Module;
using Sage.PL.Forte.Dictionaries.SQL.Module;
using Sage.PL.LockService.Module;
using Sage.PL.MFCApplication.ShellNavigator;
using Sage.PL.Navigation.Interfaces;
using Sage.PL.Navigation.WPF.Module;
using Sage.PL.Forte.FK.Module;
using Sage.PL.FK.Api.Module;
using Sage.PL.FK.ManagedExtensions;
using Sage.PL.FK.ManagedExtensions.Repositories;
using Sage.PL.FK.ManagedExtensions.Services;
using Sage.PL.VatRegister.Modules;
using Sage.PL.OnlineLicencing.Interfaces;
using Sage.PL.OnlineLicencing.SQL.Module;
using Sage.PL.RMK.Module;
using Sage.PL.SplashAndLogin.Controls;
using Sage.PL.Tools;
using Sage.PL.Users.Interfaces;
using Sage.PL.Users.Interfaces.Repositories;
using Sage.PL.Users.Interfaces.Services;
using Sage.PL.Users.DAL.Repositories;
using Sage.PL.Users.ApplicationLayer.Interceptors;
using Sage.PL.Users.ApplicationLayer.Services;
using Sage.PL.Users.Module;
using Sage.PL.Forte.Subjects.Module;
using Sage.PL.FK.Application.Properties;
using ICMNLibsRunParams = Sage.PL.CMNLibs.Interfaces.ICMNLibsRunParams;
using Sage.PL.Common.Business.Module;

namespace Sage.PL.FK.Application
{
    public class Sage50cBootstrapper : CommonSessionAwareBootstrapper
    {
        /// <summary>
        /// Must be set before Run, because ConfigureContainer and ConfigureModuleCatalog read it.
        /// When true, the headless navigator is registered, the UI services and modules are
        /// skipped, and the session is marked as having no GUI.
        /// </summary>
        public bool isOleVersion;

        private List<Type> _externalModules;

        public object ConfigurationManager { get; private set; }

        /// <summary>
        /// Moduły rejestrujące wersję dla firmy, która jest właśnie konwertowana.
        /// </summary>
        private bool versionRegisteringModulesLoaded;
        /// <summary>
        /// A null list means no extra modules. A non-null list is added to the catalog ahead of the
        /// core modules, but Prism still orders initialization by the declared dependencies.
        /// </summary>
        public Sage50cBootstrapper(List<Type> externalModules = null)
        {
            using (new PerformanceMeterScope("Sage50cBootstrapper.Constructor()"))
            {
                // The list is kept by reference and only read later, in ConfigureModuleCatalog.
                _externalModules = externalModules;

                applicationInfo = new Sage50cApplicationInfo();
                productLineInfo = applicationInfo;

                // These are wildcard type-name patterns for the base class's exception logging.
                // Matching is done by the base class.
                TypeNamesToLogExceptions.AddRange(new [] { "Sage.PL.FK.*", "Sage.PL.Forte.FK.*" });

                // FApplication.Info.AdministrationModule musi byc ustawiony zanim cokolwiek zostanie wykonane
                FApplication.Info.AdministrationModule = true;

                // ustawiamy parametr żeby nie wyłączać nie zainstalowanych - z racji tego że nie ustawiamy wartości
                // i obsługujemy to zdarzenie w aplikacji (FK)
                FDatabase.AutomaticallyDisableNotInstalledModules = false;
                // Modules that are installed but not registered still reach
                // FDatabase_DisableInstalledNotRegisteredModules, which asks the user before they
                // are disabled.
                FDatabase.AutomaticallyDisableNotRegisteredModules = true;

                //pozwala na wykonanie akcji po podłączeniu firmy
                FCompany.StartingDBAndCompanyUpgrade += FCompany_StartingDBAndCompanyUpgrade;
                // These handlers are attached to static events and never detached, so they stay
                // active for the life of the process. Together they maintain
                // versionRegisteringModulesLoaded.
                FCompany.CantStartDBAndCompanyUpgrade += FCompany_CantStartDBAndCompanyUpgrade;
                FCompany.UpgradeDBAndCompanyNeeded += FCompany_UpgradeDBAndCompanyNeeded;
                FDatabase.DisableInstalledNotRegisteredModules += FDatabase_DisableInstalledNotRegisteredModules;
                FPermissions.PermissionsChanging += FPermissions_PermissionsChanging;
            }
        }

        public override void Run(bool runWithDefaultConfiguration)
        {
            using (new PerformanceMeterScope("Sage50cBootstrapper.Run()"))
            {
                // base.Run calls the overridden catalog, container, module and shell steps below,
                // so the flag set afterwards overrides anything those steps or the modules set.
                base.Run(runWithDefaultConfiguration);

                // wymuszamy ustawienie po wykonaniu Run() ponieważ jako aplikacja startowa zostanie ustawiona
                // aplikacja wystartowana jako pierwsza
                FModulesVersions.VerifySystemVersion = true;
            }
        }

        protected override void ConfigureContainer()
        {
            using (new PerformanceMeterScope("Sage50cBootstrapper.ConfigureContainer()"))
            {
                base.ConfigureContainer();

                #region Backoffice Module

                // The permission GUID registered here is the same one
                // FPermissions_PermissionsChanging uses to stop users from removing their own
                // access.
                Container.RegisterInstance<IModuleRightToCheck>(new ModuleRightToCheck(Sage50cConstants.PermissionToModuleGuid));

                #endregion

                // ContainerControlledLifetimeManager makes each registration a container-wide
                // singleton. Registrations without a lifetime manager produce a new instance on
                // every resolve.
                Container.RegisterType<IProductLineInfo, Sage50cApplicationInfo>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IApplicationInfo, Sage50cApplicationInfo>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IModuleLicenceCode, Sage50cApplicationInfo>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IUIApplicationInfo, Sage50cUIApplicationInfo>();

                Container.RegisterType<IBusinessLine, ProductBusinessLine>();

                Container.RegisterType<IApplicationFolders, ApplicationFolders>();


                // In OLE mode a navigator without a GUI is used. Otherwise the MDI one is used.
                // Either way it is a singleton, and InitializeModules resolves it.
                if (isOleVersion)
                {
                    Container.RegisterType<IShellNavigator, ShellNavigatorNoGUI>(new ContainerControlledLifetimeManager());
                }
                else
                {
                    Container.RegisterType<IShellNavigator, ShellNavigatorHM>(new ContainerControlledLifetimeManager());
                }
                Container.RegisterType<IShellNavigator2, ShellNavigator2>(new ContainerControlledLifetimeManager());

                Container.RegisterType<IShowWindow, CMNShowWindow>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IShowMessage, DXShowMessage>();
                Container.RegisterType<IExceptionHandler, ExceptionHandler>();
                // Mapping the enumerable to an array makes Unity inject every named
                // IExceptionHandlerPlugin registration. If none are registered, the array is
                // empty.
                Container.RegisterType<IEnumerable<IExceptionHandlerPlugin>, IExceptionHandlerPlugin[]>();
                Container.RegisterType<ICMNLibsRunParams, CMNLibsRunParams>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IModulesExtender, ModulesExtender>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IModulesContainer, ModulesContainer>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IAppStateManager, AppStateManager>(new ContainerControlledLifetimeManager());

                // This registration goes through a shared helper rather than a direct RegisterType
                // call. It passes its own singleton lifetime manager.
                CommonRegistration.RegisterTypeWithOurPolicy<ISymmetricCryptographyService, DefaultSymmetricCryptographyService>(Container, new ContainerControlledLifetimeManager());


                // The UI-only registrations (company creation, splash, help, company data and
                // update controller) are made only in the full GUI mode.
                if (isOleVersion == false)
                {
                    ConfigureFKContainer();
                }

                //backoffice
                Container.RegisterType<ILicencesAdminApp, LicencesAdminApp>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IUsersModuleRunParams, UsersModuleRunParams>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IDBAdmin, Sage50cDBAdmin>(new ContainerControlledLifetimeManager());
                Container.RegisterType<ICompanyDataListService, Sage50cCompanyInfoService>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IDisconnectCompanyService, DisconnectCompanyService>(new ContainerControlledLifetimeManager());

                Container.RegisterType<ICompanyListService, FKCompanyListService>(new ContainerControlledLifetimeManager());

                Container.RegisterType<IOperationsRepository, OperationsRepository>();
                Container.RegisterType<IPermissionsRepository, PermissionsRepository>();
                Container.RegisterType<IUsersService, UsersService>();

                Container.RegisterType<ILoginService, FKLoginService>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IPermissionsManager, PermissionsManager>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IOperationIdFromStringDecoder, OperationIdFromStringDecoder>(new ContainerControlledLifetimeManager());

                Container.RegisterType<IAppNavigator, MfcMdiAppNavigator>(new ContainerControlledLifetimeManager());

                //CaridIndexes
                Container.RegisterType<ICardIndexViewSelector, CardIndexViewSelectorRepository>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IOnlineBackupService, OnlineBackupService>();
                // The link configurator comes from the Mocks namespace and is registered as a
                // singleton for every mode.
                Container.RegisterType<ILinkConfigurator, Mocks.LinkConfigurator>(new ContainerControlledLifetimeManager());

                // Resolving the run parameters here forces the singleton to be built before any
                // module asks for it. The result is not kept.
                Container.Resolve<ICMNLibsRunParams>();

                var session = Container.Resolve<ISessionWithGUI>();
                // The GUI is enabled only in non-OLE mode and only when the runner shows the
                // splash. For example, OLE mode with the splash flag on still sets WithGUI to
                // false.
                session.WithGUI = (isOleVersion == false) && BootstrapperRunner.ShowSplash;
                // Online help settings are static and are configured only when the application has
                // a user interface.
                if (!isOleVersion)
                {
                    HelpProvider.OnlineHelp = true;
                    HelpProvider.ModuleCode = "s50";
                    HelpProvider.ModuleVersion = "-";
                    HelpProvider.ProductLine = "Sage50c";
                }

            }
        }

        /// <summary>
        /// Runs only from ConfigureContainer in non-OLE mode. It registers company creation,
        /// splash, help, company data repositories and the update controller.
        /// </summary>
        protected void ConfigureFKContainer()
        {
            Container.RegisterType<ICreateCompany, Sage50cCreateCompany>(new ContainerControlledLifetimeManager());

            Container.RegisterType<ISplashViewModelParameters, SplashViewModelParameters>();
            Container.RegisterType<IHelpOnline, HelpOnlineID>(new ContainerControlledLifetimeManager());

            Container.RegisterType<ICompanyDataRepository, SERPCompanyRepository>(new ContainerControlledLifetimeManager());
            Container.RegisterType<Sage.PL.JPK_SF.Interfaces.Repositories.ICompanyDataRepository, JpkSFCompanyDataRepository>(new ContainerControlledLifetimeManager());
            // This is a named registration under "Company". Only a resolve that asks for that name
            // gets this mapping, and it is transient because no lifetime manager is given.
            Container.RegisterType<Sage.PL.JPK_SF.Interfaces.Repositories.ICompanyDataFormulaRepository, JpkSFCompanyDataRepository>("Company");

            // One controller instance is registered under both its concrete type and
            // IApplicationUpdateController, so both resolve to the same object.
            var fkUpdateController = new FKUpdateController();
            Container.RegisterInstance(fkUpdateController);
            Container.RegisterInstance<IApplicationUpdateController>(fkUpdateController);
            TelemetryServiceSetuper.Setup(Container);
        }

        protected override void ConfigureModuleCatalog()
        {
            using (new PerformanceMeterScope("Sage50cBootstrapper.ConfigureModuleCatalog()"))
            {
                // The cast requires the catalog returned by CreateModuleCatalog to be a
                // ModuleCatalog. Otherwise it throws InvalidCastException.
                var moduleCatalog = (ModuleCatalog)ModuleCatalog;

                if (isOleVersion == false)
                {
                    moduleCatalog.AddModule(typeof(NavigationModule));
                }

                // External modules are added before the core database, user and company modules.
                if (_externalModules != null)
                {
                    foreach (var externalModuleType in _externalModules)
                    {
                        moduleCatalog.AddModule(externalModuleType);
                    }
                }


                //DatabseCore
                moduleCatalog.AddModule(typeof(DatabaseSQLModule));

                //Users
                moduleCatalog.AddModule(typeof(UsersExtendedSQLModule), "AdministrationSQLModule");

                //Company
                moduleCatalog.AddModule(typeof(CompanySQLModule));

                //LockService
                moduleCatalog.AddModule(typeof(LockServiceModule));

                //Administration
                moduleCatalog.AddModule(typeof(AdministrationSQLModule));

                //Users
                moduleCatalog.AddModule(typeof(UsersSQLModule));

                //ModuleBase
                moduleCatalog.AddModule(typeof(CommonModule));

                //Licences
                moduleCatalog.AddModule(typeof(OnlineLicencingSQLModule));

                moduleCatalog.AddModule(typeof(AnonymizationSQLModule));
                // The second argument names a dependency. Prism initializes
                // OnlineLicencingSQLModule before this module whatever the order in which they
                // were added.
                moduleCatalog.AddModule(typeof(Sage50cModule),"OnlineLicencingSQLModule");

                // The contact, calendar and remaining UI modules are added only in full GUI mode.
                // The licencing check module has to come after the licence module, as its comment
                // states.
                if (isOleVersion == false)
                {
                    // moduly zarejestrowany na potrzeby kontaktu z pomoca techniczna
                    moduleCatalog.AddModule(typeof(ContactManagerRegistrationModule));

                    // sprawdzanie czy mozna uruchomic modul kontakty z pomoca techniczna
                    // musi sie znalezc za modulem obslugujacym Licencje
                    moduleCatalog.AddModule(typeof(ContactManagerLicencingModule));

                    moduleCatalog.AddModule(typeof(ContactManagerBaseModuleFK));

                    moduleCatalog.AddModule(typeof(ContactsSQLModuleFK));

                    moduleCatalog.AddModule(typeof(CalendarSQLModuleFK));

                    ConfigureModuleFKCatalog();
                }
            }
        }
        /// <summary>
        /// Called only from the non-OLE branch of ConfigureModuleCatalog, so the inner check
        /// repeats a condition that already holds.
        /// </summary>
        protected void ConfigureModuleFKCatalog()
        {
            var moduleCatalog = (ModuleCatalog)ModuleCatalog;

            if (!isOleVersion)
            {
#pragma warning disable TUN001 // Stosuj elementy oznaczone obsoletą informacją
                moduleCatalog.AddModule(typeof(Sage.PL.FK.ManagedExtensions.FkCoreUIModule));
#pragma warning restore TUN001 // Stosuj elementy oznaczone obsoletą informacją

                moduleCatalog.AddModule(typeof(FKApiModule));

                moduleCatalog.AddModule(typeof(VatRegBaseModule));
                moduleCatalog.AddModule(typeof(VatRegModule));
                moduleCatalog.AddModule(typeof(Sage.PL.O365.Module.O365Module));
                moduleCatalog.AddModule(typeof(RmkModule));

                moduleCatalog.AddModule(typeof(Sage.PL.Common.Module.UserOperationsHistoryCommonModule));

                // nowy jest robiony na podstawie dotychczasowego OLE JPK_SF
                moduleCatalog.AddModule(typeof(JPK_SFModule4FK));
                moduleCatalog.AddModule(typeof(Forte.FK.Module.JPK_SF.FK_JPK_SF_Module));

                moduleCatalog.AddModule(typeof(SubjectsSQLModule));

                //API Waluty
                moduleCatalog.AddModule(typeof(Sage.PL.FK.Api.CurrenciesValuationModule.Module));

                // These modules are given by name and an assembly-qualified type string instead of
                // typeof. Their assembly is loaded by Prism when the modules are initialized, not
                // linked at compile time.
                moduleCatalog.AddModule("BIModule", "Sage.PL.Forte.BI.Module.BIModule, Sage.PL.Forte.BI.Module, PublicKeyToken=25d14b7fd03bed92");
                moduleCatalog.AddModule("BIRegistrationModule", "Sage.PL.Forte.BI.Module.BIRegistrationModule, Sage.PL.Forte.BI.Module, PublicKeyToken=25d14b7fd03bed92");

                moduleCatalog.AddModule(typeof(DictionariesSQLModule));


                //ModuleBase
                moduleCatalog.AddModule(typeof(BusinessSQLModule));

                //ModuleBase
                moduleCatalog.AddModule(typeof(MetadataModule));

                //SymfoniaUpdateModule
                moduleCatalog.AddModule(typeof(SymfoniaUpdateModule.SymfoniaUpdateModule));

                moduleCatalog.AddModule(typeof(Symfonia.PL.Common.eArchive.Module.eArchiveModule));
            }
        }
        /// <summary>
        /// Reads the ModulesPath setting. A relative value is resolved against the application base
        /// directory; for example "Modules" becomes BaseDirectory\Modules. If that folder exists
        /// and is readable, it returns a directory catalog that discovers modules there.
        /// </summary>
        protected override IModuleCatalog CreateModuleCatalog()
        {
            using (new PerformanceMeterScope("Sage50cBootstrapper.CreateModuleCatalog()"))
            {
                var modulesPath = System.Configuration.ConfigurationManager.AppSettings["ModulesPath"];

                // IsPathRooted is checked first, but an empty or missing setting is left untouched
                // and falls through to the plain catalog without any message.
                if (!System.IO.Path.IsPathRooted(modulesPath) && !string.IsNullOrEmpty(modulesPath))
                {
                    modulesPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, modulesPath);
                }

                if (!string.IsNullOrEmpty(modulesPath) && System.IO.Directory.Exists(modulesPath))
                {
                    if (DirectoryPermissionChecker.checkReadPermissionForDirectory(modulesPath))
                    {
                        var prioritizedDirectoryModuleCatalog = new PrioritizedDirectoryModuleCatalog();
                        prioritizedDirectoryModuleCatalog.ModulePath = modulesPath;
                        return prioritizedDirectoryModuleCatalog;
                    }
                    else
                    {
                        // An unreadable folder shows an error and then falls back to the plain
                        // catalog, so startup continues without discovered modules.
                        System.Windows.MessageBox.Show(
                           "Brak uprawnień odczytu do katalogu: " + modulesPath,
                           "Brak dostępu",
                           MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else if (!string.IsNullOrEmpty(modulesPath))
                {
                    // By this point a relative setting has already been combined with the base
                    // directory, so the message shows the absolute path that was checked.
                    System.Windows.MessageBox.Show(
                        "Katalog " + System.IO.Path.GetFullPath(modulesPath) + " nie istnieje",
                        "Brak katalogu",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }


                // Also reached when the setting is empty. Only the modules added in
                // ConfigureModuleCatalog will load.
                return new ModuleCatalog();
            }
        }

        /// <summary>
        /// No WPF shell is created. With a null shell, Prism's Run skips the shell-dependent steps.
        /// </summary>
        protected override DependencyObject CreateShell()
        {
            return null;
        }

        /// <summary>
        /// After Prism initializes the modules, this registers the licence validator, logs the
        /// catalog and builds the navigator.
        /// </summary>
        protected override void InitializeModules()
        {
            using (new PerformanceMeterScope("Sage50cBootstrapper.InitializeModules()"))
            {
                base.InitializeModules();

                // This is registered after module initialization, so it replaces any mapping for
                // ILicenceToRegisterValidator that a module made.
                Container.RegisterType<ILicenceToRegisterValidator, Sage50cLicenceToRegisterValidator>(new ContainerControlledLifetimeManager());

                StringBuilder modulesText = new StringBuilder();
                modulesText.AppendLine("Loaded PRISM modules:");
                // Every catalog entry is logged with its name and type, one line each, as a single
                // debug message.
                foreach (var module in ModuleCatalog.Modules)
                {
                    modulesText.AppendLine(string.Format("{0}, {1}", module.ModuleName, module.ModuleType));
                }
                Logger.Log(modulesText.ToString(), Category.Debug, Priority.Medium);

                // The shell navigator singleton is created only now, after every module's
                // registrations are in place. The instance is kept by the container.
                Container.Resolve<IShellNavigator>();
            }
        }

        protected override void InitializeShell()
        {
            base.InitializeShell();
        }

        /// <summary>
        /// An empty override stops the base class from showing its own splash screen.
        /// </summary>
        protected override void ShowSplash()
        {
        }

        /// <summary>
        /// Loads the version-registering modules at most once while the flag is false, and adds
        /// their result to this handler's result. Later calls return an empty result until one of
        /// the other handlers resets the flag.
        /// </summary>
        IResult FCompany_StartingDBAndCompanyUpgrade(object sender, StartingDBAndCompanyUpgradeEventArgs args)
        {
            //ta metoda wykona się tylko raz

            var result = CResult.New(nameof(Sage50cBootstrapper) + "." + nameof(FCompany_StartingDBAndCompanyUpgrade));

            if (!versionRegisteringModulesLoaded)
            {
                result.Add(new Sage50cUpgradeCompany().LoadVersionRegisteringModules());
                versionRegisteringModulesLoaded = true;
            }

            return result;
        }

        /// <summary>
        /// Unloads only if the start handler loaded the modules, then clears the flag so a later
        /// upgrade can load them again.
        /// </summary>
        IResult FCompany_CantStartDBAndCompanyUpgrade(object sender, CantStartDBAndCompanyUpgradeEventArgs args)
        {
            //tutaj mozna wykonywac teraz w przypadku gdy sie nie powiodlo - wykonuje się tylko raz

            var result = CResult.New(nameof(Sage50cBootstrapper) + "." + nameof(FCompany_CantStartDBAndCompanyUpgrade));

            if (versionRegisteringModulesLoaded)
            {
                result.Add(new Sage50cUpgradeCompany().UnloadVersionRegisteringModules());
                versionRegisteringModulesLoaded = false;
            }

            return result;
        }

        /// <summary>
        /// Upgrades the modules listed in the event arguments.
        /// </summary>
        IResult FCompany_UpgradeDBAndCompanyNeeded(object sender, UpgradeDBAndCompanyNeededEventArgs args)
        {
            //to będzie wykonane tylko w przypadku gdy została podłączona firma taka na którą trzeba wykonać UPdejt

            var result = CResult.New("Konwersja bazy danych i firmy jeżeli jest potrzebna");

            try
            {
                // With null arguments or no module map, no upgrade is run, but the finally block
                // still unloads.
                if (args != null && args.ModulesToInstallOrUpgrade != null)
                {
                    result.Add(new Sage50cUpgradeCompany().Upgrade(args.ModulesToInstallOrUpgrade.Values));
                }
            }
            finally
            {
                // The finally block unloads the version-registering modules even if Upgrade
                // throws, so they are never left loaded after the attempt.
                if (versionRegisteringModulesLoaded)
                {
                    result.Add(new Sage50cUpgradeCompany().UnloadVersionRegisteringModules());
                    versionRegisteringModulesLoaded = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Only deletions are checked. The handler finds the current user id and the operation for
        /// the module permission GUID.
        /// </summary>
        private void FPermissions_PermissionsChanging(object sender, CancelPermissionsChangingEventArgs e)
        {
            var result = CResult.New("Sage50c zmiana praw efektywnych");

            if (e.ChangeType == DataChangeType.Deleting)
            {
                // brak mozliwosci odebrania sobie praw do modulu Sage50c
                result.AddAndVerify(FLoginService.GetCurrentUserIdWithoutLogon(out var currentUserId));
                result.AddAndVerify(FEKOperations.GetOperation(new CIdentifier(Sage50cConstants.PermissionToModuleGuid), out var oper));

                // If any row deletes that operation for the current user, the change is cancelled
                // with a message. For example, user 7 removing their own right to operation 42 is
                // cancelled, while removing user 8's right is allowed.
                if (e.ChangesTable.FirstOrDefault(r => r.OperId.Equals(oper.Id.IntId) && r.UserId.Equals(currentUserId.IntId)) != null)
                {
                    e.CancelChange(oper.Id, Resources.ProhibitedOwnPermissionDelete);
                }
            }
        }
        /// <summary>
        /// Lists the affected module names, for example "A, B", and asks a Yes/No warning question.
        /// </summary>
        private IResult FDatabase_DisableInstalledNotRegisteredModules(object sender, DisableModulesEventArgs args)
        {
            var result = CResult.New("{0} - wyłączanie niezarejestrowaynch modułów", FResources.ModuleNameWithCompanyAndProductLine);
            var modulesNames = string.Join(", ", args.ModulesNames);
            if (UserInteraction.ShowMessage(
                SCTUtility.FormatString(Sage50cResource.DisableInstalledNotRegisteredModulesQuestion, modulesNames, FResources.ModuleNameWithCompanyAndProductLine),
                SCTUtility.FormatString(Sage50cResource.DisableInstalledNotRegisteredModulesTitle, FResources.ModuleNameWithCompanyAndProductLine), PossibleInteractions.YesNo, InteractionType.Warning) != InteractionResult.Yes)
            {
                // Any answer other than Yes adds an exception to the result. Yes returns a result
                // with no entries added.
                result.Add(new Exception(Sage50cResource.NotLoadedExceptedModulesLoginException));
            }

            return result;
        }
    }
}
