/*
 * Checks the JSON that GET /admin-console/api/config returns for given configuration. It covers
 * defaults, trimming and lowercasing, removal of duplicate and blank languages, and refusal of
 * unknown themes. It also checks that a configured setting wins over its option. Each call starts
 * a fresh host with only the given settings.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Volo.Abp.AdminConsole.Controllers;

public class AdminConsoleConfigControllerTests
{
    /// <summary>
    /// The answer is read as a JsonElement, so the tests can check camelCase property names and raw
    /// JSON arrays exactly as sent.
    /// </summary>
    private static async Task<JsonElement> GetConfigAsync(params (string Key, string Value)[] settings)
    {
        return await AdminConsoleTestHost.CreateClient(settings).GetFromJsonAsync<JsonElement>("/admin-console/api/config");
    }

    [Fact]
    public async Task Answers_The_Config_Built_From_The_Options()
    {
        // Only ClientId and LogoUrl are set. The spaces around " /logo.png " are expected to be
        // trimmed, and every other value keeps its default.
        var config = await GetConfigAsync(("AdminConsole:ClientId", "Console"), ("AdminConsole:LogoUrl", " /logo.png "));

        var app = config.GetProperty("adminConsoleApp");
        Assert.Equal("http://localhost", app.GetProperty("authority").GetString());
        Assert.Equal("Console", app.GetProperty("clientId").GetString());
        Assert.Equal("http://localhost/admin-console/", app.GetProperty("redirectUri").GetString());
        Assert.Equal("Admin Console", config.GetProperty("adminConsoleCheck").GetProperty("applicationName").GetString());
        Assert.Equal("/logo.png", config.GetProperty("adminConsoleCheck").GetProperty("logoUrl").GetString());
        // GetRawText compares the exact JSON text, so the order and casing of the list entries
        // matter.
        Assert.Equal("[\"en\"]", config.GetProperty("localization").GetProperty("languages").GetRawText());
        Assert.Equal("AdminConsole.Customization", config.GetProperty("customization").GetProperty("permissionName").GetString());
    }

    [Fact]
    public async Task Normalizes_The_Authority_Languages_And_Theme()
    {
        // Trace of the languages: " tr " trims to "tr", "TR" counts as the same language and is
        // dropped, " " is dropped as blank, and "en" is kept, giving ["tr","en"].
        var config = await GetConfigAsync(
            ("AdminConsole:Authority", "https://auth.test"),
            ("AdminConsole:LocalizationLanguages:0", " tr "),
            ("AdminConsole:LocalizationLanguages:1", "TR"),
            ("AdminConsole:LocalizationLanguages:2", " "),
            ("AdminConsole:LocalizationLanguages:3", "en"),
            ("AdminConsole:InitialTheme", " Dark "));

        Assert.Equal("https://auth.test", config.GetProperty("adminConsoleApp").GetProperty("authority").GetString());
        Assert.Equal("[\"tr\",\"en\"]", config.GetProperty("localization").GetProperty("languages").GetRawText());
        // " Dark " is trimmed and lowercased to "dark".
        Assert.Equal("dark", config.GetProperty("initialTheme").GetString());
    }

    [Fact]
    public async Task Drops_An_Unknown_Theme_And_Blank_Languages()
    {
        // With its only entry blank, the language list falls back to ["en"], as when none is
        // configured. The unknown theme "blue" becomes JSON null.
        var config = await GetConfigAsync(("AdminConsole:LocalizationLanguages:0", " "), ("AdminConsole:InitialTheme", "blue"));

        Assert.Equal("[\"en\"]", config.GetProperty("localization").GetProperty("languages").GetRawText());
        // The test expects the initialTheme property to be present with a null value; GetProperty
        // would throw if it were missing.
        Assert.Equal(JsonValueKind.Null, config.GetProperty("initialTheme").ValueKind);
    }

    [Fact]
    public async Task Puts_A_Setting_In_Configuration_Before_Its_Option()
    {
        // The key "Settings:<name>" is what SettingProvider's configuration provider reads. The
        // expected "Store" shows it beats the "Shop" option.
        var config = await GetConfigAsync(
            ("AdminConsole:ApplicationName", "Shop"),
            ("Settings:AdminConsole.Customization.ApplicationName", "Store"));

        Assert.Equal("Store", config.GetProperty("adminConsoleCheck").GetProperty("applicationName").GetString());
    }
}
