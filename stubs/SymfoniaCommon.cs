// Stand-in for the host's common runtime (Symfonia.Common.*, Forte.ForteVersions): results, the session,
// the DAL with its configured databases, modules, users and permissions, company events, user interaction.
// What the host holds is plain state that the host's side sets; what the callers change is kept here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Symfonia.Common.Application;
using Symfonia.Common.Defs;

namespace Symfonia.Common.Defs
{
    public interface IResult
    {
        bool Success { get; }

        IResult Add(IResult result);

        IResult Add(Exception exception);

        IResult AddAndVerify(IResult result);
    }

    public delegate IResult ResultEventHandler<TArgs>(object sender, TArgs args);

    public class CResult : IResult
    {
        private CResult(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public List<IResult> Results { get; } = new List<IResult>();

        public List<Exception> Exceptions { get; } = new List<Exception>();

        public bool Success => Exceptions.Count == 0 && Results.All(r => r.Success);

        public static CResult New(string text)
        {
            return new CResult(text);
        }

        public static CResult New(string format, params object[] args)
        {
            return new CResult(string.Format(format, args));
        }

        public IResult Add(IResult result)
        {
            Results.Add(result);
            return this;
        }

        public IResult Add(Exception exception)
        {
            Exceptions.Add(exception);
            return this;
        }

        public IResult AddAndVerify(IResult result)
        {
            Add(result);
            if (!result.Success)
            {
                throw new InvalidOperationException(result.ToString());
            }
            return this;
        }

        public override string ToString()
        {
            return string.Join(Environment.NewLine, new[] { Text }.Concat(Exceptions.Select(e => e.Message)).Concat(Results.Where(r => !r.Success).Select(r => r.ToString())));
        }

        // wywołuje wszystkie obsługi zdarzenia i zbiera ich wyniki
        internal static IResult Raise<TArgs>(ResultEventHandler<TArgs> handlers, TArgs args)
        {
            var result = New(typeof(TArgs).Name);
            foreach (var handler in handlers?.GetInvocationList().Cast<ResultEventHandler<TArgs>>() ?? Enumerable.Empty<ResultEventHandler<TArgs>>())
            {
                result.Add(handler(null, args));
            }
            return result;
        }
    }

    public class CSession
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public CSession(string sessionId)
        {
            SessionId = sessionId;
        }

        public string SessionId { get; }

        public object this[string name]
        {
            set { data[name] = value; }
        }

        public T GetData<T>(string name)
        {
            return data.TryGetValue(name, out var value) ? (T)value : default(T);
        }
    }

    public class SessionArgs : EventArgs
    {
        public SessionArgs(string sessionId)
        {
            SessionId = sessionId;
        }

        public string SessionId { get; }
    }

    public static class FCommonServer
    {
        public static CSession CurrentSession { get; private set; }

        public static event EventHandler<SessionArgs> SessionOpened;

        // strona hosta: otwarcie sesji
        public static void OpenSession(string sessionId)
        {
            CurrentSession = new CSession(sessionId);
            SessionOpened?.Invoke(null, new SessionArgs(sessionId));
        }
    }

    public interface IIdentifier
    {
        int IntId { get; }
    }

    public class CIdentifier : IIdentifier
    {
        public CIdentifier(Guid guid, int intId = 0)
        {
            Guid = guid;
            IntId = intId;
        }

        public Guid Guid { get; }

        public int IntId { get; }
    }

    public enum DataChangeType
    {
        Updating,
        Deleting
    }

    public static class FCrypt
    {
        public static class Symmetric
        {
            private static readonly byte[] Key = Encoding.ASCII.GetBytes("Symfonia.Common.FCrypt.Symmetric");

            public static void EncryptString(ref string text)
            {
                using (var aes = Aes.Create())
                using (var encryptor = aes.CreateEncryptor(Key, new byte[16]))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    text = Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
                }
            }
        }
    }

    public static class SCTUtility
    {
        public static string FormatString(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}

namespace Symfonia.Common.DAL
{
    public enum DatabaseStatus
    {
        Available,
        UnAvailable,
        PermanentlyUnAvailable,
        Maintance,
        Archived,
        Normal
    }

    public interface IConfiguredDatabaseInfo
    {
        string FirmName { get; }
        string ServerName { get; }
        string DatabaseName { get; }
        Version SystemVersion { get; }
        string[] SelectedModules { get; }
        string ServerAndDatabaseName { get; }
    }

    public interface IConfiguredDatabaseInfo2
    {
        DatabaseStatus DataBaseStatus { get; }
        string SageDatabaseType { get; }
    }

    public interface IConfiguredDatabaseCompanyInfo
    {
        string CompanyNIP { get; }
        string CompanyFullName { get; }
        DatabaseStatus DataBaseStatus { get; }
        int? ArchCompanyId { get; }
    }

    public class DALPluginParameterHolderList : Dictionary<string, string>
    {
        public string GetHoldedStringValue(string name)
        {
            return TryGetValue(name, out var value) ? value : string.Empty;
        }
    }

    public delegate IResult EncryptStringMethod(string toCode, out string coded);

    public static class FDALPluginForteAppsDRUT
    {
        private static readonly string[] PasswordNames = { "SAPwd", "Password" };

        // strona hosta: parametry głównego pluginu każdej skonfigurowanej bazy, wg ServerAndDatabaseName
        public static Dictionary<string, DALPluginParameterHolderList> MainPluginParameters { get; } = new Dictionary<string, DALPluginParameterHolderList>(StringComparer.InvariantCultureIgnoreCase);

        // hasła oddawane są zakodowane metodą wołającego
        public static IResult GetMainPluginParameters(IConfiguredDatabaseInfo info, out DALPluginParameterHolderList parms, EncryptStringMethod encrypt)
        {
            var result = CResult.New("Pobranie parametrów głównego pluginu");
            parms = null;
            if (!MainPluginParameters.TryGetValue(info.ServerAndDatabaseName, out var stored))
            {
                return result.Add(new Exception("Brak parametrów pluginu dla bazy " + info.ServerAndDatabaseName));
            }
            parms = new DALPluginParameterHolderList();
            foreach (var parameter in stored)
            {
                var value = parameter.Value;
                if (PasswordNames.Contains(parameter.Key))
                {
                    result.AddAndVerify(encrypt(parameter.Value, out value));
                }
                parms[parameter.Key] = value;
            }
            return result;
        }
    }

    public static class FDALPlugin
    {
        // strona hosta: bazy skonfigurowane w głównym pluginie; null - plugin niedostępny
        public static List<IConfiguredDatabaseInfo> ConfiguredDatabases { get; set; }

        public static IResult GetMainPluginConfiguredDatabasesInfos(out IList<IConfiguredDatabaseInfo> infos)
        {
            var result = CResult.New("Pobranie skonfigurowanych baz danych");
            infos = ConfiguredDatabases?.ToList();
            return ConfiguredDatabases == null ? result.Add(new Exception("Główny plugin DAL jest niedostępny")) : result;
        }

        public static IResult ReplaceConfiguredDatabaseFromMainPlugin(IConfiguredDatabaseInfo oldConf, IConfiguredDatabaseInfo newConf, DALPluginParameterHolderList parms)
        {
            ConfiguredDatabases[ConfiguredDatabases.IndexOf(oldConf)] = newConf;
            return CResult.New("Zastąpienie skonfigurowanej bazy danych");
        }
    }

    public class DisableModulesEventArgs : EventArgs
    {
        public DisableModulesEventArgs(IEnumerable<string> modulesNames)
        {
            ModulesNames = modulesNames;
        }

        public IEnumerable<string> ModulesNames { get; }
    }

    public static class FDatabase
    {
        // strona hosta: oczekiwany typ bazy i bieżące informacje o bazach każdego serwera
        public static string ExpectedDatabaseType { get; set; }

        public static Dictionary<string, List<IConfiguredDatabaseInfo>> ServersDatabasesInformations { get; } = new Dictionary<string, List<IConfiguredDatabaseInfo>>(StringComparer.InvariantCultureIgnoreCase);

        public static bool AutomaticallyDisableNotInstalledModules { get; set; }

        public static bool AutomaticallyDisableNotRegisteredModules { get; set; }

        public static event ResultEventHandler<DisableModulesEventArgs> DisableInstalledNotRegisteredModules;

        public static string GetExpectedDatabaseType()
        {
            return ExpectedDatabaseType;
        }

        public static IResult UpdateServerDatabasesInformations(string serverName, IEnumerable<IConfiguredDatabaseInfo> configured, out List<IConfiguredDatabaseInfo> updated)
        {
            var result = CResult.New("Aktualizacja informacji o bazach serwera " + serverName);
            if (!ServersDatabasesInformations.TryGetValue(serverName, out updated))
            {
                result.Add(new Exception("Serwer " + serverName + " jest niedostępny"));
            }
            return result;
        }

        // strona hosta: przy otwieraniu firmy znaleziono moduły zainstalowane, ale nie zarejestrowane
        public static IResult RaiseDisableInstalledNotRegisteredModules(IEnumerable<string> modulesNames)
        {
            return CResult.Raise(DisableInstalledNotRegisteredModules, new DisableModulesEventArgs(modulesNames));
        }
    }
}

namespace Symfonia.Common.Application
{
    public class CModuleToLoad
    {
        public CModuleToLoad(AssemblyName assemblyName, bool throwIfNotFound)
        {
            AssemblyName = assemblyName;
        }

        public AssemblyName AssemblyName { get; }
    }

    public static class FModules
    {
        public static List<CModuleToLoad> Loaded { get; } = new List<CModuleToLoad>();

        public static List<Guid> Unloaded { get; } = new List<Guid>();

        public static IResult Load(CModuleToLoad module)
        {
            Loaded.Add(module);
            return CResult.New("Załadowanie modułu " + module.AssemblyName.Name);
        }

        public static IResult Unload(Guid moduleGuid)
        {
            Unloaded.Add(moduleGuid);
            return CResult.New("Wyładowanie modułu " + moduleGuid);
        }
    }

    public static class FModulesVersions
    {
        public static List<string> Unregistered { get; } = new List<string>();

        public static bool VerifySystemVersion { get; set; }

        public static IResult UnregisterModule(string moduleCode)
        {
            Unregistered.Add(moduleCode);
            return CResult.New("Wyrejestrowanie wersji modułu " + moduleCode);
        }
    }

    public static class FApplication
    {
        public static class Info
        {
            public static bool AdministrationModule { get; set; }
        }
    }
}

namespace Symfonia.Common.Users
{
    public class COperation
    {
        public CIdentifier Id { get; set; }
    }

    public static class FLoginService
    {
        // strona hosta: zalogowany użytkownik
        public static IIdentifier CurrentUserId { get; set; }

        public static IResult GetCurrentUserIdWithoutLogon(out IIdentifier id)
        {
            var result = CResult.New("Pobranie bieżącego użytkownika");
            id = CurrentUserId;
            return id == null ? result.Add(new Exception("Brak zalogowanego użytkownika")) : result;
        }
    }

    public static class FEKOperations
    {
        // strona hosta: operacje systemu
        public static COperation[] Operations { get; set; } = new COperation[0];

        public static IResult GetAllOperationsCached(out COperation[] operations)
        {
            operations = Operations;
            return CResult.New("Pobranie operacji");
        }

        public static IResult GetOperation(CIdentifier id, out COperation operation)
        {
            var result = CResult.New("Pobranie operacji " + id.Guid);
            operation = Operations.FirstOrDefault(o => o.Id.Guid == id.Guid);
            return operation == null ? result.Add(new Exception("Nie znaleziono operacji " + id.Guid)) : result;
        }
    }

    public static class FOPermissions
    {
        public static List<Tuple<IIdentifier, COperation[], bool>> Granted { get; } = new List<Tuple<IIdentifier, COperation[], bool>>();

        public static IResult GrantAccess(IIdentifier userId, COperation[] operations, bool access)
        {
            Granted.Add(Tuple.Create(userId, operations, access));
            return CResult.New("Nadanie praw");
        }
    }

    public class PermissionChangeRow
    {
        public int OperId { get; set; }

        public int UserId { get; set; }
    }

    public class CancelPermissionsChangingEventArgs : EventArgs
    {
        public CancelPermissionsChangingEventArgs(DataChangeType changeType, IEnumerable<PermissionChangeRow> changesTable)
        {
            ChangeType = changeType;
            ChangesTable = changesTable;
        }

        public DataChangeType ChangeType { get; }

        public IEnumerable<PermissionChangeRow> ChangesTable { get; }

        public List<Tuple<IIdentifier, string>> Cancelled { get; } = new List<Tuple<IIdentifier, string>>();

        public void CancelChange(IIdentifier operId, string reason)
        {
            Cancelled.Add(Tuple.Create(operId, reason));
        }
    }

    public static class FPermissions
    {
        public static event EventHandler<CancelPermissionsChangingEventArgs> PermissionsChanging;

        // strona hosta: zmiana praw efektywnych, którą obsługi mogą anulować
        public static void RaisePermissionsChanging(CancelPermissionsChangingEventArgs args)
        {
            PermissionsChanging?.Invoke(null, args);
        }
    }
}

namespace Symfonia.Common.Subjects.Company
{
    public class StartingDBAndCompanyUpgradeEventArgs : EventArgs
    {
    }

    public class CantStartDBAndCompanyUpgradeEventArgs : EventArgs
    {
    }

    public class UpgradeDBAndCompanyNeededEventArgs : EventArgs
    {
        public Dictionary<string, CModuleToLoad> ModulesToInstallOrUpgrade { get; set; }
    }

    public static class FCompany
    {
        // strona hosta: czy lista firm ma być odświeżana automatycznie
        public static bool CompanyListAutoRefresh { get; set; }

        public static event ResultEventHandler<StartingDBAndCompanyUpgradeEventArgs> StartingDBAndCompanyUpgrade;

        public static event ResultEventHandler<CantStartDBAndCompanyUpgradeEventArgs> CantStartDBAndCompanyUpgrade;

        public static event ResultEventHandler<UpgradeDBAndCompanyNeededEventArgs> UpgradeDBAndCompanyNeeded;

        // strona hosta: etapy konwersji podłączanej firmy
        public static IResult RaiseStartingDBAndCompanyUpgrade()
        {
            return CResult.Raise(StartingDBAndCompanyUpgrade, new StartingDBAndCompanyUpgradeEventArgs());
        }

        public static IResult RaiseCantStartDBAndCompanyUpgrade()
        {
            return CResult.Raise(CantStartDBAndCompanyUpgrade, new CantStartDBAndCompanyUpgradeEventArgs());
        }

        public static IResult RaiseUpgradeDBAndCompanyNeeded(Dictionary<string, CModuleToLoad> modulesToInstallOrUpgrade)
        {
            return CResult.Raise(UpgradeDBAndCompanyNeeded, new UpgradeDBAndCompanyNeededEventArgs { ModulesToInstallOrUpgrade = modulesToInstallOrUpgrade });
        }
    }
}

namespace Symfonia.Common.Resources
{
    public static class FResources
    {
        public static string ModuleNameWithCompanyAndProductLine { get; set; }
    }
}

namespace Symfonia.Common.UI.Controls
{
    public enum PossibleInteractions
    {
        YesNo
    }

    public enum InteractionType
    {
        Warning
    }

    public enum InteractionResult
    {
        Yes,
        No
    }

    public static class UserInteraction
    {
        // strona hosta: odpowiedź, której udziela użytkownik
        public static InteractionResult Answer { get; set; }

        public static string LastMessage { get; private set; }

        public static string LastTitle { get; private set; }

        public static InteractionResult ShowMessage(string message, string title, PossibleInteractions interactions, InteractionType type)
        {
            LastMessage = message;
            LastTitle = title;
            return Answer;
        }
    }
}

namespace Symfonia.Common.UI.Controls.Interfaces
{
    public interface IShowWindow
    {
    }

    public interface IShowMessage
    {
    }
}

namespace Forte.ForteVersions
{
    public class ModuleAndSystemVersionPairsForModule
    {
        public string ModuleCode { get; set; }
        public Guid ModuleGuid { get; set; }
    }

    public static class FForteVersions
    {
        // strona hosta: wersje zarejestrowanych modułów
        public static List<ModuleAndSystemVersionPairsForModule> ModulesVersions { get; } = new List<ModuleAndSystemVersionPairsForModule>();
    }
}
