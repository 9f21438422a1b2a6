/*
 * Describes the Sage50c flavour of the finance and accounting module, with a fixed product name,
 * Rtm distribution and the Sage50c product line.
 */
namespace Sage.PL.FK.Application
{
    using System.Collections.Generic;
    using Symfonia.Common.UI;
    using Sage.PL.App.Interfaces;
    using Sage.PL.App.Interfaces.Enums;
    using Sage.PL.Common.Application;
    using Sage.PL.FK.Application.Properties;
    using Sage.PL.OnlineLicencing.Interfaces;

    /// <summary>
    /// Informacje o aplikacji modułu Finanse i księgowość
    /// </summary>
    public class Sage50cApplicationInfo : BaseApplicationInfo, IApplicationInfo, IModuleLicenceCode
    {
        public override string ProductName => "Finanse i Księgowość";
        public override string ModuleCode => FKConstants.ModuleCode;
        /// <summary>
        /// This licence code differs from FKConstants.ModuleLicenceCode, even though ModuleCode is
        /// taken from FKConstants.
        /// </summary>
        public string ModuleLicenceCode => "F50";

        /// <summary>
        /// A new list is built on every read, so a caller changing the list does not affect later
        /// reads.
        /// </summary>
        public override List<string> OuterCopyrights => new List<string> { Resources.MicrosoftCopyrights };
        public int AppVersion {get; set;}

        public override AppDistribution Distribution => AppDistribution.Rtm;

        public override SageProductLine ProductLine => SageProductLine.Sage50c;
    }
}
