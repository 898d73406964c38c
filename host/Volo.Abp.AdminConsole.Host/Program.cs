/*
 * Loads the admin console module tree, initializes its modules, maps controllers, then serves
 * requests.
 */
using Volo.Abp.AdminConsole;

var builder = WebApplication.CreateBuilder(args);
await builder.AddApplicationAsync<AbpAdminConsoleModule>();

var app = builder.Build();
await app.InitializeApplicationAsync();
app.MapControllers();
app.Run();
