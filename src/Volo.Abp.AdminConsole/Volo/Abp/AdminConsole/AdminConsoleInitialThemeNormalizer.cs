/*
 * Maps a configured initial theme to one of four accepted lowercase names, ignoring case and
 * surrounding whitespace, so " Dark " becomes "dark", and returns null for blank or unrecognized
 * input.
 */
namespace Volo.Abp.AdminConsole;

internal static class AdminConsoleInitialThemeNormalizer
{
    public static string? NormalizeForConfig(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        return value.Trim().ToLowerInvariant() switch
        {
            "light" => "light",
            "dark" => "dark",
            "system" => "system",
            "both" => "both",
            _ => null
        };
    }
}
