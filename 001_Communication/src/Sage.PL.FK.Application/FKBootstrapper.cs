/*
 * Bootstraps the finance-and-accounting application on Prism with a Unity container. It registers
 * application services, builds the module catalog from a configured directory, a fixed list and
 * optional caller-supplied module types, then lets the base class initialize the modules. The
 * public isOleVersion flag switches between a full desktop run and a run without GUI. When it is
 * set, a non-GUI shell navigator is used, FK-specific registrations plus the navigation and FK
 * modules are skipped, the session is marked as without GUI and help settings are left alone.
 * Container setup and catalog configuration read the flag, so it must be set before Run is called.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using Symfonia.Common.UI.Controls.Interfaces;
using Sage.PL.Common.Tools;
using Sage.PL.Tools;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Links;
using Sage.PL.Common.Application;
using Sage.PL.Administration.BusinessLayer;
using Sage.PL.Common.Cryptography;
using Sage.PL.Database.Interfaces;
using Sage.PL.JPK_SF.Interfaces.Repositories;
using Sage.PL.OnlineLicencing.Interfaces;
using Sage.PL.CMNLibs.Interfaces;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.Cryptography;
using Sage.PL.Company.Interfaces.Repositories;
using Sage.PL.Company.Interfaces.Services;
using Sage.PL.FK.Application.Mocks;
using Sage.PL.FK.ManagedExtensions;
using Sage.PL.FK.ManagedExtensions.Repositories;
using Sage.PL.FK.ManagedExtensions.Services;
using Sage.PL.Navigation.Interfaces;
using Sage.PL.SplashAndLogin.Controls;
using Sage.PL.Users.Interfaces;
using Sage.PL.Users.Interfaces.Repositories;
using Sage.PL.Users.Interfaces.Services;
using Sage.PL.Users.DAL.Repositories;
using Sage.PL.Users.ApplicationLayer.Services;
using Sage.PL.MFCApplication.ShellNavigator;
using Sage.PL.Common.Styles.Generic.Behaviors;
using SymfoniaUpdateClient.Interfaces;
using Sage.PL.Navigation.WPF.Module;
using Sage.PL.Database.SQL.Module;
using Sage.PL.Users.Module;
using Sage.PL.Company.SQL.Module;
using Sage.PL.LockService.Module;
using Sage.PL.Common.Module;
using Sage.PL.OnlineLicencing.SQL.Module;
using Sage.PL.Anonymization.SQL.Module;
using Sage.PL.Forte.FK.Module;
using Contacts.FK.Module;
using Sage.PL.FK.Api.Module;
using Sage.PL.VatRegister.Modules;
using Sage.PL.RMK.Module;
using Sage.PL.Forte.Subjects.Module;
using Sage.PL.Forte.Dictionaries.SQL.Module;
using Sage.PL.Common.Metadata.Module;
using SymfoniaUpdateModule;
using Symfonia.PL.Common.eArchive.Module;
using Sage.PL.JPK_SF.Module;
using Sage.PL.Forte.FK.Module.JPK_SF;
using System.Resources;
using Sage.PL.Common.Business.Module;

namespace Sage.PL.FK.Application
{
    public class FKBootstrapper : CommonSessionAwareBootstrapper
    {
        /// <summary>
        /// Public and mutable. It must be assigned before Run, because ConfigureContainer,
        /// ConfigureModuleCatalog and ConfigureModuleFKCatalog all branch on it.
        /// </summary>
        public bool isOleVersion = false;

        /// <summary>
        /// Optional extra module types. Null means none and is checked before use in
        /// ConfigureModuleCatalog.
        /// </summary>
        private readonly List<Type> _externalModules;

        public object ConfigurationManager { get; private set; }

        public FKBootstrapper(List<Type> externalModules = null)
        {
            _externalModules = externalModules;

            // One FKApplicationInfo object serves as both the application info and the product
            // line info held by the base class.
            applicationInfo = new FKApplicationInfo();
            productLineInfo = applicationInfo;

            // Extends the inherited list of type-name patterns with wildcard patterns for both FK
            // namespaces.
            TypeNamesToLogExceptions.AddRange(new[] { "Sage.PL.FK.*", "Sage.PL.Forte.FK.*" });
        }

        public override void Run(bool runWithDefaultConfiguration)
        {
            // Times the whole base run, including the overridden steps it calls, inside one
            // performance meter scope.
            using (new PerformanceMeterScope("FKBootstrapper.Run()"))
            {
                base.Run(runWithDefaultConfiguration);
            }
        }

        protected override DependencyObject CreateShell()
        {
            // Returns null, so this bootstrapper creates no WPF shell object.
            return null;
        }

        protected override void ConfigureContainer()
        {
            using (new PerformanceMeterScope("FKBootstrapper.ConfigureContainer()"))
            {
                // Base registrations come first so the ones below can add to or replace them. The
                // Resolve calls at the end rely on every registration made before them.
                base.ConfigureContainer();

                Container.RegisterInstance<IModuleRightToCheck>(new ModuleRightToCheck(FKConstants.PermissionToModuleGuid));

                // Resolving IApplicationInfo from the container creates its own FKApplicationInfo
                // rather than returning the object made in the constructor; the distribution is
                // static, so all instances agree on it.
                Container.RegisterType<IApplicationInfo, FKApplicationInfo>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IProductLineInfo, FKApplicationInfo>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IUIApplicationInfo, FKUIApplicationInfo>();
                Container.RegisterType<IBusinessLine, ProductBusinessLine>();
                Container.RegisterType<IApplicationFolders, ApplicationFolders>();

                // Both navigators are container-held singletons. The OLE run gets one without GUI,
                // the desktop run the HM navigator.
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
                Container.RegisterType<IShowMessage, Sage.PL.Common.Wpf.DXShowMessage>();
                Container.RegisterType<IExceptionHandler, ExceptionHandler>();
                // Mapping the sequence to an array makes Unity resolve it from all named
                // IExceptionHandlerPlugin registrations.
                Container.RegisterType<IEnumerable<IExceptionHandlerPlugin>, IExceptionHandlerPlugin[]>();
                // CMNLibsRunParams reads the application info and the current common server
                // session in its constructor. Those must be available when it is first resolved.
                Container.RegisterType<ICMNLibsRunParams, CMNLibsRunParams>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IModulesExtender, ModulesExtender>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IModulesContainer, ModulesContainer>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IAppStateManager, AppStateManager>(new ContainerControlledLifetimeManager());

                // Encroptions
                CommonRegistration.RegisterTypeWithOurPolicy<ISymmetricCryptographyService, DefaultSymmetricCryptographyService>(Container, new ContainerControlledLifetimeManager());

                if (!isOleVersion)
                {
                    // Splash parameters, online help, company data repositories, the update
                    // controller and telemetry are registered only for the desktop run.
                    ConfigureFKContainer();
                }
                Container.RegisterType<ILicencesAdminApp, LicencesAdminApp>(new ContainerControlledLifetimeManager());

                Container.RegisterType<IUsersModuleRunParams, UsersModuleRunParams>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IOperationsRepository, OperationsRepository>();
                Container.RegisterType<IPermissionsRepository, PermissionsRepository>();
                Container.RegisterType<IUsersService, UsersService>();
                Container.RegisterType<ILoginService, FKLoginService>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IPermissionsManager, PermissionsManager>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IOperationIdFromStringDecoder, Sage.PL.Users.ApplicationLayer.Interceptors.OperationIdFromStringDecoder>(new ContainerControlledLifetimeManager());

                Container.RegisterType<IAppNavigator, MfcMdiAppNavigator>(new ContainerControlledLifetimeManager());

                Container.RegisterType<ICardIndexViewSelector, CardIndexViewSelectorRepository>(new ContainerControlledLifetimeManager());

                Container.RegisterType<ICompanyListService, FKCompanyListService>(new ContainerControlledLifetimeManager());

                Container.RegisterType<ILinkConfigurator, LinkConfigurator>(new ContainerControlledLifetimeManager());

                // Resolving here creates the run-params singleton during container setup. Its
                // constructor therefore reads the session now, not at its first later use.
                var runParams = Container.Resolve<ICMNLibsRunParams>();

                // The session has a GUI only in a desktop run with the splash flag on. For
                // example, isOleVersion false with ShowSplash false gives WithGUI false.
                Container.Resolve<ISessionWithGUI>().WithGUI = !isOleVersion && BootstrapperRunner.ShowSplash;

                IApplicationInfo appInfo = Container.Resolve<IApplicationInfo>();

                if (!isOleVersion)
                {
                    HelpProvider.OnlineHelp = true;
                    HelpProvider.ModuleCode = "fk";
                    HelpProvider.ProductLine = "ERP";
                    // The help version is the readable product version with dots turned into
                    // underscores. For example, a readable version 10.5 becomes 10_5.
                    HelpProvider.ModuleVersion = appInfo.ProductVersion.GetReadableVersion().Replace('.', '_');
                    HelpProvider.HelpUrl = "https://help.vendor.example/Help";
                }
            }
        }

        /// <summary>
        /// Called only from ConfigureContainer when isOleVersion is false, after the common
        /// registrations.
        /// </summary>
        protected void ConfigureFKContainer()
        {
            Container.RegisterType<ISplashViewModelParameters, SplashViewModelParameters>();
            Container.RegisterType<IHelpOnline, HelpOnlineID>(new ContainerControlledLifetimeManager());

            // Two different ICompanyDataRepository interfaces from separate namespaces are
            // registered, so both are fully qualified.
            Container.RegisterType<Sage.PL.Company.Interfaces.Repositories.ICompanyDataRepository, Sage.PL.Company.SQL.DAL.SERPCompanyRepository>(new ContainerControlledLifetimeManager());
            Container.RegisterType<Sage.PL.JPK_SF.Interfaces.Repositories.ICompanyDataRepository, JpkSFCompanyDataRepository>(new ContainerControlledLifetimeManager());
            // The same repository type is also mapped to the formula repository interface under
            // the name "Company". Only a resolve that asks for that name gets it.
            Container.RegisterType<Sage.PL.JPK_SF.Interfaces.Repositories.ICompanyDataFormulaRepository, JpkSFCompanyDataRepository>("Company");


            // A single controller instance is registered both as its concrete type and as
            // IApplicationUpdateController. Callers of either share its state and its
            // RetryRunUpdates event.
            var fkUpdateController = new FKUpdateController();
            //update
            Container.RegisterInstance<FKUpdateController>(fkUpdateController);

            Container.RegisterInstance<IApplicationUpdateController>(fkUpdateController);
            // Telemetry setup receives the container after the registrations above are in place.
            TelemetryServiceSetuper.Setup(Container);
        }

        /// <summary>
        /// The empty body makes the splash step of the run do nothing here.
        /// </summary>
        protected override void ShowSplash()
        {
        }

        // lista modułów ładowanych dynamicznie
        protected override IModuleCatalog CreateModuleCatalog()
        {
            // Whatever catalog is returned must derive from ModuleCatalog, because
            // ConfigureModuleCatalog casts to that type. A missing, empty, nonexistent or
            // unreadable ModulesPath falls back to an empty ModuleCatalog, and the last two cases
            // also show an error box.
            using (new PerformanceMeterScope("FKBootstrapper.CreateModuleCatalog()"))
            {
                string modulesPath = System.Configuration.ConfigurationManager.AppSettings["ModulesPath"];

                // A relative non-empty setting is resolved against the application base directory,
                // and a rooted one is kept. For example, "Modules" with base directory C:\App\
                // becomes C:\App\Modules. Path.IsPathRooted returns false for a null setting,
                // which the empty check then catches.
                if (!Path.IsPathRooted(modulesPath))
                {
                    if (!string.IsNullOrEmpty(modulesPath))
                    {
                        modulesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, modulesPath);
                    }
                }

                if (!string.IsNullOrEmpty(modulesPath))
                {
                    if (Directory.Exists(modulesPath))
                    {
                        if (DirectoryPermissionChecker.checkReadPermissionForDirectory(modulesPath))
                        {
                            // Directory-based catalog over that folder. The fixed modules from
                            // ConfigureModuleCatalog are added to this same catalog.
                            return new PrioritizedDirectoryModuleCatalog() { ModulePath = modulesPath };
                        }
                        else
                        {
                            MessageBox.Show("Brak uprawnień odczytu do katalogu: " + $@"{modulesPath}", "Brak dostępu", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                    else
                    {
                        // The full path is shown so the message names the exact folder that was
                        // looked for.
                        MessageBox.Show($@"Katalog {Path.GetFullPath(modulesPath)} nie istnieje", "Brak katalogu", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }

                return new ModuleCatalog();
            }
        }

        // rejestracja modułów
        protected override void ConfigureModuleCatalog()
        {
            using (new PerformanceMeterScope("FKBootstrapper.ConfigureModuleCatalog()"))
            {
                // The cast fails at run time if CreateModuleCatalog ever returns a catalog not
                // derived from ModuleCatalog.
                ModuleCatalog moduleCatalog = (ModuleCatalog)ModuleCatalog;

                //Core
                if (!isOleVersion)
                {
                    // Navigation is added only in the desktop run.
                    moduleCatalog.AddModule(typeof(NavigationModule));
                }

                //Dynamic Core Modules
                if (_externalModules != null)
                {
                    // External modules are added in list order, after navigation and before the
                    // database module.
                    foreach (Type externalModule in _externalModules)
                    {
                        moduleCatalog.AddModule(externalModule);
                    }
                }

                //Database
                moduleCatalog.AddModule(typeof(DatabaseSQLModule));

                //Users
                moduleCatalog.AddModule(typeof(UsersSQLModule));

                //Company
                moduleCatalog.AddModule(typeof(CompanySQLModule));

                //LockService
                moduleCatalog.AddModule(typeof(LockServiceModule));

                //Common
                moduleCatalog.AddModule(typeof(CommonModule));

                //licensing
                moduleCatalog.AddModule(typeof(OnlineLicencingSQLModule));

                //anonymization
                moduleCatalog.AddModule(typeof(AnonymizationSQLModule));

                //FK.ManagedExtensions
                moduleCatalog.AddModule(typeof(FKModule));

                //Kontakty
                moduleCatalog.AddModule(typeof(ContactManagerRegistrationModule));
                // The contacts modules are added in both the OLE and desktop runs.
                moduleCatalog.AddModule(typeof(ContactManagerLicencingModule));
                moduleCatalog.AddModule(typeof(ContactManagerBaseModuleFK));
                moduleCatalog.AddModule(typeof(ContactsSQLModuleFK));
                moduleCatalog.AddModule(typeof(CalendarSQLModuleFK));

                //FK.ManagedExtensions
                if (!isOleVersion)
                {
                    // FK modules are added last and only in the desktop run.
                    ConfigureModuleFKCatalog();
                }
            }
        }

        // rejestracja modułów FK
        protected void ConfigureModuleFKCatalog()
        {
            ModuleCatalog moduleCatalog = (ModuleCatalog)ModuleCatalog;

            // The flag is checked again, so a direct call during an OLE run adds nothing.
            if (!isOleVersion)
            {
                moduleCatalog.AddModule(typeof(FkCoreUIModule));

                //FunctionalityAccess
                moduleCatalog.AddModule(typeof(FKApiModule));

                // rejestr VAT
                moduleCatalog.AddModule(typeof(VatRegBaseModule));
                moduleCatalog.AddModule(typeof(VatRegModule));

                // RMK
                moduleCatalog.AddModule(typeof(RmkModule));

                moduleCatalog.AddModule(typeof(UserOperationsHistoryCommonModule));

                // JPK_SF
                moduleCatalog.AddModule(typeof(JPK_SFModule));
                moduleCatalog.AddModule(typeof(FK_JPK_SF_Module));

                //Subjects.Server
                moduleCatalog.AddModule(typeof(SubjectsSQLModule));

                moduleCatalog.AddModule(typeof(Sage.PL.FK.Api.CurrenciesValuationModule.Module));

                // BI
                moduleCatalog.AddModule("BIModule", "Sage.PL.Forte.BI.Module.BIModule, Sage.PL.Forte.BI.Module, PublicKeyToken=25d14b7fd03bed92");
                // The BI modules are registered by assembly-qualified type name, so their assembly
                // is referenced only as text rather than as a compile-time type like the other
                // modules.
                moduleCatalog.AddModule("BIRegistrationModule", "Sage.PL.Forte.BI.Module.BIRegistrationModule, Sage.PL.Forte.BI.Module, PublicKeyToken=25d14b7fd03bed92");

                //Dictionaries
                moduleCatalog.AddModule(typeof(DictionariesSQLModule));
                moduleCatalog.AddModule(typeof(BusinessSQLModule));

                // Metadata
                moduleCatalog.AddModule(typeof(MetadataModule));
                // Update
                moduleCatalog.AddModule(typeof(SymfoniaUpdateModule.SymfoniaUpdateModule));

                // Archive
                moduleCatalog.AddModule(typeof(eArchiveModule));
            }
        }

        protected override void InitializeModules()
        {
            using (new PerformanceMeterScope("FKBootstrapper.InitializeModules()"))
            {
                // Module initialization is timed separately from the whole run.
                base.InitializeModules();
            }
        }

        protected override void InitializeShell()
        {
            base.InitializeShell();
        }
    }
}
