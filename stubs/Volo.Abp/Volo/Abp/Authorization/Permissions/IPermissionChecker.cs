// Stand-in for the ABP Framework, not the framework: the permission system.
using System.Threading.Tasks;

namespace Volo.Abp.Authorization.Permissions;

public interface IPermissionChecker
{
    Task<bool> IsGrantedAsync(string name);
}
