// Stand-in for the ABP Framework, not the framework: registers MVC controllers, the virtual file system and the permission checker.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.Modularity;
using Volo.Abp.VirtualFileSystem;

namespace Volo.Abp.AspNetCore.Mvc;

public class AbpAspNetCoreMvcModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddControllers();
        context.Services.AddSingleton<IVirtualFileProvider, VirtualFileProvider>();
        context.Services.AddSingleton<IPermissionChecker, ConfigurationPermissionChecker>();
    }
}
