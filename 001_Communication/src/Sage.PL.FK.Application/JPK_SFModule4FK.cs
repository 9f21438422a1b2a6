/*
 * Adapts the JPK_SF module for FK by running its base initialization inside a
 * ModuleInitializeScope.
 */
namespace Sage.PL.FK.Application
{
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;
    using Sage.PL.Common.Application;
    using Sage.PL.JPK_SF.Module;

    public class JPK_SFModule4FK : JPK_SFModule
    {
        public JPK_SFModule4FK(IUnityContainer container, IRegionManager regionManager) : base(container, regionManager)
        {
        }

        public override void Initialize()
        {
            // The using block disposes the scope once base.Initialize returns or throws.
            using (new ModuleInitializeScope(this))
            {
                base.Initialize();
            }
        }
    }
}
