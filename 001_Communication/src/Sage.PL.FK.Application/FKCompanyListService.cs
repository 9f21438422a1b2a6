/*
 * Builds the list of configured company databases that match the expected database type, turning
 * each configuration entry into a CompanyInfo. GetCompanyInfoCollection reads all configured
 * databases from the main plugin and keeps those of the right type. It groups them by server name
 * and passes each entry to GetCompanyInfo. GetCompanyInfo copies names, version, visible modules
 * and status, and adds the login credentials stored in the plugin parameters. EncryptString is
 * handed to the plugin as the callback used while those parameters are read.
 */
namespace Sage.PL.FK.Application
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Sage.PL.Common.Tools;
    using Sage.PL.Company.Interfaces;
    using Sage.PL.Company.Interfaces.DTO;
    using Sage.PL.Company.Interfaces.Services;
    using Symfonia.Common.Defs;
    using Symfonia.Common.DAL;

    public class FKCompanyListService : ICompanyListService
    {
        #region FMs

        /// <summary>
        /// Callback passed to GetMainPluginParameters. The input is copied to the out value and
        /// then transformed in place through the ref call. The returned result is created fresh and
        /// records nothing from that call.
        /// </summary>
        private IResult EncryptString(string toCode, out string coded)
        {
            coded = toCode;

            FCrypt.Symmetric.EncryptString(ref coded);

            return CResult.New("EncryptString");
        }

        #endregion

        /// <summary>
        /// Returns null for null input, and GetCompanyInfoCollection filters those nulls out.
        /// Otherwise it pairs the built CompanyInfo with the entry it came from.
        /// </summary>
        private Tuple<CompanyInfo, IConfiguredDatabaseInfo> GetCompanyInfo(IConfiguredDatabaseInfo configuredDatabaseInfo)
        {
            if (configuredDatabaseInfo == null)
            {
                return null;
            }

            // Without a firm name, the company name falls back to server and database joined by a
            // dot, so server SQL1 and database FKDB give SQL1.FKDB. A missing system version
            // becomes the text Nieznana.
            var company = new CompanyInfo
            {
                CompanyName = string.IsNullOrEmpty(configuredDatabaseInfo.FirmName) ? string.Join(".", configuredDatabaseInfo.ServerName, configuredDatabaseInfo.DatabaseName) : configuredDatabaseInfo.FirmName,
                DatabaseVersion = configuredDatabaseInfo.SystemVersion == null ? "Nieznana" : configuredDatabaseInfo.SystemVersion.ToString(),
                ServerName = configuredDatabaseInfo.ServerName,
                DatabaseName = configuredDatabaseInfo.DatabaseName,
                VisibleModules = configuredDatabaseInfo.SelectedModules,
            };

            // The four login fields are filled only when the plugin call succeeds and returns
            // parameters; otherwise they keep their defaults. Both passwords are stored as secure
            // strings.
            if (FDALPluginForteAppsDRUT.GetMainPluginParameters(configuredDatabaseInfo, out var pluginParameters, this.EncryptString).Success)
            {
                if (pluginParameters != null)
                {
                    company.DbAdminName = pluginParameters.GetHoldedStringValue("SAUser");
                    company.DbUserName = pluginParameters.GetHoldedStringValue("UserName");
                    company.DbAdminPassword = pluginParameters.GetHoldedStringValue("SAPwd").ConvertToSecureString();
                    company.DbUserPassword = pluginParameters.GetHoldedStringValue("Password").ConvertToSecureString();
                }
            }

            // The company-specific interface is tested first, so an entry implementing both
            // interfaces takes this branch. Status maps Maintance, Archived and Normal one to one,
            // and anything else to Unknown. Entries matching neither interface leave Status at its
            // default.
            if (configuredDatabaseInfo is IConfiguredDatabaseCompanyInfo companyInfo)
            {
                company.CompanyNIP = companyInfo.CompanyNIP;
                company.CompanyFullName = companyInfo.CompanyFullName;
                company.Status = companyInfo.DataBaseStatus.Equals(DatabaseStatus.Maintance) ? CompanyStatus.Maintance : companyInfo.DataBaseStatus.Equals(DatabaseStatus.Archived) ? CompanyStatus.Archived :
                     companyInfo.DataBaseStatus.Equals(DatabaseStatus.Normal) ? CompanyStatus.Normal : CompanyStatus.Unknown;
                company.ArchCompanyId = companyInfo.ArchCompanyId;
            }
            else if (configuredDatabaseInfo is IConfiguredDatabaseInfo2 extendedInfo)
            {
                company.Status = extendedInfo.DataBaseStatus.Equals(DatabaseStatus.Maintance) ? CompanyStatus.Maintance : extendedInfo.DataBaseStatus.Equals(DatabaseStatus.Archived) ? CompanyStatus.Archived :
                     extendedInfo.DataBaseStatus.Equals(DatabaseStatus.Normal) ? CompanyStatus.Normal : CompanyStatus.Unknown;
            }

            return new Tuple<CompanyInfo, IConfiguredDatabaseInfo>(company, configuredDatabaseInfo);
        }

        public ICollection<ICompanyInfo> GetCompanyInfoCollection()
        {
            var result = new List<ICompanyInfo>();

            try
            {
                if (FDALPlugin.GetMainPluginConfiguredDatabasesInfos(out var infosCollection).Success == false
                    || infosCollection == null)
                {
                    return result;
                }

                var dbType = FDatabase.GetExpectedDatabaseType();

                // Entries that are not IConfiguredDatabaseInfo2, or whose SageDatabaseType is
                // null, are kept. The rest are kept only when their type equals the expected type.
                var validInfos = infosCollection.Where(c => (c as IConfiguredDatabaseInfo2)?.SageDatabaseType != null ? (c as IConfiguredDatabaseInfo2).SageDatabaseType?.Equals(dbType) ?? false : true);

                // Grouping ignores case, so SRV and srv fall into one group. Companies come out
                // group by group, in the order each server first appears.
                var validInfoGroups = validInfos.GroupBy(c => c.ServerName, StringComparer.InvariantCultureIgnoreCase);

                foreach (var group in validInfoGroups)
                {
                    var companiesData = from x in @group
                                        select GetCompanyInfo(x);

                    var companies = from x in companiesData
                                    where x != null
                                    select x.Item1;

                    // ToList makes GetCompanyInfo run here, so any exception it throws surfaces
                    // inside the try block.
                    result.AddRange(companies.ToList());
                }
            }
            catch
            {
            }

            // Any exception is swallowed. Companies already added from earlier groups are still
            // returned, and a failure before the loop yields an empty list.
            return result;
        }
    }
}
