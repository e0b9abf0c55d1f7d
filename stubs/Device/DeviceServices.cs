// Stand-in for the phone's platform services that Microsoft.Maui.Essentials asks for: Preferences kept in a
// file (so a login survives a restart) and a Geolocation that reports the position set for the device.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;

namespace Device;

/// <summary>
/// FilePreferences ignores sharedName in every method, so all shared names read and write the same
/// file. MAUI keeps a separate store for each shared name.
/// </summary>
sealed class FilePreferences : IPreferences
{
    readonly string _file;
    readonly Dictionary<string, string> _values;

    public FilePreferences(string folder)
    {
        Directory.CreateDirectory(folder);
        _file = Path.Combine(folder, "preferences.json");
        _values = File.Exists(_file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_file)) : new();
    }

    public bool ContainsKey(string key, string sharedName = null) => _values.ContainsKey(key);

    public void Remove(string key, string sharedName = null) => Save(() => _values.Remove(key));

    public void Clear(string sharedName = null) => Save(_values.Clear);

    public void Set<T>(string key, T value, string sharedName = null) =>
        Save(() => _values[key] = Convert.ToString(value, CultureInfo.InvariantCulture));

    public T Get<T>(string key, T defaultValue, string sharedName = null) =>
        _values.TryGetValue(key, out var text) ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue;

    void Save(Action change)
    {
        change();
        File.WriteAllText(_file, JsonSerializer.Serialize(_values));
    }
}

sealed class FixedGeolocation(Location location) : IGeolocation
{
    /// <summary>
    /// Both methods return the set position at once and ignore the request's accuracy, timeout and
    /// token, where a device would take a fresh fix.
    /// </summary>
    public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(location);
    public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(location);
    public bool IsListeningForeground => false;
    /// <summary>
    /// In MAUI this reports whether the device's location service is on; here it only reports
    /// whether a position was given at start.
    /// </summary>
    public bool IsEnabled => location != null;
    public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged { add { } remove { } }
    public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);
    public void StopListeningForeground() { }
}

static class DeviceServices
{
    // Hands the services to Essentials through its own platform hook, as a platform head does.
    public static void Install(string dataFolder, string location)
    {
        var position = location?.Split(',').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        SetDefault(typeof(Preferences), new FilePreferences(dataFolder));
        SetDefault(typeof(Geolocation), new FixedGeolocation(position == null ? null : new Location(position[0], position[1])));
    }

    static void SetDefault(Type api, object implementation) =>
        api.GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, [implementation]);
}
