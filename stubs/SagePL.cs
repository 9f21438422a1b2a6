// Stand-in for the host's Sage.PL platform libraries: application info, the session-aware bootstrapper,
// common tools, company and user services, repositories and navigators that the bootstrappers register.
// The services are plain classes of their interfaces; WPF parts (splash, help, navigators) are not rebuilt.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Security;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Unity;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.Common.Interfaces;
using Symfonia.Common.UI.Controls.Interfaces;

namespace Sage.PL.App.Interfaces.Enums
{
    public enum AppDistribution
    {
        Rtm
    }

    public enum SageProductLine
    {
        Finanse,
        Sage50c
    }
}

namespace Sage.PL.App.Interfaces
{
    public interface IProductLineInfo
    {
    }

    public interface IApplicationInfo : IProductLineInfo
    {
        string ModuleCode { get; }

        Version ProductVersion { get; }
    }

    public interface IUIApplicationInfo
    {
    }

    public interface IBusinessLine
    {
    }

    public interface IApplicationFolders
    {
    }

    public interface IAppNavigator
    {
    }

    public abstract class BaseApplicationInfo
    {
        public abstract string ProductName { get; }

        public abstract string ModuleCode { get; }

        public Version ProductVersion => GetType().Assembly.GetName().Version;

        public virtual string Copyright => GetType().Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;

        public abstract List<string> OuterCopyrights { get; }

        public abstract AppDistribution Distribution { get; }

        public abstract SageProductLine ProductLine { get; }
    }
}

namespace Sage.PL.App.Interfaces.Links
{
    public interface ILinkConfigurator
    {
    }
}

namespace Sage.PL.CMNLibs.Interfaces
{
    public interface ICMNLibsRunParams
    {
    }

    public abstract class CMNLibsRunParamsBase : ICMNLibsRunParams
    {
        public abstract string ClientId { get; }

        public abstract string SessionId { get; }

        public abstract bool UIAllowed { get; }

        public abstract ResourceManager DisplayResources { get; }

        public abstract bool RegisterForteModulesVersion { get; }

        protected void AddModulesToLoad(List<AssemblyName> modules)
        {
        }
    }
}

namespace Sage.PL.Common.Interfaces
{
    public interface IModuleRightToCheck
    {
    }

    public interface IExceptionHandler
    {
    }

    public interface IExceptionHandlerPlugin
    {
    }

    public interface IModulesContainer
    {
    }

    public interface IAppStateManager
    {
    }

    public interface IHelpOnline
    {
    }

    public interface IModulesExtender
    {
        void PostInitializeModules();

        void DeinitializeModules();
    }

    public interface ISessionWithGUI
    {
        bool WithGUI { set; }
    }
}

namespace Sage.PL.Common.Interfaces.CardIndex
{
    public interface ICardIndexViewSelector
    {
    }
}

namespace Sage.PL.Common.Interfaces.Cryptography
{
    public interface ISymmetricCryptographyService
    {
    }
}

namespace Sage.PL.Common.Cryptography
{
    public class DefaultSymmetricCryptographyService : Sage.PL.Common.Interfaces.Cryptography.ISymmetricCryptographyService
    {
    }
}

namespace Sage.PL.Common.Application
{
    public abstract class CommonSessionAwareBootstrapper : UnityBootstrapper
    {
        protected IApplicationInfo applicationInfo;

        protected IProductLineInfo productLineInfo;

        protected List<string> TypeNamesToLogExceptions { get; } = new List<string>();

        public override void Run(bool runWithDefaultConfiguration)
        {
            ShowSplash();
            base.Run(runWithDefaultConfiguration);
        }

        protected virtual void ShowSplash()
        {
        }

        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();
            Container.RegisterType<ISessionWithGUI, SessionWithGUI>(new ContainerControlledLifetimeManager());
        }
    }

    public class SessionWithGUI : ISessionWithGUI
    {
        public bool WithGUI { get; set; }
    }

    public class ModuleInitializeScope : IDisposable
    {
        private readonly object module;

        public ModuleInitializeScope(object module)
        {
            this.module = module;
        }

        // moduły, których inicjalizacja się zakończyła
        public static List<object> InitializedModules { get; } = new List<object>();

        public void Dispose()
        {
            InitializedModules.Add(module);
        }
    }

    public class ModuleRightToCheck : IModuleRightToCheck
    {
        public ModuleRightToCheck(Guid moduleGuid)
        {
        }
    }

    public class ApplicationFolders : IApplicationFolders
    {
    }

    public class ExceptionHandler : IExceptionHandler
    {
    }

    public class ModulesExtender : IModulesExtender
    {
        public void PostInitializeModules()
        {
        }

        public void DeinitializeModules()
        {
        }
    }

    public class ModulesContainer : IModulesContainer
    {
    }

    public class AppStateManager : IAppStateManager
    {
    }

    // moduły z katalogu modułów mają pierwszeństwo przed dodanymi w kodzie
    public class PrioritizedDirectoryModuleCatalog : ModuleCatalog
    {
        public string ModulePath { get; set; }

        public override IEnumerable<ModuleInfo> Modules =>
            Directory.GetFiles(ModulePath, "*.dll")
                .SelectMany(f => Assembly.LoadFrom(f).GetExportedTypes())
                .Where(t => typeof(IModule).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => new ModuleInfo { ModuleName = t.Name, ModuleType = t.AssemblyQualifiedName, DependsOn = new string[0] })
                .Concat(base.Modules);
    }

    public static class CommonRegistration
    {
        public static IUnityContainer RegisterTypeWithOurPolicy<TFrom, TTo>(IUnityContainer container, LifetimeManager lifetimeManager) where TTo : TFrom
        {
            return container.RegisterType<TFrom, TTo>(lifetimeManager);
        }
    }

    // telemetria nie jest odtwarzana
    public static class TelemetryServiceSetuper
    {
        public static void Setup(IUnityContainer container)
        {
        }
    }
}

namespace Sage.PL.Common.Tools
{
    public static class StringExtensions
    {
        public static SecureString ConvertToSecureString(this string value)
        {
            var secure = new SecureString();
            foreach (var c in value)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }
    }

    public static class VersionExtensions
    {
        public static string GetReadableVersion(this Version version)
        {
            return version.ToString(3);
        }
    }

    public static class DirectoryPermissionChecker
    {
        public static bool checkReadPermissionForDirectory(string path)
        {
            try
            {
                Directory.GetFiles(path);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }

    public class HelpOnlineID : IHelpOnline
    {
    }
}

namespace Sage.PL.Tools
{
    public class PerformanceMeterScope : IDisposable
    {
        private readonly string name;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public PerformanceMeterScope(string name)
        {
            this.name = name;
        }

        public void Dispose()
        {
            Trace.WriteLine(name + ": " + stopwatch.ElapsedMilliseconds + " ms");
        }
    }
}

namespace Sage.PL.Common.Wpf
{
    public class DXShowMessage : IShowMessage
    {
    }
}

namespace Sage.PL.Common.Styles.Generic.Behaviors
{
    public static class HelpProvider
    {
        public static bool OnlineHelp { get; set; }
        public static string ModuleCode { get; set; }
        public static string ModuleVersion { get; set; }
        public static string ProductLine { get; set; }
        public static string HelpUrl { get; set; }
    }
}

namespace Sage.PL.SplashAndLogin.Controls
{
    // ekran powitalny (WPF) nie jest odtwarzany
    public static class SplashManager
    {
        public static bool IsVisible { get; private set; }

        public static void Hide()
        {
            IsVisible = false;
        }
    }

    public interface ISplashViewModelParameters
    {
    }

    public class SplashViewModelParameters : ISplashViewModelParameters
    {
    }
}

namespace Sage.PL.Navigation.Interfaces
{
    public interface IShellNavigator
    {
    }

    public interface IShellNavigator2
    {
    }
}

namespace Sage.PL.MFCApplication.ShellNavigator
{
    using Sage.PL.Navigation.Interfaces;

    public class ShellNavigatorNoGUI : IShellNavigator
    {
    }

    public class ShellNavigatorHM : IShellNavigator
    {
    }

    public class ShellNavigator2 : IShellNavigator2
    {
    }

    public class MfcMdiAppNavigator : IAppNavigator
    {
    }

    public class CMNShowWindow : IShowWindow
    {
    }
}

namespace Sage.PL.Database.Interfaces
{
    public interface IDBAdmin
    {
    }
}

namespace Sage.PL.Administration.Interfaces
{
    public interface ICompanyInfo
    {
    }
}

namespace Sage.PL.Administration.Interfaces.Services
{
    public interface ICompanyDataListService
    {
    }

    public interface ICompanyDataListServiceExt1 : ICompanyDataListService
    {
    }
}

namespace Sage.PL.Administration.BusinessLayer.Models
{
    public enum CompanyStatus
    {
        Available,
        UnAvailable,
        PermanentlyUnAvailable,
        Checking
    }

    public class CompanyInfo : Sage.PL.Administration.Interfaces.ICompanyInfo
    {
        public string CompanyName { get; set; }
        public string DatabaseVersion { get; set; }
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string[] VisibleModules { get; set; }
        public string DbAdminName { get; set; }
        public string DbUserName { get; set; }
        public SecureString DbAdminPassword { get; set; }
        public SecureString DbUserPassword { get; set; }
        public string CompanyNIP { get; set; }
        public string CompanyFullName { get; set; }
        public int? ArchCompanyId { get; set; }
        public CompanyStatus Status { get; set; }
    }
}

namespace Sage.PL.Administration.ApplicationLayer.Services
{
    public interface IDisconnectCompanyService
    {
    }

    public class DisconnectCompanyService : IDisconnectCompanyService
    {
    }
}

namespace Sage.PL.Administration.ApplicationLayer.Cache
{
    using Sage.PL.Administration.BusinessLayer.Models;

    public static class CompanyToOpenCache
    {
        // firmy gotowe do otwarcia, wg serwera i bazy
        public static Dictionary<string, CompanyInfo> Companies { get; } = new Dictionary<string, CompanyInfo>(StringComparer.InvariantCultureIgnoreCase);

        public static void AddOrRefresh(CompanyInfo company, bool open)
        {
            Companies[company.ServerName + "." + company.DatabaseName] = company;
        }
    }
}

namespace Sage.PL.BackupOnline.Service
{
    public interface IOnlineBackupService
    {
    }

    public class OnlineBackupService : IOnlineBackupService
    {
    }
}

namespace Sage.PL.Company.Interfaces
{
    public interface ICompanyInfo
    {
    }
}

namespace Sage.PL.Company.Interfaces.DTO
{
    public enum CompanyStatus
    {
        Maintance,
        Archived,
        Normal,
        Unknown
    }

    public class CompanyInfo : Sage.PL.Company.Interfaces.ICompanyInfo
    {
        public string CompanyName { get; set; }
        public string DatabaseVersion { get; set; }
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string[] VisibleModules { get; set; }
        public string DbAdminName { get; set; }
        public string DbUserName { get; set; }
        public SecureString DbAdminPassword { get; set; }
        public SecureString DbUserPassword { get; set; }
        public string CompanyNIP { get; set; }
        public string CompanyFullName { get; set; }
        public int? ArchCompanyId { get; set; }
        public CompanyStatus Status { get; set; }
    }
}

namespace Sage.PL.Company.Interfaces.Services
{
    public interface ICompanyListService
    {
    }

    public interface ICreateCompany
    {
    }
}

namespace Sage.PL.Company.Interfaces.Repositories
{
    public interface ICompanyDataRepository
    {
    }
}

namespace Sage.PL.Company.SQL.DAL
{
    public class SERPCompanyRepository : Sage.PL.Company.Interfaces.Repositories.ICompanyDataRepository
    {
    }
}

namespace Sage.PL.JPK_SF.Interfaces.Repositories
{
    public interface ICompanyDataRepository
    {
    }

    public interface ICompanyDataFormulaRepository
    {
    }
}

namespace Sage.PL.Users.Interfaces
{
    public interface IUsersModuleRunParams
    {
    }

    public interface IPermissionsManager
    {
    }

    public interface IOperationIdFromStringDecoder
    {
    }
}

namespace Sage.PL.Users.Interfaces.Repositories
{
    public interface IOperationsRepository
    {
    }

    public interface IPermissionsRepository
    {
    }
}

namespace Sage.PL.Users.Interfaces.Services
{
    public interface IUsersService
    {
    }

    public interface ILoginService
    {
    }
}

namespace Sage.PL.Users.DAL.Repositories
{
    using Sage.PL.Users.Interfaces.Repositories;

    public class OperationsRepository : IOperationsRepository
    {
    }

    public class PermissionsRepository : IPermissionsRepository
    {
    }
}

namespace Sage.PL.Users.ApplicationLayer.Services
{
    using Sage.PL.Users.Interfaces;
    using Sage.PL.Users.Interfaces.Services;

    public class UsersService : IUsersService
    {
    }

    public class PermissionsManager : IPermissionsManager
    {
    }
}

namespace Sage.PL.Users.ApplicationLayer.Interceptors
{
    public class OperationIdFromStringDecoder : Sage.PL.Users.Interfaces.IOperationIdFromStringDecoder
    {
    }
}

namespace Sage.PL.Users.Module
{
    public class UsersModuleRunParams : Sage.PL.Users.Interfaces.IUsersModuleRunParams
    {
    }
}

namespace Sage.PL.FK.ManagedExtensions.Services
{
    public class FKLoginService : Sage.PL.Users.Interfaces.Services.ILoginService
    {
    }
}

namespace Sage.PL.FK.ManagedExtensions.Repositories
{
    using Sage.PL.JPK_SF.Interfaces.Repositories;

    public class CardIndexViewSelectorRepository : Sage.PL.Common.Interfaces.CardIndex.ICardIndexViewSelector
    {
    }

    public class JpkSFCompanyDataRepository : ICompanyDataRepository, ICompanyDataFormulaRepository
    {
    }
}

namespace SymfoniaUpdateClient.Interfaces
{
    public interface IApplicationUpdateController
    {
    }
}
