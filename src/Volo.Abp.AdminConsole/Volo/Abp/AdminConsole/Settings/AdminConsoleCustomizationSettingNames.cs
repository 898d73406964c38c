/*
 * Setting name constants that share the "AdminConsole.Customization" prefix, so ApplicationName is
 * "AdminConsole.Customization.ApplicationName".
 */
namespace Volo.Abp.AdminConsole.Settings;

public static class AdminConsoleCustomizationSettingNames
{
    public const string GroupName = "AdminConsole.Customization";

    public const string ApplicationName = GroupName + ".ApplicationName";

    public const string LogoUrl = GroupName + ".LogoUrl";

    public const string InitialTheme = GroupName + ".InitialTheme";

    public const string ThemeOverrideCssPath = GroupName + ".ThemeOverrideCssPath";
}
