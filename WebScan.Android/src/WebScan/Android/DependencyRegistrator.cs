/*
 * Registers the app's services with Splat's Locator once per process, guarded by a lock so
 * concurrent callers cannot register them twice.
 */
using RoutiGo.Mobile.Core.Initializers.Interfaces;
using RoutiGo.Mobile.Core.Platforms.Android.Views.Initializers;
using RoutiGo.Mobile.Camera.Interfaces;
using RoutiGo.Mobile.Camera.Platforms.Android.Services;
using RoutiGo.Mobile.Camera.Services.Interfaces;
using Splat;
using WebScan.Android.Services;
using WebScan.Android.Services.Interfaces;
using WebScan.Services.Auth;
using WebScan.Services.Auth.Interfaces;

namespace WebScan.Android
{
    public static class DependencyRegistrator
    {
        private static readonly object Mutex = new object();

        /// <summary>
        /// Set only after RegisterDependencies returns, so if it throws, the flag stays false and
        /// the next call retries.
        /// </summary>
        private static bool _isInitialised;

        public static void EnsureDependenciesRegistration()
        {
            // Holding the lock across the check and the set keeps two threads from both
            // registering.
            lock (Mutex)
            {
                if (_isInitialised)
                {
                    return;
                }

                RegisterDependencies();

                _isInitialised = true;
            }
        }

        private static void RegisterDependencies()
        {
            // Register takes a factory that Splat invokes on each resolve, so every request gets a
            // new instance.
            Locator.CurrentMutable.Register<IPageViewInitializer>(() =>
            {
                return new PageViewInitializer();
            });

            Locator.CurrentMutable.Register<IAuthTokenService>(() =>
            {
                return new AuthTokenService();
            });

            Locator.CurrentMutable.Register<IFirebaseAuthService>(() =>
            {
                return new FirebaseAuthService();
            });

            Locator.CurrentMutable.Register<IAlertService>(() =>
            {
                return new AlertService();
            });

            // RegisterConstant stores this single instance, which every resolve then shares.
            Locator.CurrentMutable.RegisterConstant<IContextAccessor>(new ContextAccessor());

            Locator.CurrentMutable.Register<IMediaService>(() => new MediaService());

            // The CameraService is created on its first resolve and reused afterwards.
            Locator.CurrentMutable.RegisterLazySingleton<ICameraService>(() => new CameraService());

            // Without a type argument, the constant is registered under its own App type.
            Locator.CurrentMutable.RegisterConstant(new App());
        }
    }
}
