// Stand-in for the ABP Framework, not the framework: a module configures services and the application's pipeline.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Volo.Abp.Modularity;

/// <summary>
/// Unlike ABP's AbpModule, there are no pre or post configure and initialization hooks, no async
/// variants and no shutdown hook.
/// </summary>
public abstract class AbpModule
{
    protected internal ServiceConfigurationContext ServiceConfigurationContext { get; internal set; } = null!;

    public virtual void ConfigureServices(ServiceConfigurationContext context)
    {
    }

    public virtual void OnApplicationInitialization(ApplicationInitializationContext context)
    {
    }

    protected void Configure<TOptions>(Action<TOptions> configureOptions)
        where TOptions : class
    {
        ServiceConfigurationContext.Services.Configure(configureOptions);
    }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class DependsOnAttribute : Attribute
{
    public Type[] DependedModuleTypes { get; }

    public DependsOnAttribute(params Type[] dependedModuleTypes)
    {
        DependedModuleTypes = dependedModuleTypes;
    }
}

public class ServiceConfigurationContext
{
    public IServiceCollection Services { get; }

    public IConfiguration Configuration { get; }

    public ServiceConfigurationContext(IServiceCollection services, IConfiguration configuration)
    {
        Services = services;
        Configuration = configuration;
    }
}

public class ApplicationInitializationContext
{
    private readonly IApplicationBuilder _app;

    public ApplicationInitializationContext(IApplicationBuilder app)
    {
        _app = app;
    }

    public IApplicationBuilder GetApplicationBuilder() => _app;
}
