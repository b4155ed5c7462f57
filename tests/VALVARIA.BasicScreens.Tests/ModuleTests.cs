/*
 * Builds a Unity container holding the five services the module's start reads, runs
 * Module.Initialize through it, then checks that the names the module registered resolve to the
 * expected types. Some names mix the VALVARIA and Valvaria spellings; they must match Initialize's
 * registration keys character for character. The Windows check comes first, before any module code
 * is reached.
 */
using System;
using System.Runtime.CompilerServices;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.BasicScreens.Tests
{
    /// <summary>
    /// The module's start. Module.Initialize names the module's WPF controls and screens, so it
    /// runs only where WPF does: elsewhere the test is reported as skipped.
    /// </summary>
    public class ModuleTests
    {
        [SkippableFact]
        public void InitializeRegistersWhatTheModulesCallersResolveByName()
        {
            // Skip.IfNot ends the test as skipped when the condition is false, so
            // InitializeAndResolve never runs off Windows.
            Skip.IfNot(OperatingSystem.IsWindows(), "Module.Initialize loads WPF types, which run on Windows only.");
            InitializeAndResolve();
        }

        /// <summary>
        /// Kept out of the test method, whose compiling would otherwise load the WPF types first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitializeAndResolve()
        {
            // The document receives this same container instance, and the screen factory catalog
            // is built around it as well.
            UnityContainer container = new UnityContainer();
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IScreenFactoryCatalog>(new ScreenFactoryCatalog(container));
            container.RegisterInstance<ICommonShellViewRegistry>(new CommonShellViewRegistry());
            container.RegisterInstance<IValvariaOptions>(new VALVARIAOptions { RunMode = VALVARIARunMode.Standalone });
            container.RegisterInstance<IValvariaDocument>(new VALVARIADocument { Container = container });

            // Module is resolved rather than constructed, so its constructor gets its dependencies
            // from the instances registered above.
            container.Resolve<Module>().Initialize();

            Assert.IsType<VALVARIAAssaysViewModel>(container.Resolve<IValvariaViewModel>("VALVARIAAssaysViewModel"));
            Assert.IsType<VALVARIAAssayViewModel>(container.Resolve<IValvariaViewModel>("VALVARIAAssayViewModel"));
            Assert.IsType<VALVARIABlendsViewModel>(container.Resolve<IValvariaViewModel>("VALVARIABlendsViewModel"));
            Assert.IsType<VALVARIAInputModel>(container.Resolve<IValvariaViewModel>("ValvariaInputModel"));
            Assert.IsType<VALVARIACharacterizationViewModel>(container.Resolve<IValvariaViewModel>("ValvariaCharacterizationViewModel"));
            Assert.IsType<VALVARIACharacterization>(container.Resolve<IValvariaCharaterization>());
            Assert.IsType<VALVARIAAssaysSummary>(container.Resolve<IValvariaAssaySummary>());
            // Two resolves returning one object show that the property manager view model is
            // registered with a lifetime that hands back a single shared instance.
            Assert.Same(container.Resolve<IValvariaViewModel>("VALVARIAPropertyManagerViewModel"), container.Resolve<IValvariaViewModel>("VALVARIAPropertyManagerViewModel"));
            // Exactly two plug-ins must come back; Unity's ResolveAll returns only named
            // registrations, so each plug-in has to be registered under a name.
            Assert.Equal(2, System.Linq.Enumerable.Count(container.ResolveAll<IValvariaPlugIn>()));
        }
    }
}
