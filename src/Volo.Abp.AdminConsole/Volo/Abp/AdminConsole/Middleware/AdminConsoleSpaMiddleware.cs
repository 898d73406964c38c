/*
 * Serves the admin console single-page app from the virtual file system under
 * /wwwroot/admin-console when a request falls under /admin-console, and passes every other
 * request, including /api routes, to the next middleware. InvokeAsync may first redirect the site
 * root, then works out the path relative to the console. It serves a matching static file, or
 * falls back to index.html so that client-side routes still load the app. HTML responses are read
 * whole, get an optional theme stylesheet link and the configured application name in their title,
 * and are marked no-cache. Other files get their content type and cache headers from their
 * extension and location.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Net.Http.Headers;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Volo.Abp.VirtualFileSystem;

namespace Volo.Abp.AdminConsole.Middleware;

public class AdminConsoleSpaMiddleware
{
    private readonly RequestDelegate _next;
    private readonly IVirtualFileProvider _virtualFileProvider;
    private readonly ILogger<AdminConsoleSpaMiddleware> _logger;
    private readonly AbpAdminConsoleOptions _options;

    public AdminConsoleSpaMiddleware(
        RequestDelegate next,
        IVirtualFileProvider virtualFileProvider,
        ILogger<AdminConsoleSpaMiddleware> logger,
        IOptions<AbpAdminConsoleOptions> options)
    {
        _next = next;
        _virtualFileProvider = virtualFileProvider;
        _logger = logger;
        // The options value is taken once here, and this instance keeps using it for every
        // request.
        _options = options.Value;
    }

    public async Task InvokeAsync(HttpContext context)
    {
        // Only the bare site root, with no path or "/", is redirected, using a temporary redirect.
        // The target keeps any PathBase, so PathBase "/app" redirects to "/app/admin-console".
        if (_options.RedirectRootToAdminConsole && IsRootRequest(context.Request.Path))
        {
            context.Response.Redirect(GetAdminConsoleBasePath(context), permanent: false);
            return;
        }

        // Requests that cannot be placed under the admin console base are handed to the rest of
        // the pipeline unchanged.
        if (!TryResolveRelativePath(context, out var relativePath))
        {
            await _next(context);
            return;
        }

        // API calls made under the console path, such as /admin-console/api/x, go on to the
        // backend instead of being answered with index.html.
        if (IsBackendRequest(relativePath))
        {
            await _next(context);
            return;
        }

        // The bare base and "/" both map to the entry page, so "/admin-console" resolves to an
        // empty relative path and is served as "/index.html".
        if (string.IsNullOrEmpty(relativePath) || relativePath == "/")
        {
            relativePath = "/index.html";
        }

        // Example: "/admin-console/assets/app.js" gives the relative path "/assets/app.js" and the
        // virtual path "/wwwroot/admin-console/assets/app.js".
        var virtualFilePath = "/wwwroot/admin-console" + relativePath;
        var fileInfo = _virtualFileProvider.GetFileInfo(virtualFilePath);

        if (fileInfo.Exists && !fileInfo.IsDirectory)
        {
            await ServeFileAsync(context, fileInfo, relativePath);
            return;
        }

        // Any unmatched path, such as a client route like "/admin-console/users/5", is answered
        // with index.html so the app can route it in the browser.
        var indexFileInfo = _virtualFileProvider.GetFileInfo("/wwwroot/admin-console/index.html");
        if (indexFileInfo.Exists)
        {
            await ServeIndexAsync(context, indexFileInfo);
            return;
        }

        // If no index.html is bundled, the request is handed on instead of failing here.
        _logger.LogWarning("Admin console index.html not found in virtual file system");
        await _next(context);
    }

    private async Task ServeFileAsync(HttpContext context, IFileInfo fileInfo, string relativePath)
    {
        // Every HTML file, not only index.html, gets the same rewriting and no-cache handling as
        // the fallback page.
        if (relativePath.EndsWith(".html", StringComparison.OrdinalIgnoreCase))
        {
            await ServeIndexAsync(context, fileInfo);
            return;
        }

        context.Response.ContentType = GetContentType(relativePath);
        SetCacheHeaders(context, relativePath);
        context.Response.ContentLength = fileInfo.Length;

        await using var stream = fileInfo.CreateReadStream();
        await stream.CopyToAsync(context.Response.Body);
    }

    private async Task ServeIndexAsync(HttpContext context, IFileInfo fileInfo)
    {
        await using var stream = fileInfo.CreateReadStream();
        // The whole page is buffered as a string because the stylesheet link and the title are
        // edited by text search before the page is written.
        using var reader = new StreamReader(stream, Encoding.UTF8, detectEncodingFromByteOrderMarks: true);
        var html = await reader.ReadToEndAsync();
        var themeOverrideCssPath = GetThemeOverrideCssPath(context);

        if (!string.IsNullOrWhiteSpace(themeOverrideCssPath))
        {
            html = InjectThemeOverrideCssLink(html, themeOverrideCssPath);
        }

        html = ApplyApplicationNameToHtml(html, _options.ApplicationName);

        context.Response.ContentType = "text/html; charset=utf-8";
        context.Response.Headers[HeaderNames.CacheControl] = "no-cache";

        await context.Response.WriteAsync(html, Encoding.UTF8);
    }

    private static bool TryResolveRelativePath(HttpContext context, out string relativePath)
    {
        // The PathBase check runs first. The fallback then tests the raw Path and, when it
        // differs, PathBase plus Path, and takes the first one that starts with /admin-console.
        if (TryResolveRelativePathFromBasePath(context, out relativePath))
        {
            return true;
        }

        // Defensive fallback for environments where PathBase didn't include /admin-console
        // but the request path explicitly starts with /admin-console.
        foreach (var requestPath in GetPathCandidates(context))
        {
            if (requestPath is not null &&
                requestPath.StartsWith("/admin-console", StringComparison.OrdinalIgnoreCase))
            {
                // The prefix is matched case-insensitively and cut by length, so
                // "/Admin-Console/assets/a.js" gives "/assets/a.js", and the bare prefix gives an
                // empty string.
                relativePath = requestPath["/admin-console".Length..];
                return true;
            }
        }

        relativePath = string.Empty;
        return false;
    }

    private static bool TryResolveRelativePathFromBasePath(HttpContext context, out string relativePath)
    {
        // Trailing slashes are trimmed so that a PathBase of "/admin-console/" still matches. The
        // whole Path then becomes the relative path, or "/" when Path is unset.
        var pathBase = TrimTrailingSlash(context.Request.PathBase.Value);
        if (!string.IsNullOrEmpty(pathBase) &&
            pathBase.EndsWith("/admin-console", StringComparison.OrdinalIgnoreCase))
        {
            relativePath = context.Request.Path.Value ?? "/";
            return true;
        }

        relativePath = string.Empty;
        return false;
    }

    private static System.Collections.Generic.IEnumerable<string?> GetPathCandidates(HttpContext context)
    {
        yield return context.Request.Path.Value;

        // The combined form is yielded only when it differs from Path alone, which happens when
        // PathBase is non-empty, so the same string is not checked twice.
        var combinedPath = context.Request.PathBase.Add(context.Request.Path).Value;
        if (!string.Equals(combinedPath, context.Request.Path.Value, StringComparison.Ordinal))
        {
            yield return combinedPath;
        }
    }

    private static bool IsBackendRequest(string relativePath)
    {
        // An empty relative path is the console root, which must reach index.html and not the
        // backend.
        if (string.IsNullOrEmpty(relativePath))
        {
            return false;
        }

        // Matches "/api" exactly or as a leading segment, so "/api/users" goes to the backend
        // while "/apiary" is still served by the SPA.
        return relativePath.Equals("/api", StringComparison.OrdinalIgnoreCase) ||
               relativePath.StartsWith("/api/", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsRootRequest(PathString path)
    {
        return !path.HasValue || path == "/";
    }

    private static string GetAdminConsoleBasePath(HttpContext context)
    {
        var pathBase = TrimTrailingSlash(context.Request.PathBase.Value) ?? string.Empty;
        if (pathBase.EndsWith("/admin-console", StringComparison.OrdinalIgnoreCase))
        {
            return pathBase;
        }

        // Example: PathBase "/app" gives "/app/admin-console", and with no PathBase the result is
        // "/admin-console".
        var combinedPath = context.Request.PathBase.Add(new PathString("/admin-console")).Value;
        return string.IsNullOrEmpty(combinedPath) ? "/admin-console" : combinedPath;
    }

    private static string? TrimTrailingSlash(string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        return value.TrimEnd('/');
    }


    private string? GetThemeOverrideCssPath(HttpContext context)
    {
        // Absolute URLs are returned without any check. A relative path must name an existing file
        // in the web root; otherwise null is returned and no link is injected.
        var path = _options.ThemeOverrideCssPath?.Trim();
        if (string.IsNullOrWhiteSpace(path))
        {
            return null;
        }

        if (Uri.TryCreate(path, UriKind.Absolute, out _))
        {
            return path;
        }

        var webHostEnvironment = context.RequestServices.GetService<IWebHostEnvironment>();
        var fileProvider = webHostEnvironment?.WebRootFileProvider;
        if (fileProvider is null)
        {
            _logger.LogDebug("Admin console theme override path is configured but web root file provider is unavailable.");
            return null;
        }

        // A leading "~/" marks an app-relative path and is dropped; otherwise leading slashes are
        // stripped, because the web root provider takes relative paths.
        var normalizedPath = path.StartsWith("~/", StringComparison.Ordinal)
            ? path[2..]
            : path.TrimStart('/');

        // Query and fragment are cut off only for the existence check, so "css/theme.css?v=2#x"
        // checks "css/theme.css".
        var filePath = normalizedPath.Split(new[] { '?', '#' })[0];
        if (string.IsNullOrWhiteSpace(filePath))
        {
            return null;
        }

        var fileInfo = fileProvider.GetFileInfo(filePath);
        if (!fileInfo.Exists || fileInfo.IsDirectory)
        {
            _logger.LogDebug("Admin console theme override css was not injected because file was not found: {ThemeOverrideCssPath}", path);
            return null;
        }

        // The returned href keeps its query and fragment and is made root-relative:
        // "~/css/theme.css?v=2" becomes "/css/theme.css?v=2" and "css/theme.css" becomes
        // "/css/theme.css".
        return path.StartsWith("~/", StringComparison.Ordinal) ? "/" + path[2..] : path.StartsWith("/", StringComparison.Ordinal) ? path : "/" + path;
    }

    private static string InjectThemeOverrideCssLink(string html, string cssHref)
    {
        // The href is HTML-encoded because it is placed inside a quoted attribute.
        var encodedCssHref = WebUtility.HtmlEncode(cssHref);
        var node = $"<link rel=\"stylesheet\" href=\"{encodedCssHref}\">";

        // The link goes before the last </head>. A page without one gets the link appended after
        // all its markup.
        var headClosingIndex = html.LastIndexOf("</head>", StringComparison.OrdinalIgnoreCase);
        if (headClosingIndex >= 0)
        {
            return html.Insert(headClosingIndex, $"    {node}{Environment.NewLine}");
        }

        return html + Environment.NewLine + node;
    }

    private static string ApplyApplicationNameToHtml(string html, string? applicationName)
    {
        var encodedName = WebUtility.HtmlEncode(applicationName);
        
        var titleOpen = "<title>";
        var titleClose = "</title>";

        // Only the first <title> and the first </title> are used, and the text between them is
        // replaced. If either tag is missing or they are out of order, the page is returned
        // unchanged.
        var index = html.IndexOf(titleOpen, StringComparison.OrdinalIgnoreCase);
        var closeIndex = html.IndexOf(titleClose, StringComparison.OrdinalIgnoreCase);

        if (index >= 0 && closeIndex >= 0 && closeIndex > index)
        {
            var start = index + titleOpen.Length;
            return html[..start] + encodedName + html[closeIndex..];
        }

        return html;
    }

    private static void SetCacheHeaders(HttpContext context, string relativePath)
    {
        if (relativePath.EndsWith(".html", StringComparison.OrdinalIgnoreCase))
        {
            context.Response.Headers[HeaderNames.CacheControl] = "no-cache";
            return;
        }

        // Files under /assets/ are cached for a year and marked immutable; every other non-HTML
        // file is cached for one hour.
        if (relativePath.StartsWith("/assets/", StringComparison.OrdinalIgnoreCase))
        {
            context.Response.Headers[HeaderNames.CacheControl] = "public, max-age=31536000, immutable";
            return;
        }

        context.Response.Headers[HeaderNames.CacheControl] = "public, max-age=3600";
    }

    private static string GetContentType(string path)
    {
        // The extension is lowercased so that ".JS" matches, and unlisted or missing extensions
        // fall back to application/octet-stream.
        return Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".html" => "text/html; charset=utf-8",
            ".js" or ".mjs" => "application/javascript; charset=utf-8",
            ".css" => "text/css; charset=utf-8",
            ".json" => "application/json; charset=utf-8",
            ".map" => "application/json",
            ".svg" => "image/svg+xml",
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".gif" => "image/gif",
            ".webp" => "image/webp",
            ".woff" => "font/woff",
            ".woff2" => "font/woff2",
            ".ttf" => "font/ttf",
            ".eot" => "application/vnd.ms-fontobject",
            ".ico" => "image/x-icon",
            _ => "application/octet-stream"
        };
    }
}
