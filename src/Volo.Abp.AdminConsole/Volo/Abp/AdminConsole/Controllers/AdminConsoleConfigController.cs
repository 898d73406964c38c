/*
 * Builds the JSON configuration an admin console front end fetches from admin-console/api/config:
 * sign-in client settings, branding, theme, languages and an environment flag. Each branding value
 * is read from settings first, trimmed and treated as unset when blank, and falls back to the
 * configured options. Redirect addresses are derived from the current request's scheme, host and
 * path base, so they follow whichever host serves the request.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Volo.Abp.AdminConsole.Settings;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.Settings;

namespace Volo.Abp.AdminConsole.Controllers;

[Route("admin-console/api")]
public class AdminConsoleConfigController : AbpController
{
    private readonly AbpAdminConsoleOptions _options;
    private readonly ISettingProvider _settingProvider;
    private readonly IWebHostEnvironment _hostingEnvironment;

    public AdminConsoleConfigController(
        IOptions<AbpAdminConsoleOptions> options,
        ISettingProvider settingProvider,
        IWebHostEnvironment hostingEnvironment)
    {
        _options = options.Value;
        _settingProvider = settingProvider;
        _hostingEnvironment = hostingEnvironment;
    }

    [HttpGet("config")]
    public async Task<IActionResult> GetConfig()
    {
        // With no configured authority, the request's own origin is used; a configured value is
        // passed through untrimmed.
        var authority = _options.Authority ?? $"{Request.Scheme}://{Request.Host}";
        var backendOrigin = $"{Request.Scheme}://{Request.Host}";
        // Trailing slashes are dropped so path bases "/app/" and "/app" give the same result; an
        // absent path base becomes empty.
        var pathBase = Request.PathBase.Value?.TrimEnd('/') ?? string.Empty;
        // Avoids doubling the segment when the app is already mounted under it: origin O with path
        // base "/Admin-Console" gives "O/Admin-Console/", while "/app" gives
        // "O/app/admin-console/".
        var adminConsolePath = pathBase.EndsWith("/admin-console", StringComparison.OrdinalIgnoreCase)
            ? $"{backendOrigin}{pathBase}/"
            : $"{backendOrigin}{pathBase}/admin-console/";
        // The silent renew page is expected beside the redirect address, so it inherits the same
        // path-base handling.
        var silentRedirectUri = adminConsolePath + "silent-renew.html";

        // Setting values win over options; a blank setting is normalized to null so the option
        // fallback applies.
        var applicationName = await GetSettingOrNullAsync(AdminConsoleCustomizationSettingNames.ApplicationName)
            ?? _options.ApplicationName;

        var logoUrl = await GetSettingOrNullAsync(AdminConsoleCustomizationSettingNames.LogoUrl)
            ?? NormalizeValue(_options.LogoUrl);

        var initialThemeRaw = await GetSettingOrNullAsync(AdminConsoleCustomizationSettingNames.InitialTheme)
            ?? _options.InitialTheme;
        // The normalizer receives the raw setting or option value, so any trimming or casing is
        // left to it.
        var initialTheme = AdminConsoleInitialThemeNormalizer.NormalizeForConfig(initialThemeRaw);

        var themeOverrideCssPath = await GetSettingOrNullAsync(AdminConsoleCustomizationSettingNames.ThemeOverrideCssPath)
            ?? NormalizeValue(_options.ThemeOverrideCssPath);

        // Sign-in, logout and silent renew addresses all share the console base path computed
        // above.
        return Ok(new
        {
            AdminConsoleApp = new
            {
                Authority = authority,
                ClientId = _options.ClientId,
                Scope = _options.Scope,
                RedirectUri = adminConsolePath,
                PostLogoutRedirectUri = adminConsolePath,
                SilentRedirectUri = silentRedirectUri,
                ResponseType = "code"
            },
            AdminConsolePermissions = new
            {
                Policies = new
                {
                    Default = ""
                }
            },
            AdminConsoleCheck = new
            {
                ApplicationName = applicationName,
                LogoUrl = logoUrl,
                AuthServerApplicationUrl = _options.AuthServerApplicationUrl?.Trim() ?? string.Empty
            },
            ThemeOverrideCssPath = themeOverrideCssPath,
            InitialTheme = initialTheme,
            Localization = new { Languages = NormalizeLanguages(_options.LocalizationLanguages) },
            Customization = new
            {
                PermissionName = NormalizeValue(_options.CustomizationPermissionName)
            },
            Development = new
            {
                DisableLogoutTokenRevocation = _hostingEnvironment.IsDevelopment()
            }
        });
    }

    /// <summary>
    /// Every branding lookup goes through this, so whitespace-only settings behave exactly like
    /// missing ones.
    /// </summary>
    private async Task<string?> GetSettingOrNullAsync(string settingName)
    {
        return NormalizeValue(await _settingProvider.GetOrNullAsync(settingName));
    }

    /// <summary>
    /// Returns the trimmed text, or null for null, empty or whitespace-only input: "  Logo " gives
    /// "Logo", "   " gives null.
    /// </summary>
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
    /// Null or empty input, or input whose entries are all blank, yields just "en". Otherwise
    /// blanks are removed, entries trimmed and case-insensitive duplicates dropped, keeping the
    /// first spelling: [" en", "EN", "", "tr"] gives ["en", "tr"].
    /// </summary>
    private static string[] NormalizeLanguages(string[]? languages)
    {
        if (languages == null || languages.Length == 0)
        {
            return new[] { "en" };
        }

        var normalized = languages
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .Select(x => x.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();

        return normalized.Length > 0 ? normalized : new[] { "en" };
    }
}
