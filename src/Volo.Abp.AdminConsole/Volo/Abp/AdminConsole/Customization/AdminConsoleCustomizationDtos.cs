/*
 * Request and response shapes for the customization endpoints: responses default the application
 * name to "Admin Console", while every update field is nullable.
 */
namespace Volo.Abp.AdminConsole.Customization;

public class AdminConsoleCustomizationDto
{
    public string ApplicationName { get; set; } = "Admin Console";

    public string? LogoUrl { get; set; }

    public string? InitialTheme { get; set; }

    public string? ThemeOverrideCssPath { get; set; }
}

public class UpdateAdminConsoleCustomizationDto
{
    public string? ApplicationName { get; set; }

    public string? LogoUrl { get; set; }

    public string? InitialTheme { get; set; }

    public string? ThemeOverrideCssPath { get; set; }
}
