// Stand-in for the ABP Framework, not the framework: loads a module and its DependsOn tree, each module once and its
// dependencies first; registers the SettingDefinitionProviders of the modules' assemblies and adds those
// assemblies as MVC application parts; InitializeApplicationAsync initializes the modules in the same order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.Settings;

namespace Microsoft.AspNetCore.Builder;

public static class AbpApplicationExtensions
{
    public static Task AddApplicationAsync<TStartupModule>(this WebApplicationBuilder builder)
        where TStartupModule : AbpModule
    {
        var modules = new List<AbpModule>();
        AddModule(typeof(TStartupModule), modules);

        var context = new ServiceConfigurationContext(builder.Services, builder.Configuration);
        foreach (var module in modules)
        {
            module.ServiceConfigurationContext = context;
            // Only ConfigureServices runs here. ABP also calls each module's PreConfigureServices
            // before it and PostConfigureServices after it.
            module.ConfigureServices(context);
        }

        var partManager = builder.Services.AddMvcCore().PartManager;
        foreach (var assembly in modules.Select(x => x.GetType().Assembly).Distinct())
        {
            foreach (var type in assembly.GetTypes().Where(x => !x.IsAbstract && x.IsSubclassOf(typeof(SettingDefinitionProvider))))
            {
                builder.Services.AddSingleton(typeof(SettingDefinitionProvider), type);
            }

            if (!partManager.ApplicationParts.OfType<AssemblyPart>().Any(x => x.Assembly == assembly))
            {
                partManager.ApplicationParts.Add(new AssemblyPart(assembly));
            }
        }

        builder.Services.AddSingleton<IReadOnlyList<AbpModule>>(modules);
        return Task.CompletedTask;
    }

    public static Task InitializeApplicationAsync(this WebApplication app)
    {
        var context = new ApplicationInitializationContext(app);
        foreach (var module in app.Services.GetRequiredService<IReadOnlyList<AbpModule>>())
        {
            // This stub runs only this hook. ABP also runs OnPreApplicationInitialization and
            // OnPostApplicationInitialization passes over the modules.
            module.OnApplicationInitialization(context);
        }

        return Task.CompletedTask;
    }

    private static void AddModule(Type moduleType, List<AbpModule> modules)
    {
        if (modules.Any(x => x.GetType() == moduleType))
        {
            return;
        }

        foreach (var dependency in moduleType.GetCustomAttributes<DependsOnAttribute>().SelectMany(x => x.DependedModuleTypes))
        {
            AddModule(dependency, modules);
        }

        modules.Add((AbpModule)Activator.CreateInstance(moduleType)!);
    }
}
