/*
 * UI variant of FKApplicationInfo whose product name carries the distribution whenever the
 * distribution is anything but Rtm.
 */
namespace Sage.PL.FK.Application
{
    using System.Linq;
    using Sage.PL.App.Interfaces;
    using Sage.PL.App.Interfaces.Enums;
    using Sage.PL.Common.Application;
    using Sage.PL.FK.Application.Properties;

    /// <summary>
    ///     Informacje o aplikacji UI modułu FK.
    /// </summary>
    public class FKUIApplicationInfo : FKApplicationInfo, IUIApplicationInfo
    {
        /// <summary>
        ///     Nazwa produktu.
        /// </summary>
        public override string ProductName
        {
            // string.Join formats the enum by its name, so base name N with a non-Rtm value D
            // gives "N D". Rtm returns the base name unchanged.
            get
            {
                if (this.Distribution != AppDistribution.Rtm)
                {
                    return string.Join(" ", base.ProductName, this.Distribution);
                }
                else
                {
                    return base.ProductName;
                }
            }
        }
    }
}
