// Stand-in for the ABP Framework, not the framework: reads a setting's current value.
using System.Threading.Tasks;

namespace Volo.Abp.Settings;

public interface ISettingProvider
{
    Task<string?> GetOrNullAsync(string name);
}

public interface ISettingStore
{
    string? GetOrNull(string providerName, string name);
}
