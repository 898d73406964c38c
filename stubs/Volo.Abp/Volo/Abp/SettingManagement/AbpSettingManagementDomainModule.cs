// Stand-in for the ABP Framework, not the framework: registers the in-memory setting store and the setting provider.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.Settings;

namespace Volo.Abp.SettingManagement;

public class AbpSettingManagementDomainModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<SettingManager>();
        context.Services.AddSingleton<ISettingManager>(sp => sp.GetRequiredService<SettingManager>());
        context.Services.AddSingleton<ISettingStore>(sp => sp.GetRequiredService<SettingManager>());
        context.Services.AddSingleton<ISettingProvider, SettingProvider>();
    }
}
