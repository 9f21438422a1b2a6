// Stand-in for the host's Prism 4 (Microsoft.Practices.Prism.*) and CommonServiceLocator 1
// (Microsoft.Practices.ServiceLocation): the bootstrapper sequence of UnityBootstrapper (module catalog,
// container, configuration, shell, module initialisation) and nothing more.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.ServiceLocation
{
    public interface IServiceLocator
    {
    }
}

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionManager
    {
    }

    public class RegionManager : IRegionManager
    {
    }
}

namespace Microsoft.Practices.Prism.Logging
{
    public enum Category
    {
        Debug
    }

    public enum Priority
    {
        Medium
    }

    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    /// <summary>
    /// Writes the category, message and priority with no timestamp, unlike Prism's TextLogger,
    /// which adds the time to each entry.
    /// </summary>
    public class TextLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
            Console.WriteLine("{0}: {1}. Priority: {2}", category, message, priority);
        }
    }
}

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public class ModuleInfo
    {
        public string ModuleName { get; set; }
        public string ModuleType { get; set; }
        public string[] DependsOn { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public virtual IEnumerable<ModuleInfo> Modules => modules;

        public ModuleCatalog AddModule(Type moduleType, params string[] dependsOn)
        {
            return AddModule(moduleType.Name, moduleType.AssemblyQualifiedName, dependsOn);
        }

        public ModuleCatalog AddModule(string moduleName, string moduleType, params string[] dependsOn)
        {
            modules.Add(new ModuleInfo { ModuleName = moduleName, ModuleType = moduleType, DependsOn = dependsOn });
            return this;
        }
    }
}

namespace Microsoft.Practices.Prism.UnityExtensions
{
    public class UnityServiceLocatorAdapter : IServiceLocator
    {
    }

    public abstract class UnityBootstrapper
    {
        public IUnityContainer Container { get; private set; }

        protected IModuleCatalog ModuleCatalog { get; private set; }

        protected ILoggerFacade Logger { get; private set; }

        public void Run()
        {
            Run(true);
        }

        /// <summary>
        /// runWithDefaultConfiguration is ignored here, unlike Prism, where false skips registering
        /// the default services.
        /// </summary>
        public virtual void Run(bool runWithDefaultConfiguration)
        {
            Logger = new TextLogger();
            ModuleCatalog = CreateModuleCatalog();
            ConfigureModuleCatalog();
            Container = new UnityContainer();
            ConfigureContainer();
            if (CreateShell() != null)
            {
                InitializeShell();
            }
            InitializeModules();
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected virtual void ConfigureContainer()
        {
            Container.RegisterInstance(Container);
            Container.RegisterInstance(ModuleCatalog);
            Container.RegisterInstance<IRegionManager>(new RegionManager());
            Container.RegisterInstance<IServiceLocator>(new UnityServiceLocatorAdapter());
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        // moduł jest inicjalizowany po modułach, od których zależy; moduł wskazany nazwą typu spoza
        // załadowanych bibliotek jest szukany wśród modułów hosta
        protected virtual void InitializeModules()
        {
            var initialized = new HashSet<string>();
            var pending = ModuleCatalog.Modules.ToList();
            while (pending.Count > 0)
            {
                // Orders modules by DependsOn in this stub instead of through a module manager,
                // and First throws InvalidOperationException when no pending module has all its
                // dependencies initialized, as with a cycle or an unknown name, where Prism throws
                // its own module exceptions.
                var module = pending.First(m => m.DependsOn.All(initialized.Contains));
                var moduleType = Type.GetType(module.ModuleType) ?? typeof(UnityBootstrapper).Assembly.GetType(module.ModuleType.Split(',')[0], true);
                ((IModule)Container.Resolve(moduleType)).Initialize();
                initialized.Add(module.ModuleName);
                pending.Remove(module);
            }
        }
    }
}
