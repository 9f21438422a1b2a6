/*
 * Supplies run parameters for the shared library layer. The client id is the module code from the
 * given application info, and the session id is read from the current common server session. UI is
 * allowed, no display resources are supplied, and module version registration is requested.
 */
using System.Collections.Generic;
using System.Resources;
using System.Reflection;

using Sage.PL.App.Interfaces;
using Sage.PL.CMNLibs.Interfaces;

namespace Sage.PL.FK.Application
{
    public class CMNLibsRunParams : CMNLibsRunParamsBase
    {
        private string moduleCode;
        private string sessionId;
        private List<AssemblyName> additionalModulesToLoad = new List<AssemblyName>();

        public CMNLibsRunParams(IApplicationInfo appInfo)
        {
            moduleCode = appInfo.ModuleCode;
            AddModulesToLoad(additionalModulesToLoad);
            // The session id is captured once in the constructor, so a later session change is not
            // seen through SessionId.
            sessionId = Symfonia.Common.Defs.FCommonServer.CurrentSession.SessionId;
        }

        public override string ClientId
        {
            get { return moduleCode; }
        }

        public override string SessionId
        {
            get { return sessionId; }
        }

        public override bool UIAllowed
        {
            get { return true; }
        }

        public override ResourceManager DisplayResources
        {
            get { return null; }
        }

        public override bool RegisterForteModulesVersion
        {
            get { return true; }
        }
    }
}
