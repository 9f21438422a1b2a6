/*
 * Codes and the module permission GUID for the FK application; the module and licence codes share
 * one value, while the ITG licence code differs.
 */
namespace Sage.PL.FK.Application
{
    using System;

    public static class FKConstants
    {
        public const string ModuleCode = "FKF";
        public const string ModuleLicenceCode = "FKF";

        public const string ITGModuleLicenceCode = "WAF";

        public static Guid PermissionToModuleGuid { get; } = new Guid("73707092-0039-4e3f-8885-83C81D02812C"); 
    }
}
