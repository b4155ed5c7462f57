// Stand-in for the host shell's screen factory catalog: screens registered by key, built by key.
// The shell shows the screens it builds in its tabs; this stand-in only builds them.
using System;
using System.Collections.Generic;

namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>
    /// A screen the shell can build and initialize.
    /// </summary>
    public interface IScreen
    {
        /// <summary>
        /// Sets the screen up for its subject and state.
        /// </summary>
        void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState);
    }

    /// <summary>
    /// Builds the screen registered under a key.
    /// </summary>
    public interface IScreenFactory
    {
        /// <summary>
        /// The key the screen is registered under.
        /// </summary>
        string FactoryKey { get; }

        /// <summary>
        /// Builds and initializes the screen.
        /// </summary>
        IScreen CreateScreen(IUnityContainer container, ScreenSubject screenSubject, ScreenState screenState);
    }

    /// <summary>
    /// Builds a screen through a creator delegate.
    /// </summary>
    public class DelegateScreenFactory : IScreenFactory
    {
        private readonly Func<IUnityContainer, ScreenSubject, ScreenState, IScreen> _creator;

        public DelegateScreenFactory(string factoryKey, Func<IUnityContainer, ScreenSubject, ScreenState, IScreen> creator)
        {
            FactoryKey = factoryKey;
            _creator = creator;
        }

        public string FactoryKey { get; private set; }

        public IScreen CreateScreen(IUnityContainer container, ScreenSubject screenSubject, ScreenState screenState)
        {
            return _creator(container, screenSubject, screenState);
        }
    }

    /// <summary>
    /// Builds a screen of a type through the container, then initializes it.
    /// </summary>
    public class TypeScreenFactory : IScreenFactory
    {
        private readonly Type _screenType;

        public TypeScreenFactory(string factoryKey, Type screenType)
        {
            FactoryKey = factoryKey;
            _screenType = screenType;
        }

        public string FactoryKey { get; private set; }

        public IScreen CreateScreen(IUnityContainer container, ScreenSubject screenSubject, ScreenState screenState)
        {
            IScreen screen = (IScreen)container.Resolve(_screenType);
            screen.InitializeScreen(container, screenSubject, screenState);
            return screen;
        }
    }

    /// <summary>
    /// The shell's catalog of screen factories.
    /// </summary>
    public interface IScreenFactoryCatalog
    {
        void RegisterScreenFactory(string factoryKey, Type screenType);

        void RegisterScreenFactory(IScreenFactory screenFactory);

        /// <summary>
        /// Builds the screen registered under the key, for the subject and state.
        /// </summary>
        IScreen CreateScreen(string factoryKey, ScreenSubject screenSubject, ScreenState screenState);
    }

    /// <summary>
    /// Screen factories by key; a key registered again replaces the earlier factory.
    /// </summary>
    public class ScreenFactoryCatalog : IScreenFactoryCatalog
    {
        private readonly IUnityContainer _container;
        private readonly Dictionary<string, IScreenFactory> _factories = new Dictionary<string, IScreenFactory>();

        public ScreenFactoryCatalog(IUnityContainer container)
        {
            _container = container;
        }

        public void RegisterScreenFactory(string factoryKey, Type screenType)
        {
            RegisterScreenFactory(new TypeScreenFactory(factoryKey, screenType));
        }

        public void RegisterScreenFactory(IScreenFactory screenFactory)
        {
            _factories[screenFactory.FactoryKey] = screenFactory;
        }

        public IScreen CreateScreen(string factoryKey, ScreenSubject screenSubject, ScreenState screenState)
        {
            IScreenFactory factory;
            if (!_factories.TryGetValue(factoryKey, out factory))
            {
                throw new KeyNotFoundException("No screen is registered under " + factoryKey + ".");
            }
            return factory.CreateScreen(_container, screenSubject, screenState);
        }
    }

    /// <summary>
    /// The shell's registry of views; the module keeps it and calls none of its members.
    /// </summary>
    public interface ICommonShellViewRegistry
    {
    }

    /// <summary>
    /// The view registry the shell hands to the module.
    /// </summary>
    public class CommonShellViewRegistry : ICommonShellViewRegistry
    {
    }
}
