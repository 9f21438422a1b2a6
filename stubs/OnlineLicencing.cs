// Stand-in for the host's online licensing (Sage.PL.OnlineLicencing.*), which stands for a licence server:
// the required licences are kept, every registration of a functionality's use is refused, releases are kept.
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using Sage.PL.OnlineLicencing.Interfaces;

namespace Sage.PL.OnlineLicencing.Interfaces
{
    public interface IModuleLicenceCode
    {
    }

    public interface ILicencesAdminApp
    {
    }

    public interface ILicenceToRegisterValidator
    {
    }

    public interface ILicencingManager
    {
        void SetRequiredModuleLicencesAndFunctionalitiesCodes(Dictionary<string, IList<string>> codes);
    }

    public interface IFunctionalitiesUseManager
    {
        void RegisterModuleFunctionalityUse(string moduleLicenceCode, string functionalityCode);

        void UnregisterModuleFunctionalityUse(string moduleLicenceCode, string functionalityCode);
    }
}

namespace Sage.PL.OnlineLicencing.Interfaces.Entities
{
    public static class FunctionalityUse
    {
        public const string MainFunctionalityCode = "MAIN";
    }
}

namespace Sage.PL.OnlineLicencing.SQL.Module
{
    public class LicencingManager : ILicencingManager
    {
        public Dictionary<string, IList<string>> RequiredModuleLicencesAndFunctionalitiesCodes { get; private set; }

        public void SetRequiredModuleLicencesAndFunctionalitiesCodes(Dictionary<string, IList<string>> codes)
        {
            RequiredModuleLicencesAndFunctionalitiesCodes = codes;
        }
    }

    public class FunctionalitiesUseManager : IFunctionalitiesUseManager
    {
        public List<string> Released { get; } = new List<string>();

        public void RegisterModuleFunctionalityUse(string moduleLicenceCode, string functionalityCode)
        {
            throw new InvalidOperationException("Serwer licencji odmówił rejestracji użycia funkcjonalności " + functionalityCode + " modułu " + moduleLicenceCode + ".");
        }

        public void UnregisterModuleFunctionalityUse(string moduleLicenceCode, string functionalityCode)
        {
            Released.Add(moduleLicenceCode + "/" + functionalityCode);
        }
    }

    public class OnlineLicencingSQLModule : IModule
    {
        private readonly IUnityContainer container;

        public OnlineLicencingSQLModule(IUnityContainer container)
        {
            this.container = container;
        }

        public void Initialize()
        {
            container.RegisterType<ILicencingManager, LicencingManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<IFunctionalitiesUseManager, FunctionalitiesUseManager>(new ContainerControlledLifetimeManager());
        }
    }
}
