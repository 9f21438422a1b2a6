// Stand-in for the host's modules: plain Prism modules that the bootstrappers add to the module catalog,
// and the module types whose assembly versions the Sage 50c company upgrade reads.
using System;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Sage.PL.Navigation.WPF.Module
{
    public class NavigationModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Database.SQL.Module
{
    public class DatabaseSQLModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Company.SQL.Module
{
    public class CompanySQLModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.LockService.Module
{
    public class LockServiceModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Administration.SQL.Module
{
    public class AdministrationSQLModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Users.Module
{
    public class UsersSQLModule : IModule
    {
        public void Initialize()
        {
        }
    }

    public class UsersExtendedSQLModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Common.Module
{
    public class CommonModule : IModule
    {
        public void Initialize()
        {
        }
    }

    public class UserOperationsHistoryCommonModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Anonymization.SQL.Module
{
    public class AnonymizationSQLModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Forte.FK.Module
{
    public class Sage50cModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Forte.FK.Module.JPK_SF
{
    public class FK_JPK_SF_Module : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.FK.ManagedExtensions
{
    public class FkCoreUIModule : IModule
    {
        public void Initialize()
        {
        }
    }

    public class FKModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.FK.Api.Module
{
    public class FKApiModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.FK.Api.CurrenciesValuationModule
{
    public class Module : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.VatRegister.Modules
{
    public class VatRegBaseModule : IModule
    {
        public void Initialize()
        {
        }
    }

    public class VatRegModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.RMK.Module
{
    public class RmkModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.O365.Module
{
    public class O365Module : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Forte.Subjects.Module
{
    public class SubjectsSQLModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Forte.Dictionaries.SQL.Module
{
    public class DictionariesSQLModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Common.Business.Module
{
    public class BusinessSQLModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Common.Metadata.Module
{
    public class MetadataModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.Forte.BI.Module
{
    public class BIModule : IModule
    {
        public void Initialize()
        {
        }
    }

    public class BIRegistrationModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace SymfoniaUpdateModule
{
    public class SymfoniaUpdateModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Symfonia.PL.Common.eArchive.Module
{
    public class eArchiveModule : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Contacts.FK.Module
{
    public class ContactManagerRegistrationModule : IModule
    {
        public void Initialize()
        {
        }
    }

    public class ContactManagerLicencingModule : IModule
    {
        public void Initialize()
        {
        }
    }

    public class ContactManagerBaseModuleFK : IModule
    {
        public void Initialize()
        {
        }
    }

    public class ContactsSQLModuleFK : IModule
    {
        public void Initialize()
        {
        }
    }

    public class CalendarSQLModuleFK : IModule
    {
        public void Initialize()
        {
        }
    }
}

namespace Sage.PL.JPK_SF.Module
{
    public class JPK_SFModule : IModule
    {
        public JPK_SFModule(IUnityContainer container, IRegionManager regionManager)
        {
        }

        public virtual void Initialize()
        {
        }
    }
}

namespace Sage.PL.Scheduler
{
    public enum AppointmentTypes
    {
    }
}

namespace Sage.PL.BI.Forte
{
    public class BIForteVersionInfo
    {
    }
}

namespace Sage.PL.Dimensioning
{
    public class Definition
    {
    }
}

namespace Sage.PL.Manufacturing.Module
{
    public static class VersionModule
    {
        public static Version AssemblyVersion => typeof(VersionModule).Assembly.GetName().Version;
    }
}
