/*
 * Builds an HttpClient against an in-memory server running the host's Program. Each key and value
 * pair is applied as a host setting, then an optional builder hook runs. Every call makes a new
 * factory, so every client gets its own server and its own in-memory state.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Volo.Abp.AdminConsole;

// Starts the example host's Program with the module, with configuration set per test.
public static class AdminConsoleTestHost
{
    public static HttpClient CreateClient(params (string Key, string Value)[] settings)
    {
        return CreateClient(_ => { }, settings);
    }

    public static HttpClient CreateClient(Action<IWebHostBuilder> configure, params (string Key, string Value)[] settings)
    {
        var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
        {
            foreach (var (key, value) in settings)
            {
                // Keys use the colon path of IConfiguration. For example, "AdminConsole:LogoUrl"
                // reaches the LogoUrl option bound from the AdminConsole section.
                builder.UseSetting(key, value);
            }

            configure(builder);
        });

        // Redirects are not followed, so a test can see the 302 status and its Location header
        // itself.
        return factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
    }
}
