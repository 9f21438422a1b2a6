/*
 * Marks the hosting application as not being a licence administration application.
 */
namespace Sage.PL.FK.Application
{
    using Sage.PL.App.Interfaces;
    using Sage.PL.Common.Application;
    using Sage.PL.OnlineLicencing.Interfaces;

    public class LicencesAdminApp : ILicencesAdminApp
    {
        public bool IsAdministrationApp => false;
    }
}
