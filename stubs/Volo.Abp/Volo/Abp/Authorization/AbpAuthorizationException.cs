// Stand-in for the ABP Framework, not the framework: thrown when a permission is missing; AbpController answers it with 403.
namespace Volo.Abp.Authorization;

public class AbpAuthorizationException : AbpException
{
    public AbpAuthorizationException(string message)
        : base(message)
    {
    }
}
