/*
 * Reports which optional modules the running application hosts, as a JSON map from module id to
 * true or false. A module counts as hosted when any of its listed interface names matches a type
 * in a loaded assembly and the request's service provider returns an implementation for that type.
 * Type lookups are cached for the whole process by name, and misses are cached too, so a name not
 * found once stays unresolved. Setting management is always reported as present.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Volo.Abp.AspNetCore.Mvc;

namespace Volo.Abp.AdminConsole.Controllers;

/// <summary>
/// Reveals which optional ABP modules are hosted (loaded) in this application process.
/// </summary>
[Route("admin-console/api")]
public class AdminConsoleModuleDiscoveryController : AbpController
{
    /// <summary>
    /// Keyed by full type name. A null value means no loaded assembly defined that name when it was
    /// first looked up, so later calls skip the assembly scan.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Type?> ResolvedServiceInterfaceTypesByReference = new();

    /// <summary>
    /// Each module id is paired with one or more interface names, and a single resolvable name is
    /// enough to mark the module as hosted.
    /// </summary>
    private static readonly (string ModuleId, string[] ConsiderHosted)[] ModuleServiceMarkers =
    [
        ("identity",
            ["Volo.Abp.Identity.IIdentityUserAppService"]),
        ("saas",
            ["Volo.Saas.Host.ITenantAppService"]),
        ("auditLogging",
            ["Volo.Abp.AuditLogging.IAuditLogsAppService"]),
        ("gdpr",
            ["Volo.Abp.Gdpr.IGdprRequestAppService"]),
        ("openIddict",
            ["Volo.Abp.OpenIddict.Applications.IApplicationAppService"]),
        ("aiManagement",
            [
                "Volo.AIManagement.Workspaces.IWorkspaceAppService",
                "Volo.AIManagement.McpServers.IMcpServerAppService",
                "Volo.AIManagement.WorkspaceDataSources.IWorkspaceDataSourceAppService",
                "Volo.Abp.AI.Engines.IAiEngineAppService"
            ]),
        ("lowCodeDesigner",
            ["Volo.Abp.LowCode.Designer.Modeling.ILowCodeModelAppService"]),
        ("textTemplateManagement",
            ["Volo.Abp.TextTemplateManagement.TextTemplates.ITemplateDefinitionAppService"])
    ];

    private static Type? ResolveServiceType(string typeReference)
    {
        return ResolvedServiceInterfaceTypesByReference.GetOrAdd(typeReference, name =>
        {
            // Assemblies are checked in the order the app domain returns them, and the first one
            // that defines the name wins.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    var resolvedServiceType = assembly.GetType(name);
                    if (resolvedServiceType != null)
                    {
                        return resolvedServiceType;
                    }
                }
                catch (System.Reflection.ReflectionTypeLoadException)
                {
                    //Ignore reflection load errors.
                }
            }

            return null;
        });
    }

    private static bool ServiceResolvableByInterfaceReference(
        IServiceProvider serviceProvider,
        string typeReference)
    {
        var serviceType = ResolveServiceType(typeReference);
        if (serviceType == null)
        {
            return false;
        }

        try
        {
            // An unregistered service yields null and so false. Any exception thrown while
            // building the implementation is also reported as not hosted rather than failing the
            // request.
            return serviceProvider.GetService(serviceType) != null;
        }
        catch
        {
            return false;
        }
    }

    private static bool AnyResolvableInterfaceFromReferences(
        IServiceProvider serviceProvider,
        IReadOnlyCollection<string> references)
    {
        foreach (var typeRef in references)
        {
            if (ServiceResolvableByInterfaceReference(serviceProvider, typeRef))
            {
                return true;
            }
        }

        return false;
    }

    [HttpGet("modules")]
    public IActionResult GetAvailableModules([FromServices] IServiceProvider serviceProvider)
    {
        // Setting management is never probed; it is always reported as true.
        var modules = new Dictionary<string, bool>
        {
            ["settingManagement"] = true
        };

        foreach (var (moduleId, references) in ModuleServiceMarkers)
        {
            // For example, aiManagement becomes true even if only the AI engine service is
            // registered and the three other interfaces are absent.
            modules[moduleId] = AnyResolvableInterfaceFromReferences(serviceProvider, references);
        }

        // Only the ids whose value is true are written to the log.
        Logger.LogDebug(
            "Admin console module discovery: {Modules}",
            string.Join(", ", modules.Where(m => m.Value).Select(m => m.Key)));

        return Ok(modules);
    }
}
