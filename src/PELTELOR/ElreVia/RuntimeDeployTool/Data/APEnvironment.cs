/*
 * Gives static access to the shared engine services: the engine, object manager, message storage,
 * option storage, and target settings manager and provider. Reading any property for the first
 * time builds one DependencyBag, and its constructor has the component model singleton inject the
 * provider properties marked for injection. Each property getter then returns the current Value of
 * the matching provider, so providers that a product does not offer only matter when their
 * property is read.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.ComponentModel;

namespace PELTELOR.ElreVia.RuntimeDeployTool.Data
{
    static class APEnvironment
    {
        public static IEngine Engine
        {
            get { return s_bag.Value.EngineProvider.Value; }
        }

        public static IObjectManager13 ObjectMgr
        {
            get { return s_bag.Value.ObjectManagerProvider.Value; }
        }

        public static IMessageStorage MessageStorage
        {
            get { return s_bag.Value.IMessageStorageProvider.Value; }
        }

        public static IOptionStorage OptionStorage
        {
            get { return s_bag.Value.OptionStorageProvider.Value; }
        }

        public static ITargetSettingsManager2 TargetSettingsMgr
        {
            get { return s_bag.Value.TargetSettingsMgrProvider.Value; }
        }

        public static ITargetSettingsProvider TargetSettingsProvider
        {
            get { return s_bag.Value.TargetSettingsProviderProvider.Value; }
        }

        /// <summary>
        /// Lazy&lt;T&gt; made with only a factory uses ExecutionAndPublication mode, so threads
        /// that race on the first access still get one shared bag.
        /// </summary>
        private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => { return new DependencyBag(); });
    }

    class DependencyBag : IDependencyInjectable
    {
        public DependencyBag()
        {
            // Injection runs inside the constructor, so every provider property is set before the
            // Lazy hands the bag to any getter in APEnvironment.
            PELTELOR.ElreVia.Core.ComponentModel.ComponentModel.Singleton.InjectDependencies(this, this.GetType());
        }

        /// <summary>
        /// InjectionComplete is the IDependencyInjectable callback, and the bag has no setup left
        /// to do after injection.
        /// </summary>
        public void InjectionComplete() { }

        #region LazyEvaluated Properties
        //the lazy evaluation is done as not all of these properties are necessarily provided, depending on product
        // plus we don't necessarily use all of them, so no point spending time inject all of them always.
        [InjectSingleInstanceAttribute(Shared = true)]
        public ISharedSingleInstanceProvider<ITargetSettingsProvider> TargetSettingsProviderProvider { get; private set; }
        [InjectSingleInstanceAttribute(Shared=true)]
        public ISharedSingleInstanceProvider<ITargetSettingsManager2> TargetSettingsMgrProvider { get; private set; }
        [InjectSingleInstanceAttribute(Shared = true)]
        public ISharedSingleInstanceProvider<IOptionStorage> OptionStorageProvider { get; private set; }
        [InjectSingleInstanceAttribute(Shared = true)]
        public ISharedSingleInstanceProvider<IMessageStorage> IMessageStorageProvider { get; private set; }
        [InjectSingleInstanceAttribute(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManager13> ObjectManagerProvider { get; private set; }
        [InjectSingleInstanceAttribute(Shared = true)]
        public ISharedSingleInstanceProvider<IEngine> EngineProvider { get; private set; }
        #endregion

    }
};
