// Phone-platform stand-in: what Android answers for Essentials' DeviceDisplay, FileSystem and AppInfo,
// and the named font sizes (sp) of the XAML's FontSize="Medium" etc.
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System.Reflection;

namespace Phone;

sealed class Essentials : IDeviceDisplay, IFileSystem, IAppInfo, IFontNamedSizeService
{
    public bool KeepScreenOn { get; set; }
    public DisplayInfo MainDisplayInfo => PhoneHost.Display;
    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

    public string AppDataDirectory => PhoneHost.AppDataDirectory;
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));

    static AssemblyName App => (PhoneHost.App?.GetType().Assembly ?? Assembly.GetEntryAssembly()).GetName();
    public string PackageName => App.Name;
    public string Name => App.Name;
    public Version Version => App.Version;
    public string VersionString => Version.ToString(3);
    public string BuildString => Version.Revision.ToString();
    /// <summary>
    /// Does nothing in this stub; on Android the real call opens the app's settings screen.
    /// </summary>
    public void ShowSettingsUI() { }
    /// <summary>
    /// Always Light here, whereas the real value follows the system's light or dark mode.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Body => 16,
        NamedSize.Header => 96,
        NamedSize.Title => 24,
        NamedSize.Subtitle => 16,
        NamedSize.Caption => 12,
        _ => 14,
    };
}
