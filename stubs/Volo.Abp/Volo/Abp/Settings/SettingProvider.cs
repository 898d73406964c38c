// Stand-in for the ABP Framework, not the framework: looks a defined setting up in the providers its definition allows:
// the current tenant's stored value, then the global one, then the configuration key "Settings:<name>".
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

namespace Volo.Abp.Settings;

public class SettingProvider : ISettingProvider
{
    /// <summary>
    /// There is no user provider and no default-value provider here. ABP reads the user's value
    /// first and falls back to the definition's default value.
    /// </summary>
    private static readonly string[] ProviderOrder =
    [
        TenantSettingValueProvider.ProviderName,
        GlobalSettingValueProvider.ProviderName,
        ConfigurationSettingValueProvider.ProviderName
    ];

    private readonly Lazy<Dictionary<string, SettingDefinition>> _definitions;
    private readonly ISettingStore _settingStore;
    private readonly IConfiguration _configuration;

    public SettingProvider(
        IEnumerable<SettingDefinitionProvider> definitionProviders,
        ISettingStore settingStore,
        IConfiguration configuration)
    {
        _definitions = new Lazy<Dictionary<string, SettingDefinition>>(() =>
        {
            var context = new SettingDefinitionContext();
            foreach (var definitionProvider in definitionProviders)
            {
                definitionProvider.Define(context);
            }

            return context.Definitions;
        });
        _settingStore = settingStore;
        _configuration = configuration;
    }

    public Task<string?> GetOrNullAsync(string name)
    {
        if (!_definitions.Value.TryGetValue(name, out var definition))
        {
            throw new AbpException($"Undefined setting: {name}");
        }

        foreach (var providerName in ProviderOrder)
        {
            // A definition with an empty provider list reads nothing here and gives null. ABP
            // reads every provider when that list is empty.
            if (!definition.Providers.Contains(providerName))
            {
                continue;
            }

            var value = providerName == ConfigurationSettingValueProvider.ProviderName
                ? _configuration[$"Settings:{name}"]
                : _settingStore.GetOrNull(providerName, name);
            if (value != null)
            {
                return Task.FromResult<string?>(value);
            }
        }

        return Task.FromResult<string?>(null);
    }
}
