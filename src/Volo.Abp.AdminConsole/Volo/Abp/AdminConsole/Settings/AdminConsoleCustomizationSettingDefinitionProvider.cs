using Volo.Abp.Settings;

namespace Volo.Abp.AdminConsole.Settings;

public class AdminConsoleCustomizationSettingDefinitionProvider : SettingDefinitionProvider
{
    public override void Define(ISettingDefinitionContext context)
    {
        context.Add(
            new SettingDefinition("AdminConsole.Customization.ApplicationName")
                .WithProviders(TenantSettingValueProvider.ProviderName, GlobalSettingValueProvider.ProviderName, ConfigurationSettingValueProvider.ProviderName),
            new SettingDefinition("AdminConsole.Customization.LogoUrl")
                .WithProviders(TenantSettingValueProvider.ProviderName, GlobalSettingValueProvider.ProviderName, ConfigurationSettingValueProvider.ProviderName),
            new SettingDefinition("AdminConsole.Customization.InitialTheme")
                .WithProviders(TenantSettingValueProvider.ProviderName, GlobalSettingValueProvider.ProviderName, ConfigurationSettingValueProvider.ProviderName),
            new SettingDefinition("AdminConsole.Customization.ThemeOverrideCssPath")
                .WithProviders(TenantSettingValueProvider.ProviderName, GlobalSettingValueProvider.ProviderName, ConfigurationSettingValueProvider.ProviderName)
        );
    }
}
