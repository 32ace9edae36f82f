// Stands in for the PreciseLocale plug-in, which asks the device for its region: here the machine's culture.
using System;
using System.Globalization;

public static class PreciseLocale
{
    public static string GetRegion()
    {
        string[] lang = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('.', '@')[0].Split('_', '-');
        if (lang.Length > 1 && lang[1].Length == 2)
            return lang[1].ToUpperInvariant();
        try { return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName; }
        catch (ArgumentException) { return "US"; }
    }
}
