// Stand-in for nopCommerce 3.x (the host program): its engine over Autofac, the type finder,
// the start-up tasks and the plugin list. Written from the plugins' calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using Autofac;
using Nop.Core.Data;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Core.Plugins;
using Nop.Data;

namespace Nop.Core.Infrastructure
{
    /// <summary>
    /// Builds the Autofac container and keeps track of plugins. The type finder scans loaded
    /// assemblies, skipping framework ones, for registrars and start-up tasks, which each run in
    /// ascending Order before the container is handed to MVC. Resolving goes through a lifetime
    /// scope kept in the current request's items, or, outside a request, through the scope
    /// BeginScope began. PluginManager reads each Description.txt under the plugins folder, loads
    /// the assembly it names, and keeps installed plugins as a set of system names, rewritten to
    /// the given file on each mark.
    /// </summary>
    public interface IStartupTask
    {
        void Execute();
        int Order { get; }
    }

    public interface ITypeFinder
    {
        IEnumerable<Type> FindClassesOfType<T>();
    }

    /// <summary>
    /// Finds classes in the loaded assemblies: the host's and the plugins'
    /// </summary>
    public class AppDomainTypeFinder : ITypeFinder
    {
        private static readonly string[] SkippedAssemblies = { "System", "Microsoft", "Mono", "mscorlib", "Autofac" };

        public IEnumerable<Type> FindClassesOfType<T>()
        {
            return from assembly in AppDomain.CurrentDomain.GetAssemblies()
                   where !SkippedAssemblies.Any(assembly.FullName.StartsWith)
                   from type in GetTypes(assembly)
                   where typeof(T).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract
                   select type;
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }

    public static class EngineContext
    {
        public static NopEngine Current { get; private set; }

        /// <summary>
        /// Builds the container from every dependency registrar, runs the start-up tasks
        /// and hands the container to MVC
        /// </summary>
        public static NopEngine Initialize(string connectionString)
        {
            NopDbConfiguration.EnsureSet();
            Current = new NopEngine();
            Current.Initialize(connectionString);
            return Current;
        }
    }

    public class NopEngine
    {
        public IContainer Container { get; private set; }

        public void Initialize(string connectionString)
        {
            var typeFinder = new AppDomainTypeFinder();
            var builder = new ContainerBuilder();
            builder.RegisterInstance(new DataSettings { DataConnectionString = connectionString });
            builder.RegisterInstance(typeFinder).As<ITypeFinder>();
            foreach (var registrar in typeFinder.FindClassesOfType<IDependencyRegistrar>()
                .Select(t => (IDependencyRegistrar)Activator.CreateInstance(t)).OrderBy(r => r.Order))
                registrar.Register(builder, typeFinder);
            Container = builder.Build();

            foreach (var task in typeFinder.FindClassesOfType<IStartupTask>()
                .Select(t => (IStartupTask)Activator.CreateInstance(t)).OrderBy(t => t.Order))
                task.Execute();

            DependencyResolver.SetResolver(new NopDependencyResolver(this));
        }

        private ILifetimeScope _scopeOutsideWeb;

        /// <summary>
        /// The scope of the current web request; outside of one, the scope begun by BeginScope, else the container
        /// </summary>
        public ILifetimeScope Scope
        {
            get
            {
                var items = HttpContext.Current?.Items;
                if (items == null)
                    return _scopeOutsideWeb ?? Container;
                var scope = items[typeof(ILifetimeScope)] as ILifetimeScope;
                if (scope == null)
                    items[typeof(ILifetimeScope)] = scope = Container.BeginLifetimeScope();
                return scope;
            }
        }

        /// <summary>
        /// Outside of a web request: ends the scope begun before and begins a new one
        /// </summary>
        public void BeginScope()
        {
            _scopeOutsideWeb?.Dispose();
            _scopeOutsideWeb = Container.BeginLifetimeScope();
        }

        public T Resolve<T>()
        {
            return Scope.Resolve<T>();
        }

        public void EndRequest()
        {
            (HttpContext.Current?.Items[typeof(ILifetimeScope)] as IDisposable)?.Dispose();
        }
    }

    public class NopDependencyResolver : IDependencyResolver
    {
        private readonly NopEngine _engine;

        public NopDependencyResolver(NopEngine engine)
        {
            _engine = engine;
        }

        public object GetService(Type serviceType)
        {
            return _engine.Scope.ResolveOptional(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            // MVC keeps the filter providers it is given: hand it one that asks the installed plugins' each time
            if (serviceType == typeof(IFilterProvider))
                return new object[] { new InstalledPluginsFilterProvider(_engine) };
            return ((System.Collections.IEnumerable)_engine.Scope.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType))).Cast<object>();
        }
    }

    public class InstalledPluginsFilterProvider : IFilterProvider
    {
        private readonly NopEngine _engine;

        public InstalledPluginsFilterProvider(NopEngine engine)
        {
            _engine = engine;
        }

        public IEnumerable<Filter> GetFilters(ControllerContext controllerContext, ActionDescriptor actionDescriptor)
        {
            return _engine.Scope.Resolve<IEnumerable<IFilterProvider>>()
                .Where(provider => PluginManager.ReferencedPlugins.All(p => p.Installed || p.PluginType.Assembly != provider.GetType().Assembly))
                .SelectMany(provider => provider.GetFilters(controllerContext, actionDescriptor));
        }
    }
}

namespace Nop.Core.Infrastructure.DependencyManagement
{
    public interface IDependencyRegistrar
    {
        void Register(ContainerBuilder builder, ITypeFinder typeFinder);
        int Order { get; }
    }
}

namespace Nop.Core.Plugins
{
    public interface IPlugin
    {
        PluginDescriptor PluginDescriptor { get; set; }
        void Install();
        void Uninstall();
    }

    public abstract class BasePlugin : IPlugin
    {
        public virtual PluginDescriptor PluginDescriptor { get; set; }

        public virtual void Install()
        {
            PluginManager.MarkPluginAsInstalled(PluginDescriptor.SystemName, true);
        }

        public virtual void Uninstall()
        {
            PluginManager.MarkPluginAsInstalled(PluginDescriptor.SystemName, false);
        }
    }

    /// <summary>
    /// A plugin as its Description.txt describes it
    /// </summary>
    public class PluginDescriptor
    {
        public string SystemName { get; set; }
        public string FriendlyName { get; set; }
        public string Version { get; set; }
        public string Author { get; set; }
        public int DisplayOrder { get; set; }
        public Type PluginType { get; set; }

        public bool Installed
        {
            // Looked up in the installed set on every read, so it changes as soon as a plugin is
            // marked; nopCommerce's descriptor holds a flag set when plugins are loaded.
            get { return PluginManager.IsInstalled(SystemName); }
        }

        public T Instance<T>() where T : class, IPlugin
        {
            // Resolve throws when the plugin type is not registered; nopCommerce falls back to
            // building such a type unregistered.
            var plugin = EngineContext.Current.Scope.Resolve(PluginType) as T;
            if (plugin != null)
                plugin.PluginDescriptor = this;
            return plugin;
        }
    }

    /// <summary>
    /// Reads the plugins from their folders and keeps the list of installed ones (in a file, when given one)
    /// </summary>
    public static class PluginManager
    {
        private static readonly HashSet<string> InstalledPlugins = new HashSet<string>();
        private static string _installedPluginsFile;

        public static IList<PluginDescriptor> ReferencedPlugins { get; private set; } = new List<PluginDescriptor>();

        /// <summary>
        /// Loads each plugin's assembly named by the Description.txt files under the folder; gives
        /// the assemblies loaded from the folder (the plugins' and the libraries they bring)
        /// </summary>
        public static IEnumerable<Assembly> Initialize(string pluginsFolder, string installedPluginsFile = null)
        {
            _installedPluginsFile = installedPluginsFile;
            if (File.Exists(installedPluginsFile))
                InstalledPlugins.UnionWith(File.ReadAllLines(installedPluginsFile));
            var plugins = new List<PluginDescriptor>();
            foreach (var descriptionFile in Directory.GetFiles(pluginsFolder, "Description.txt", SearchOption.AllDirectories))
            {
                // A missing key, a repeated key or a non-numeric DisplayOrder throws here, where
                // nopCommerce's parser leaves the value at its default; an assembly not yet loaded
                // is loaded from the plugin folder itself, without nopCommerce's shadow copy.
                var values = File.ReadAllLines(descriptionFile).Where(l => l.Contains(':'))
                    .ToDictionary(l => l.Substring(0, l.IndexOf(':')).Trim(), l => l.Substring(l.IndexOf(':') + 1).Trim());
                var file = Path.Combine(Path.GetDirectoryName(descriptionFile), values["FileName"]);
                var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == Path.GetFileNameWithoutExtension(file))
                    ?? Assembly.LoadFrom(file);
                plugins.Add(new PluginDescriptor
                {
                    SystemName = values["SystemName"],
                    FriendlyName = values["FriendlyName"],
                    Version = values["Version"],
                    Author = values["Author"],
                    DisplayOrder = int.Parse(values["DisplayOrder"]),
                    PluginType = assembly.GetTypes().First(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract)
                });
            }
            ReferencedPlugins = plugins.OrderBy(p => p.DisplayOrder).ToList();
            var folder = Path.GetFullPath(pluginsFolder);
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.Location.StartsWith(folder));
        }

        public static bool IsInstalled(string systemName)
        {
            lock (InstalledPlugins)
                return InstalledPlugins.Contains(systemName);
        }

        public static void MarkPluginAsInstalled(string systemName, bool installed)
        {
            lock (InstalledPlugins)
            {
                if (installed)
                    InstalledPlugins.Add(systemName);
                else
                    InstalledPlugins.Remove(systemName);
                if (_installedPluginsFile != null)
                    File.WriteAllLines(_installedPluginsFile, InstalledPlugins);
            }
        }

        public static PluginDescriptor GetPluginDescriptorBySystemName(string systemName)
        {
            return ReferencedPlugins.FirstOrDefault(p => p.SystemName == systemName);
        }
    }
}
