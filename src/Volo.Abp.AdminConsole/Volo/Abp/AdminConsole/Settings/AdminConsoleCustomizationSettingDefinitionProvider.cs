/*
 * Registers four admin console customization settings: application name, logo URL, initial theme
 * and theme override stylesheet path. Each one is limited to the tenant, global and configuration
 * value providers, so it can be set per tenant, for the whole host, or from configuration.
 */
using Volo.Abp.Settings;

namespace Volo.Abp.AdminConsole.Settings;

public class AdminConsoleCustomizationSettingDefinitionProvider : SettingDefinitionProvider
{
    public override void Define(ISettingDefinitionContext context)
    {
        // None of the definitions passes a default value, so a setting stays unset until one of
        // its listed providers supplies a value.
        context.Add(
            new SettingDefinition(AdminConsoleCustomizationSettingNames.ApplicationName)
                .WithProviders(TenantSettingValueProvider.ProviderName, GlobalSettingValueProvider.ProviderName, ConfigurationSettingValueProvider.ProviderName),
            new SettingDefinition(AdminConsoleCustomizationSettingNames.LogoUrl)
                .WithProviders(TenantSettingValueProvider.ProviderName, GlobalSettingValueProvider.ProviderName, ConfigurationSettingValueProvider.ProviderName),
            new SettingDefinition(AdminConsoleCustomizationSettingNames.InitialTheme)
                .WithProviders(TenantSettingValueProvider.ProviderName, GlobalSettingValueProvider.ProviderName, ConfigurationSettingValueProvider.ProviderName),
            new SettingDefinition(AdminConsoleCustomizationSettingNames.ThemeOverrideCssPath)
                .WithProviders(TenantSettingValueProvider.ProviderName, GlobalSettingValueProvider.ProviderName, ConfigurationSettingValueProvider.ProviderName)
        );
    }
}
