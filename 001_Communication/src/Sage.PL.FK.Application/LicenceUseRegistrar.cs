/*
 * Records that a module licence is required and in use, tied to the main functionality code.
 * RegisterLicenceUse first declares the module as required to the licencing manager, then
 * registers the functionality use. UnregisterLicenceUse only reverses the second step and makes no
 * call to the licencing manager.
 */
namespace Sage.PL.FK.Application
{
    using System.Collections.Generic;
    using Sage.PL.OnlineLicencing.Interfaces;
    using Sage.PL.OnlineLicencing.Interfaces.Entities;

    public class LicenceUseRegistrar
    {
        private ILicencingManager licencingManager;
        private IFunctionalitiesUseManager functionalitiesUseManager;

        public LicenceUseRegistrar(ILicencingManager licencingManager, IFunctionalitiesUseManager functionalitiesUseManager)
        {
            this.licencingManager = licencingManager;
            this.functionalitiesUseManager = functionalitiesUseManager;
        }

        public void RegisterLicenceUse(string moduleLicenceCode)
        {
            // This single-entry map says the given licence code needs only the main functionality.
            // A null code throws from the Dictionary initializer before either manager is called.
            var requiredModuleLicencesAndFunctionalitiesCodes = new Dictionary<string, IList<string>>
            {
                { moduleLicenceCode, new[] { FunctionalityUse.MainFunctionalityCode } },
            };

            licencingManager.SetRequiredModuleLicencesAndFunctionalitiesCodes(requiredModuleLicencesAndFunctionalitiesCodes);

            functionalitiesUseManager.RegisterModuleFunctionalityUse(moduleLicenceCode, FunctionalityUse.MainFunctionalityCode);
        }

        public void UnregisterLicenceUse(string moduleLicenceCode)
        {
            functionalitiesUseManager.UnregisterModuleFunctionalityUse(moduleLicenceCode, FunctionalityUse.MainFunctionalityCode);
        }
    }
}
