/*
 * Builds the list of companies offered for opening from the databases configured in the main DAL
 * plugin. GetCompanyList keeps entries matching the expected database type and groups them by
 * server name. It can refresh each server through FDatabase, push changed configurations back into
 * the plugin and refresh CompanyToOpenCache. GetCompanyInfo then turns each entry into a
 * CompanyInfo that carries credentials read from plugin parameters. Errors are swallowed, so
 * callers always get a list, which may be partial or empty. Sage50cConstants holds the codes, one
 * of which BootstrapperRunner compares against to pick a bootstrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Tools;
using Sage.PL.Tools;

using Symfonia.Common.Defs;
using Symfonia.Common.Subjects.Company;
using Symfonia.Common.Users;

using Sage.PL.Administration.BusinessLayer.Models;
using Sage.PL.Administration.Interfaces;
using Sage.PL.Administration.Interfaces.Services;
using Sage.PL.Administration.ApplicationLayer.Cache;

using Sage.PL.Common.Interfaces;

using Symfonia.Common.DAL;

namespace Sage.PL.FK.Application
{
    public class Sage50cCompanyInfoService : ICompanyDataListServiceExt1
    {
        public Sage50cCompanyInfoService()
        {
        }

        /// <summary>
        /// Passed as a callback to GetMainPluginParameters. It copies the input and encrypts the
        /// copy in place through FCrypt.Symmetric, then returns a result from CResult.New without
        /// inspecting the encryption.
        /// </summary>
        private IResult EncryptString(string toCode, out string coded)
        {
            coded = toCode;
            FCrypt.Symmetric.EncryptString(ref coded);
            return CResult.New("EncryptString");
        }

        /// <summary>
        /// Returns null for null input; otherwise it pairs the built CompanyInfo with its source,
        /// though callers here only use Item1.
        /// </summary>
        private Tuple<CompanyInfo, IConfiguredDatabaseInfo> GetCompanyInfo(IConfiguredDatabaseInfo configuredDatabaseInfo)
        {
            using (new PerformanceMeterScope("Pobranie listy firm"))
            {
                if (configuredDatabaseInfo == null)
                {
                    return null;
                }

                CompanyInfo ci = new CompanyInfo
                                 {
                                     CompanyName = String.IsNullOrEmpty(configuredDatabaseInfo.FirmName) ? String.Join(".", configuredDatabaseInfo.ServerName, configuredDatabaseInfo.DatabaseName) : configuredDatabaseInfo.FirmName,
                                     DatabaseVersion = configuredDatabaseInfo.SystemVersion == null ? "Nieznana" : configuredDatabaseInfo.SystemVersion.ToString(),
                                     ServerName = configuredDatabaseInfo.ServerName,
                                     DatabaseName = configuredDatabaseInfo.DatabaseName,
                                     VisibleModules = configuredDatabaseInfo.SelectedModules
                                 };

                DALPluginParameterHolderList parms;

                // The credential fields are filled only when this call succeeds and returns
                // parameters; otherwise they keep their default values. Both passwords are stored
                // as SecureString.
                var pluginResponse = FDALPluginForteAppsDRUT.GetMainPluginParameters(configuredDatabaseInfo, out parms, EncryptString);

                if (pluginResponse.Success && parms != null)
                {
                    ci.DbAdminName = parms.GetHoldedStringValue("SAUser");

                    ci.DbUserName = parms.GetHoldedStringValue("UserName");

                    ci.DbAdminPassword = parms.GetHoldedStringValue("SAPwd").ConvertToSecureString();

                    ci.DbUserPassword = parms.GetHoldedStringValue("Password").ConvertToSecureString();
                }

                // Tax number, full name and archive id are copied only from
                // IConfiguredDatabaseCompanyInfo; IConfiguredDatabaseInfo2 supplies only the
                // status. If the entry implements neither, Status keeps its default.
                var configuredDatabaseCompanyInfo = configuredDatabaseInfo as IConfiguredDatabaseCompanyInfo;

                if (configuredDatabaseCompanyInfo != null)
                {
                    ci.CompanyNIP = configuredDatabaseCompanyInfo.CompanyNIP;
                    ci.CompanyFullName = configuredDatabaseCompanyInfo.CompanyFullName;
                    // The three known DatabaseStatus values map to the CompanyStatus values of the
                    // same name, and any other value maps to Checking.
                    ci.Status = configuredDatabaseCompanyInfo.DataBaseStatus.Equals(DatabaseStatus.Available) ? CompanyStatus.Available : (configuredDatabaseCompanyInfo.DataBaseStatus.Equals(DatabaseStatus.UnAvailable) ? CompanyStatus.UnAvailable : (configuredDatabaseCompanyInfo.DataBaseStatus.Equals(DatabaseStatus.PermanentlyUnAvailable) ? CompanyStatus.PermanentlyUnAvailable : CompanyStatus.Checking));
                    ci.ArchCompanyId = configuredDatabaseCompanyInfo.ArchCompanyId;
                }
                else
                {
                    var configuredDatabaseInfo2 = configuredDatabaseInfo as IConfiguredDatabaseInfo2;

                    if (configuredDatabaseInfo2 != null)
                    {
                            ci.Status = configuredDatabaseInfo2.DataBaseStatus.Equals(DatabaseStatus.Available) ? CompanyStatus.Available : (configuredDatabaseInfo2.DataBaseStatus.Equals(DatabaseStatus.UnAvailable) ? CompanyStatus.UnAvailable : (configuredDatabaseInfo2.DataBaseStatus.Equals(DatabaseStatus.PermanentlyUnAvailable) ? CompanyStatus.PermanentlyUnAvailable : CompanyStatus.Checking));
                    }
                }

                return new Tuple<CompanyInfo, IConfiguredDatabaseInfo>(item1: ci, item2: configuredDatabaseInfo);
            }
        }

        private List<ICompanyInfo> GetCompanyList(bool update)
        {
            using (new PerformanceMeterScope(@"Pobranie listy firm (GetCompanyList) " + (update ? "(aktualizacja)" : "(bez aktualizacji)")))
            {
                var result = new List<ICompanyInfo>();

                try
                {
                    IList<IConfiguredDatabaseInfo> confDbInfo;

                    var response = FDALPlugin.GetMainPluginConfiguredDatabasesInfos(out confDbInfo);

                    if (response.Success && confDbInfo != null)
                    {
                        var dbType = FDatabase.GetExpectedDatabaseType();

                        // Entries that are not IConfiguredDatabaseInfo2, or whose SageDatabaseType
                        // is null, are kept; the rest are kept only if their type equals the
                        // expected one. Grouping ignores case, so "srv" and "SRV" form one group.
                        var confGrouped = confDbInfo.Where(c => { var confDbInfo2 = c as IConfiguredDatabaseInfo2; if (confDbInfo2?.SageDatabaseType == null) return true; return confDbInfo2.SageDatabaseType?.Equals(dbType) == true; }).GroupBy(c => c.ServerName, StringComparer.InvariantCultureIgnoreCase);

                        if (confGrouped != null)
                        {
                            if (update)
                            {
                                foreach (var confPerServer in confGrouped)
                                {
                                    // An exception while handling one server is swallowed, and the
                                    // loop moves on to the next server, so that server usually
                                    // contributes nothing.
                                    try
                                    {
                                        List<IConfiguredDatabaseInfo> outConfDbInfo;

                                        // Makes one refresh call per server, passing that server's
                                        // entries; if it does not succeed, the server adds no
                                        // companies.
                                        var pr = FDatabase.UpdateServerDatabasesInformations(confPerServer.Key, confPerServer, out outConfDbInfo);

                                        if (pr.Success)
                                        {
                                            if (outConfDbInfo != null)
                                            {
                                                foreach (var conf in confPerServer)
                                                {
                                                    // Entries are matched by ServerAndDatabaseName; an
                                                    // entry with no match, or whose match is equal to
                                                    // it, is left unchanged.
                                                    var newConf = outConfDbInfo.FirstOrDefault(c => c.ServerAndDatabaseName.Equals(conf.ServerAndDatabaseName));

                                                    if (newConf != null && !conf.Equals(newConf))
                                                    {
                                                        DALPluginParameterHolderList newParms;

                                                        // The parameters are read from the old configuration
                                                        // and then passed along when the plugin replaces it
                                                        // with the refreshed one.
                                                        var notEncryptedPlugInResponse = FDALPluginForteAppsDRUT.GetMainPluginParameters(conf, out newParms, EncryptString);

                                                        if (notEncryptedPlugInResponse.Success && newParms != null)
                                                        {
                                                            FDALPlugin.ReplaceConfiguredDatabaseFromMainPlugin(conf, newConf, newParms);
                                                        }
                                                    }
                                                }

                                                // The list is built from the refreshed entries, not
                                                // the original group, so it reflects exactly what
                                                // the server update returned.
                                                var extendedCompanyInfoList = outConfDbInfo.Select(x => GetCompanyInfo(x)).Where(x => x != null).Select(x => x.Item1).ToList();

                                                result.AddRange(extendedCompanyInfoList);

                                                extendedCompanyInfoList.ForEach(c => CompanyToOpenCache.AddOrRefresh(c, false));
                                            }
                                            else
                                            {
                                                // If the update succeeded but returned no list, the
                                                // stored configuration is used as it is.
                                                result.AddRange(confPerServer.Select(x => GetCompanyInfo(x)).Where(x => x != null).Select(x => x.Item1));
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            else
                            {
                                // Without an update, each entry is converted exactly as stored in
                                // the plugin.
                                foreach (var confPerServer in confGrouped)
                                {
                                    result.AddRange(confPerServer.Select(x => GetCompanyInfo(x)).Where(x => x != null).Select(x => x.Item1));
                                }
                            }
                        }
                    }
                }
                catch { }

                // Holds whatever was collected before any failure; an error in the outer block
                // leaves it partial or empty.
                return result;
            }
        }

        public ICollection<ICompanyInfo> GetCompanyInfoCollection() 
        {
            // The update flag comes from the global FCompany.CompanyListAutoRefresh setting.
            return GetCompanyList(FCompany.CompanyListAutoRefresh); 
        }
        public ICollection<ICompanyInfo> GetCompanyInfoCollection(bool update)
        {
            return GetCompanyList(update);
        }
    }

    public static class Sage50cConstants
    {
        public const string ProductName = @"Finanse i Księgowość";
        /// <summary>
        /// A new Guid is built on each read, always with the same value.
        /// </summary>
        public static Guid PermissionToModuleGuid => new Guid("73707092-0039-4e3f-8885-83C81D02812C");
        public const string ModuleCode = @"FKF";
		/// <summary>
		/// BootstrapperRunner compares this value ignoring case to choose Sage50cBootstrapper.
		/// </summary>
		public const string ModuleLicenceCode = "F50";
    }
}
