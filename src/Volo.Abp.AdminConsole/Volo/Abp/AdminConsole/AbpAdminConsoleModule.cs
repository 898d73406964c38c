/*
 * Plugs the admin console into the host: it binds AbpAdminConsoleOptions from the "AdminConsole"
 * configuration section and adds the module assembly's embedded files to the virtual file system.
 * At startup it adds the SPA middleware only when the bound IsEnabled is true. The DependsOn
 * modules load first and supply MVC and the setting store.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.AdminConsole.Middleware;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.Modularity;
using Volo.Abp.SettingManagement;
using Volo.Abp.VirtualFileSystem;

namespace Volo.Abp.AdminConsole;

[DependsOn(
    typeof(AbpAspNetCoreMvcModule),
    typeof(AbpSettingManagementDomainModule))]
public class AbpAdminConsoleModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.Configure<AbpAdminConsoleOptions>(context.Configuration.GetSection("AdminConsole"));

        Configure<AbpVirtualFileSystemOptions>(options =>
        {
            options.FileSets.AddEmbedded<AbpAdminConsoleModule>();
        });
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        var app = context.GetApplicationBuilder();
        // The flag is read once, when the pipeline is built. When it is false the middleware is
        // never added, so /admin-console/ answers 404.
        if (app.ApplicationServices.GetRequiredService<IOptions<AbpAdminConsoleOptions>>().Value.IsEnabled)
        {
            app.UseMiddleware<AdminConsoleSpaMiddleware>();
        }
    }
}
