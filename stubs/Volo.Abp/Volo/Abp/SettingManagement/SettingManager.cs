// Stand-in for the ABP Framework, not the framework: keeps setting values in memory, by provider name.
// There is no multi-tenancy here: the current tenant is the host side. An empty value removes the stored one.
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Volo.Abp.Settings;

namespace Volo.Abp.SettingManagement;

public class SettingManager : ISettingManager, ISettingStore
{
    private readonly ConcurrentDictionary<(string ProviderName, string Name), string> _values = new();

    public Task SetForCurrentTenantAsync(string name, string value)
    {
        var key = (TenantSettingValueProvider.ProviderName, name);
        if (string.IsNullOrEmpty(value))
        {
            _values.TryRemove(key, out _);
        }
        else
        {
            _values[key] = value;
        }

        return Task.CompletedTask;
    }

    public string? GetOrNull(string providerName, string name)
    {
        return _values.TryGetValue((providerName, name), out var value) ? value : null;
    }
}
