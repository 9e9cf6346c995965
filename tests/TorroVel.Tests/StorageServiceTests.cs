/*
 * Runs StorageService against a fresh temporary folder for each test by pointing XDG_CONFIG_HOME
 * at it, and checks the defaults and a save-and-load round trip.
 */
using System;
using System.IO;
using System.Linq;
using TorroVel.Models;
using TorroVel.Services;
using Xunit;

namespace TorroVel.Tests;

// On Linux, .NET takes the application-data folder from XDG_CONFIG_HOME, so no real settings are touched.
public class StorageServiceTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    /// <summary>
    /// Kept so that Dispose can restore the variable, which unsets it again when it was null.
    /// </summary>
    private readonly string? _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    public StorageServiceTests()
    {
        // GetFolderPath gives an empty path for a folder that does not exist.
        Directory.CreateDirectory(_folder);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
        // Deletes the folder along with any settings a test wrote, so no test sees another test's
        // file.
        if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
    }

    [Fact]
    public void WithNoFileLoadingGivesTheTwentyFiveDefaults()
    {
        // No file exists in the new folder, so LoadSettings takes the default branch.
        var shops = StorageService.LoadSettings().TrustedShops;

        Assert.Equal(25, shops.Count);
        Assert.All(shops, s => Assert.True(s.IsEnabled && !s.IsCustom));
        // Distinct Ids show that each default got its own Guid.
        Assert.Equal(25, shops.Select(s => s.Id).Distinct().Count());
    }

    [Fact]
    public void SavedSettingsAreLoadedBack()
    {
        var settings = StorageService.LoadSettings();
        settings.TrustedShops[0].IsEnabled = false;
        settings.TrustedShops.Add(new TrustedShop { Name = "自作ショップ", Domain = "my.shop.jp", IsCustom = true });

        StorageService.SaveSettings(settings);
        var loaded = StorageService.LoadSettings().TrustedShops;

        Assert.True(File.Exists(Path.Combine(_folder, "TorroVel", "settings.json")));
        Assert.Equal(26, loaded.Count);
        Assert.False(loaded[0].IsEnabled);
        // The Id matches because it travels through the JSON instead of being generated anew on
        // load.
        Assert.Equal(settings.TrustedShops[0].Id, loaded[0].Id);
        Assert.Contains(loaded, s => s.IsCustom && s.Name == "自作ショップ" && s.Domain == "my.shop.jp");
    }
}
