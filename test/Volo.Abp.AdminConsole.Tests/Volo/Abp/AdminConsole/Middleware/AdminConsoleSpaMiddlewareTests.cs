/*
 * Drives the SPA middleware through a whole host. It covers the HTML shell under /admin-console/
 * with its title and no-cache header, and deep links that fall back to that shell. It also covers
 * static files from the virtual file system with their content types and cache lifetimes, the
 * optional root redirect, the optional theme stylesheet link and the IsEnabled switch.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Volo.Abp.VirtualFileSystem;
using Xunit;

namespace Volo.Abp.AdminConsole.Middleware;

public class AdminConsoleSpaMiddlewareTests
{
    [Fact]
    public async Task Serves_The_Shell_With_The_Application_Name()
    {
        var response = await AdminConsoleTestHost.CreateClient(("AdminConsole:ApplicationName", "Shop")).GetAsync("/admin-console/");

        // The shell is expected to be sent with no-cache, so a changed application name shows up
        // on the next load.
        Assert.Equal("no-cache", response.Headers.CacheControl!.ToString());
        Assert.Contains("<title>Shop</title>", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Deep_Links_Fall_Back_To_The_Shell_With_An_Encoded_Title()
    {
        var client = AdminConsoleTestHost.CreateClient(("AdminConsole:ApplicationName", "R&D <Ops>"));

        // A client-side route such as /admin-console/users/42 still gets the shell. The title is
        // HTML-encoded: "R&D <Ops>" becomes "R&amp;D &lt;Ops&gt;".
        Assert.Contains("<title>R&amp;D &lt;Ops&gt;</title>", await client.GetStringAsync("/admin-console/users/42"));
    }

    [Fact]
    public async Task Serves_Other_Files_With_Their_Content_Type_And_Cache_Header()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        // The test expects /admin-console/assets/app.js to be served from
        // wwwroot/admin-console/assets/app.js under the provider's root.
        Directory.CreateDirectory(Path.Combine(root, "wwwroot/admin-console/assets"));
        File.WriteAllText(Path.Combine(root, "wwwroot/admin-console/assets/app.js"), "run();");
        File.WriteAllText(Path.Combine(root, "wwwroot/admin-console/logo.svg"), "<svg/>");
        // Adding a PhysicalFileProvider to the file sets puts the temp folder into the composite
        // provider that the middleware reads.
        var client = AdminConsoleTestHost.CreateClient(builder => builder.ConfigureServices(services =>
            services.Configure<AbpVirtualFileSystemOptions>(options => options.FileSets.Add(new PhysicalFileProvider(root)))));

        var script = await client.GetAsync("/admin-console/assets/app.js");
        Assert.Equal("run();", await script.Content.ReadAsStringAsync());
        Assert.Equal("application/javascript; charset=utf-8", script.Content.Headers.ContentType!.ToString());
        // 31536000 seconds is 365 days. The script under assets/ is expected to get that lifetime
        // marked immutable, while the top-level logo.svg expects 3600 seconds, one hour.
        Assert.Equal("public, max-age=31536000, immutable", string.Join(", ", script.Headers.GetValues("Cache-Control")));
        var logo = await client.GetAsync("/admin-console/logo.svg");
        Assert.Equal("image/svg+xml", logo.Content.Headers.ContentType!.ToString());
        Assert.Equal("public, max-age=3600", string.Join(", ", logo.Headers.GetValues("Cache-Control")));
    }

    [Fact]
    public async Task Redirects_The_Root_Only_When_Configured()
    {
        var redirect = await AdminConsoleTestHost.CreateClient(("AdminConsole:RedirectRootToAdminConsole", "true")).GetAsync("/");

        Assert.Equal(HttpStatusCode.Redirect, redirect.StatusCode);
        // The Location header is "/admin-console" without a trailing slash.
        Assert.Equal("/admin-console", redirect.Headers.Location!.OriginalString);
        // Without the option, "/" is left to the rest of the pipeline, which has nothing there and
        // answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await AdminConsoleTestHost.CreateClient().GetAsync("/")).StatusCode);
    }

    [Fact]
    public async Task Links_The_Theme_Override_Only_When_It_Is_In_The_Web_Root()
    {
        var webRoot = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(webRoot, "theme.css"), "body {}");

        var found = AdminConsoleTestHost.CreateClient(builder => builder.UseWebRoot(webRoot), ("AdminConsole:ThemeOverrideCssPath", "~/theme.css"));
        // "~/theme.css" resolves to "/theme.css" in the web root. The link is expected on its own
        // line directly before </head>.
        Assert.Contains("<link rel=\"stylesheet\" href=\"/theme.css\">" + Environment.NewLine + "</head>", await found.GetStringAsync("/admin-console/"));
        var missing = AdminConsoleTestHost.CreateClient(builder => builder.UseWebRoot(webRoot), ("AdminConsole:ThemeOverrideCssPath", "missing.css"));
        // A path with no file in the web root adds no link tag at all.
        Assert.DoesNotContain("<link", await missing.GetStringAsync("/admin-console/"));
    }

    [Fact]
    public async Task Serves_Nothing_When_Disabled()
    {
        var client = AdminConsoleTestHost.CreateClient(("AdminConsole:IsEnabled", "false"));

        // With IsEnabled false the module never adds the middleware, so even the shell URL answers
        // 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/admin-console/")).StatusCode);
    }
}
