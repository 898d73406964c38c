// Stand-in for the ABP Framework, not the framework: every SettingDefinitionProvider in a module's assembly is registered
// by AddApplicationAsync, and SettingProvider reads their definitions.
using System.Collections.Generic;

namespace Volo.Abp.Settings;

public interface ISettingDefinitionContext
{
    void Add(params SettingDefinition[] definitions);
}

public abstract class SettingDefinitionProvider
{
    public abstract void Define(ISettingDefinitionContext context);
}

public class SettingDefinitionContext : ISettingDefinitionContext
{
    public Dictionary<string, SettingDefinition> Definitions { get; } = new();

    public void Add(params SettingDefinition[] definitions)
    {
        foreach (var definition in definitions)
        {
            Definitions[definition.Name] = definition;
        }
    }
}
