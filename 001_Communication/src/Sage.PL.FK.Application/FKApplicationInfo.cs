using System;
using System.Collections.Generic;
using System.Reflection;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.Enums;
using Sage.PL.FK.Application.Properties;

namespace Sage.PL.FK.Application
{
    public class FKApplicationInfo : BaseApplicationInfo, IApplicationInfo, IProductLineInfo
    {
        private static readonly AppDistribution appDist;

        /// <summary>
        /// Runs once per app domain. If no enum name equals the resource text exactly (ordinal,
        /// case-sensitive), appDist keeps the enum's default zero value.
        /// </summary>
        static FKApplicationInfo()
        {
            foreach (AppDistribution dist in Enum.GetValues(typeof(AppDistribution)))
            {
                if (dist.ToString() == Resources.Distribution)
                {
                    appDist = dist;
                    break;
                }
            }
        }

        #region IApplicationInfo Members

        public override string ProductName
        {
            get { return "Finanse i Księgowość"; }
        }

        public override string ModuleCode
        {
            get { return "FKF"; }
        }

        public string ModuleLicenceCode
        {
            get { return "FKF"; }
        }

        public override string Copyright
        {
            get
            {
                Object[] attrib = typeof(FKApplicationInfo).Assembly.
                    GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
                return String.Format("{0}", attrib.Length == 0 ?
                    Resources.SageCopyrights : ((AssemblyCopyrightAttribute)attrib[0]).Copyright);
            }
        }

        public override List<string> OuterCopyrights
        {
            // A new list is built on each read, so a caller that modifies it does not affect later
            // reads.
            get { return new List<string> { Resources.MicrosoftCopyrights }; }
        }

        public override AppDistribution Distribution
        {
            get { return appDist; }
        }

        public override SageProductLine ProductLine
        {
            get { return SageProductLine.Finanse; }
        }
        #endregion
    }
}
