// Stand-in for the ABP Framework, not the framework: written from the callers in Volo.Abp.AdminConsole.
using System;

namespace Volo.Abp;

public class AbpException : Exception
{
    public AbpException(string message)
        : base(message)
    {
    }
}
