/*
 * Checks GET /admin-console/api/modules, a map from module name to whether its service resolves in
 * the host. Registering IdentityUserAppService turns "identity" on in that host only. Setting
 * management, which the host loads, reports true and saas reports false.
 */
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Identity;
using Xunit;

namespace Volo.Abp.AdminConsole.Controllers;

public class AdminConsoleModuleDiscoveryControllerTests
{
    [Fact]
    public async Task Reports_The_Modules_Whose_Services_Resolve()
    {
        // Adds the one service the identity check looks for, on top of the host's own
        // registrations.
        var hosted = AdminConsoleTestHost.CreateClient(builder => builder.ConfigureServices(services =>
            services.AddSingleton<IIdentityUserAppService, IdentityUserAppService>()));
        var modules = await hosted.GetFromJsonAsync<Dictionary<string, bool>>("/admin-console/api/modules");

        Assert.True(modules!["settingManagement"]);
        Assert.True(modules["identity"]);
        Assert.False(modules["saas"]);
        var notHosted = await AdminConsoleTestHost.CreateClient().GetFromJsonAsync<Dictionary<string, bool>>("/admin-console/api/modules");
        // A host without that registration reports identity as false.
        Assert.False(notHosted!["identity"]);
    }
}
