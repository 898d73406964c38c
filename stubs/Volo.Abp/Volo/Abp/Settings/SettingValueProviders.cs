// Stand-in for the ABP Framework, not the framework: the names of the setting value providers.
namespace Volo.Abp.Settings;

public static class TenantSettingValueProvider
{
    public const string ProviderName = "T";
}

public static class GlobalSettingValueProvider
{
    public const string ProviderName = "G";
}

public static class ConfigurationSettingValueProvider
{
    public const string ProviderName = "C";
}
