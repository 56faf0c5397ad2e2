// Stand-in for Microsoft.Maui.Hosting: the app builder holds a service collection with logging (as MAUI's does) and
// builds the app's services; UseMauiApp registers the application class; fonts are only named (nothing is rendered).
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Maui.Hosting
{
    public interface IFontCollection
    {
        IFontCollection AddFont(string filename, string? alias = null);
    }

    sealed class FontCollection : IFontCollection
    {
        public IFontCollection AddFont(string filename, string? alias = null) => this;
    }

    public sealed class MauiAppBuilder
    {
        internal MauiAppBuilder() => Services.AddLogging();

        public IServiceCollection Services { get; } = new ServiceCollection();

        public MauiAppBuilder ConfigureFonts(Action<IFontCollection> configure)
        {
            configure(new FontCollection());
            return this;
        }

        public MauiAppBuilder UseMauiApp<TApp>() where TApp : class, IApplication
        {
            Services.TryAddSingleton<IApplication, TApp>();
            return this;
        }

        public MauiApp Build() => new(Services.BuildServiceProvider());
    }

    public sealed class MauiApp(IServiceProvider services)
    {
        public IServiceProvider Services { get; } = services;

        public static MauiAppBuilder CreateBuilder() => new();
    }
}
