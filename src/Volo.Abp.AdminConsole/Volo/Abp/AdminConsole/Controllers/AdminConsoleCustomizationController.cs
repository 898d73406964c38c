/*
 * Lets a permitted user read and save the admin console's branding settings (application name,
 * logo, initial theme, theme override CSS path) for the current tenant. Both endpoints check the
 * permission named in options before anything else, and an unset name turns the feature off for
 * everyone. Saving normalizes each field, writes all four settings, then reads them back through
 * the setting provider. The response therefore shows effective values with option fallbacks rather
 * than echoing the input.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Volo.Abp.AdminConsole.Customization;
using Volo.Abp.AdminConsole.Settings;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.Authorization;
using Volo.Abp.SettingManagement;
using Volo.Abp.Settings;

namespace Volo.Abp.AdminConsole.Controllers;

[Route("admin-console/api/customization")]
public class AdminConsoleCustomizationController : AbpController
{
    private readonly ISettingProvider _settingProvider;
    private readonly ISettingManager _settingManager;
    private readonly AbpAdminConsoleOptions _options;
    private readonly Authorization.Permissions.IPermissionChecker _permissionChecker;

    public AdminConsoleCustomizationController(
        ISettingProvider settingProvider,
        ISettingManager settingManager,
        IOptions<AbpAdminConsoleOptions> options,
        Authorization.Permissions.IPermissionChecker permissionChecker)
    {
        _settingProvider = settingProvider;
        _settingManager = settingManager;
        _options = options.Value;
        _permissionChecker = permissionChecker;
    }

    [HttpGet]
    public async Task<AdminConsoleCustomizationDto> GetAsync()
    {
        await EnsureCustomizationPermissionAsync();
        return await GetDtoAsync();
    }

    [HttpPut]
    public async Task<AdminConsoleCustomizationDto> UpdateAsync([FromBody] UpdateAdminConsoleCustomizationDto input)
    {
        await EnsureCustomizationPermissionAsync();

        // The theme is validated before any write, so an invalid theme throws and leaves all four
        // settings unchanged.
        var normalizedTheme = NormalizeTheme(input.InitialTheme);

        // A blank field is stored as an empty string; reads normalize that back to null, so
        // clearing a field restores the option default.
        await _settingManager.SetForCurrentTenantAsync(
            AdminConsoleCustomizationSettingNames.ApplicationName,
            NormalizeValue(input.ApplicationName) ?? string.Empty);
        await _settingManager.SetForCurrentTenantAsync(
            AdminConsoleCustomizationSettingNames.LogoUrl,
            NormalizeValue(input.LogoUrl) ?? string.Empty);
        await _settingManager.SetForCurrentTenantAsync(
            AdminConsoleCustomizationSettingNames.InitialTheme,
            normalizedTheme ?? string.Empty);
        await _settingManager.SetForCurrentTenantAsync(
            AdminConsoleCustomizationSettingNames.ThemeOverrideCssPath,
            NormalizeValue(input.ThemeOverrideCssPath) ?? string.Empty);

        // Rebuilt from the setting provider so the caller sees the value that now applies,
        // including fallbacks.
        return await GetDtoAsync();
    }

    /// <summary>
    /// A blank or missing permission name denies every caller as "disabled" before any grant lookup
    /// is made.
    /// </summary>
    private async Task EnsureCustomizationPermissionAsync()
    {
        var permissionName = _options.CustomizationPermissionName?.Trim();
        if (string.IsNullOrWhiteSpace(permissionName))
        {
            throw new AbpAuthorizationException("Admin console customization is disabled.");
        }

        // The trimmed name is checked, so surrounding spaces in the configured option do not
        // matter.
        if (!await _permissionChecker.IsGrantedAsync(permissionName))
        {
            throw new AbpAuthorizationException(
                $"Required permission was not granted: {permissionName}");
        }
    }

    private async Task<AdminConsoleCustomizationDto> GetDtoAsync()
    {
        var applicationName = NormalizeValue(await _settingProvider.GetOrNullAsync(AdminConsoleCustomizationSettingNames.ApplicationName));
        var logoUrl = NormalizeValue(await _settingProvider.GetOrNullAsync(AdminConsoleCustomizationSettingNames.LogoUrl));
        // A stored theme outside the allowed set makes this read throw, and so blocks GET as well
        // as PUT.
        var initialTheme = NormalizeTheme(await _settingProvider.GetOrNullAsync(AdminConsoleCustomizationSettingNames.InitialTheme));
        var themeOverrideCssPath = NormalizeValue(await _settingProvider.GetOrNullAsync(AdminConsoleCustomizationSettingNames.ThemeOverrideCssPath));

        return new AdminConsoleCustomizationDto
        {
            ApplicationName = applicationName ?? _options.ApplicationName,
            LogoUrl = logoUrl ?? NormalizeValue(_options.LogoUrl),
            InitialTheme = initialTheme ?? AdminConsoleInitialThemeNormalizer.NormalizeForConfig(_options.InitialTheme),
            ThemeOverrideCssPath = themeOverrideCssPath ?? NormalizeValue(_options.ThemeOverrideCssPath)
        };
    }

    private static string? NormalizeValue(string? value)
    {
        var normalized = value?.Trim();
        if (!string.IsNullOrWhiteSpace(normalized))
        {
            return normalized;
        }

        return null;
    }

    /// <summary>
    /// Returns null for null or blank input; otherwise matches case-insensitively and returns the
    /// lowercase form: " Dark" gives "dark", and "blue" throws AbpException.
    /// </summary>
    private static string? NormalizeTheme(string? theme)
    {
        var normalized = NormalizeValue(theme);
        if (normalized == null)
        {
            return null;
        }

        return normalized.ToLowerInvariant() switch
        {
            "light" => "light",
            "dark" => "dark",
            "system" => "system",
            "both" => "both",
            _ => throw new AbpException("Theme value must be light, dark, system, or both.")
        };
    }
}
