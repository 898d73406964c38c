// Stand-in for the ABP Framework, not the framework: it stands for sign-in and permission grants,
// and grants exactly the permission names listed in the configuration array "GrantedPermissions".
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

namespace Volo.Abp.Authorization.Permissions;

public class ConfigurationPermissionChecker : IPermissionChecker
{
    private readonly IConfiguration _configuration;

    public ConfigurationPermissionChecker(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public Task<bool> IsGrantedAsync(string name)
    {
        return Task.FromResult(_configuration.GetSection("GrantedPermissions").GetChildren()
            .Any(x => string.Equals(x.Value, name, StringComparison.Ordinal)));
    }
}
