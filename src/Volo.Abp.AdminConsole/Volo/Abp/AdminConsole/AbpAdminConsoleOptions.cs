/*
 * Holds the admin console settings that are bound through the options system. The middleware shown
 * reads only the root-redirect flag, the theme override stylesheet path and the application name;
 * every other value keeps the default set here unless it is configured.
 */
namespace Volo.Abp.AdminConsole;

public class AbpAdminConsoleOptions
{
    /// <summary>
    /// When true, requests for the site root are redirected to the admin console instead of being
    /// passed on.
    /// </summary>
    public bool RedirectRootToAdminConsole { get; set; } = false;

    public bool IsEnabled { get; set; } = true;

    public string? Authority { get; set; }

    public string AuthServerApplicationUrl { get; set; }

    public string ClientId { get; set; } = "AdminConsole_App";

    public string Scope { get; set; } = "openid profile email offline_access AdminConsole";

    public string? ThemeOverrideCssPath { get; set; }

    public string? ApplicationName { get; set; } = "Admin Console";

    public string? LogoUrl { get; set; }

    public string? InitialTheme { get; set; }

    public string? CustomizationPermissionName { get; set; }

    public string[]? LocalizationLanguages { get; set; }
}
