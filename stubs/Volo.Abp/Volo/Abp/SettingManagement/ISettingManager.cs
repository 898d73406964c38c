// Stand-in for the ABP Framework, not the framework: writes setting values.
using System.Threading.Tasks;

namespace Volo.Abp.SettingManagement;

public interface ISettingManager
{
    Task SetForCurrentTenantAsync(string name, string value);
}
