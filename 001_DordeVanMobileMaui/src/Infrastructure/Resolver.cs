using Microsoft.Extensions.DependencyInjection;

namespace DordeVan.Mobile.Maui.Infrastructure
{
    public static class Resolver
    {
        /// <summary>
        /// Static and set once at startup; every Resolve before RegisterServiceProvider throws.
        /// </summary>
        private static IServiceProvider serviceProvider;

        // Gets the Service Provider
        public static IServiceProvider ServiceProvider =>
            serviceProvider ?? throw new Exception("Service provider has not been initialized");
        
        // Use this to register the IServiceProvider
        public static void RegisterServiceProvider(IServiceProvider sp) => serviceProvider = sp;

        // Strongly typed service resolver
        public static T Resolve<T>() where T : class => ServiceProvider.GetRequiredService<T>();
    }
}
