// Stand-in for the ABP Framework, not the framework: an MVC controller with a Logger; an AbpAuthorizationException
// thrown by an action answers 403 Forbidden, other exceptions keep ASP.NET Core's handling.
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.Authorization;

namespace Volo.Abp.AspNetCore.Mvc;

public abstract class AbpController : Controller
{
    protected ILogger Logger => HttpContext.RequestServices.GetRequiredService<ILoggerFactory>().CreateLogger(GetType());

    /// <summary>
    /// Always 403; ABP answers 401 when unauthenticated.
    /// </summary>
    public override void OnActionExecuted(ActionExecutedContext context)
    {
        if (context.Exception is AbpAuthorizationException)
        {
            context.Result = new StatusCodeResult(StatusCodes.Status403Forbidden);
            context.ExceptionHandled = true;
        }
    }
}
