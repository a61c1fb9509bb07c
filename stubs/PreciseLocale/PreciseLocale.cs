// Stand-in for the device region plug-in: the region of the LANG setting (de_DE.UTF-8 gives DE).
using System;

public static class PreciseLocale
{
    public static string GetRegion()
    {
        string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
        string region = lang.Substring(lang.IndexOf('_') + 1);
        int end = region.IndexOfAny(new[] { '.', '@' });
        return lang.Contains('_') ? (end < 0 ? region : region.Substring(0, end)) : "";
    }
}
