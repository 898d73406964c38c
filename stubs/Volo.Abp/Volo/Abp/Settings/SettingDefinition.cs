// Stand-in for the ABP Framework, not the framework: a setting's name and the value providers it may be read from.
using System.Collections.Generic;

namespace Volo.Abp.Settings;

public class SettingDefinition
{
    public string Name { get; }

    public List<string> Providers { get; } = new();

    public SettingDefinition(string name)
    {
        Name = name;
    }

    public SettingDefinition WithProviders(params string[] providers)
    {
        Providers.AddRange(providers);
        return this;
    }
}
