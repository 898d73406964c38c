/*
 * Exercises GET and PUT /admin-console/api/customization. It reads the current values, and stores
 * new ones that the config endpoint then shows. It expects 403 when the permission name is empty
 * or not granted, and refusal of an unknown theme with nothing stored. Blanked values are expected
 * to fall back to the options. A test reuses one client because stored values live in the
 * in-memory setting store of that client's host.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Volo.Abp.AdminConsole.Customization;
using Xunit;

namespace Volo.Abp.AdminConsole.Controllers;

public class AdminConsoleCustomizationControllerTests
{
    private const string Url = "/admin-console/api/customization";

    [Fact]
    public async Task Answers_The_Customization_When_Granted()
    {
        var client = AdminConsoleTestHost.CreateClient(("AdminConsole:InitialTheme", "System"));

        var customization = await client.GetFromJsonAsync<AdminConsoleCustomizationDto>(Url);

        Assert.Equal("Admin Console", customization!.ApplicationName);
        // The configured "System" comes back as "system".
        Assert.Equal("system", customization.InitialTheme);
    }

    [Fact]
    public async Task Stores_The_Customization_That_Config_Then_Shows()
    {
        var client = AdminConsoleTestHost.CreateClient();

        // The PUT sends " Shop " and "DARK". The later reads expect "Shop" and "dark", so the
        // values are trimmed and lowercased before they are stored.
        var response = await client.PutAsJsonAsync(Url, new { applicationName = " Shop ", logoUrl = "/shop.svg", initialTheme = "DARK", themeOverrideCssPath = "/shop.css" });
        response.EnsureSuccessStatusCode();

        // The config endpoint on the same host reads the stored values ahead of the options.
        var config = await client.GetFromJsonAsync<JsonElement>("/admin-console/api/config");
        Assert.Equal("Shop", config.GetProperty("adminConsoleCheck").GetProperty("applicationName").GetString());
        Assert.Equal("/shop.svg", config.GetProperty("adminConsoleCheck").GetProperty("logoUrl").GetString());
        Assert.Equal("dark", config.GetProperty("initialTheme").GetString());
        Assert.Equal("/shop.css", config.GetProperty("themeOverrideCssPath").GetString());
    }

    [Fact]
    public async Task Forbids_When_The_Permission_Is_Unset_Or_Not_Granted()
    {
        // An empty CustomizationPermissionName is expected to refuse even a plain GET.
        var unset = AdminConsoleTestHost.CreateClient(("AdminConsole:CustomizationPermissionName", ""));
        Assert.Equal(HttpStatusCode.Forbidden, (await unset.GetAsync(Url)).StatusCode);

        // With "Other" as the first granted name, the PUT is expected to answer 403. That is the
        // status AbpController gives to an AbpAuthorizationException.
        var notGranted = AdminConsoleTestHost.CreateClient(("GrantedPermissions:0", "Other"));
        Assert.Equal(HttpStatusCode.Forbidden, (await notGranted.PutAsJsonAsync(Url, new { applicationName = "Shop" })).StatusCode);
    }

    [Fact]
    public async Task Refuses_An_Unknown_Theme_And_Stores_Nothing()
    {
        var client = AdminConsoleTestHost.CreateClient();

        var response = await client.PutAsJsonAsync(Url, new { applicationName = "Shop", initialTheme = "blue" });

        // An unknown theme makes the PUT fail with 500.
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        // The name is still the default "Admin Console", so the applicationName "Shop" sent with
        // the bad theme was not stored either.
        Assert.Equal("Admin Console", (await client.GetFromJsonAsync<AdminConsoleCustomizationDto>(Url))!.ApplicationName);
    }

    [Fact]
    public async Task Empty_Values_Fall_Back_To_The_Options()
    {
        var client = AdminConsoleTestHost.CreateClient(("AdminConsole:LogoUrl", "/default.png"));
        // Stores real values first, so the next PUT has something to clear.
        await client.PutAsJsonAsync(Url, new { applicationName = "Shop", logoUrl = "/shop.png" });

        // A whitespace-only name and an empty logo URL both end as the option fallbacks. The PUT
        // answer already carries them: the default "Admin Console" and the configured
        // "/default.png".
        var response = await client.PutAsJsonAsync(Url, new { applicationName = " ", logoUrl = "" });
        var customization = await response.Content.ReadFromJsonAsync<AdminConsoleCustomizationDto>();

        Assert.Equal("Admin Console", customization!.ApplicationName);
        Assert.Equal("/default.png", customization.LogoUrl);
    }
}
