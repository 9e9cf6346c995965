/*
 * Turns a search keyword and filter settings into a Google search URL, and reads such URLs back
 * into the bare keyword. BuildUrl either fills a shop's own search template or adds site:
 * restrictions or -site: exclusions from the enabled shop and pattern lists, then escapes the
 * whole query once. IsGoogleSearchUrl decides whether a URL is a Google search page.
 * ParseGoogleSearchQuery removes the site tokens that BuildUrl adds, so the keyword can be shown
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroVel.Models;

namespace TorroVel.Services;

public class QueryBuilderService
{
    public static string BuildUrl(
        string keyword,
        SearchEngineType engine,
        FilterModeType filterMode,
        IEnumerable<TrustedShop> trustedShops,
        IEnumerable<ExcludedPattern> excludedPatterns,
        TrustedShop? directShop = null)
    {
        keyword = keyword.Trim();

        // A direct shop with an empty template falls through to the general path. DirectShopSearch
        // matches neither filter branch there, so only the bare keyword is sent.
        if (filterMode == FilterModeType.DirectShopSearch && directShop != null)
        {
            if (!string.IsNullOrEmpty(directShop.SearchUrlTemplate))
            {
                var escapedKw = Uri.EscapeDataString(keyword);
                return directShop.SearchUrlTemplate.Replace("{query}", escapedKw);
            }
        }

        var queryStr = keyword;

        if (filterMode == FilterModeType.TrustedOnly)
        {
            // Only the first 15 enabled shops with a domain are used, in list order. With keyword
            // "bag" and domains a.com and b.jp, the query becomes "bag (site:a.com OR site:b.jp)".
            // With a blank keyword it is just the parenthesised part.
            var enabledShops = trustedShops.Where(s => s.IsEnabled && !string.IsNullOrWhiteSpace(s.Domain)).Take(15).ToList();
            if (enabledShops.Count > 0)
            {
                var siteQueries = string.Join(" OR ", enabledShops.Select(s => $"site:{s.Domain}"));
                queryStr = string.IsNullOrWhiteSpace(keyword) ? $"({siteQueries})" : $"{keyword} ({siteQueries})";
            }
        }
        else if (filterMode == FilterModeType.ExcludeSuspicious)
        {
            var enabledPatterns = excludedPatterns.Where(p => p.IsEnabled && !string.IsNullOrWhiteSpace(p.Pattern)).ToList();
            if (enabledPatterns.Count > 0)
            {
                var exclusions = string.Join(" ", enabledPatterns.Select(p => 
                {
                    var pattern = p.Pattern.Trim();
                    // Each pattern becomes one exclusion: "*.top" stays "-site:*.top", ".xyz"
                    // becomes "-site:*.xyz", and a bare "example.com" becomes
                    // "-site:*.example.com" after any leading asterisks are dropped.
                    if (!pattern.StartsWith(".")) 
                    {
                        if (pattern.StartsWith("*."))
                            return $"-site:{pattern}";
                        else
                            return $"-site:*.{pattern.TrimStart('*')}";
                    }
                    return $"-site:*{pattern}";
                }));
                queryStr = string.IsNullOrWhiteSpace(keyword) ? exclusions : $"{keyword} {exclusions}";
            }
        }

        var escaped = Uri.EscapeDataString(queryStr);

        // Any engine other than GoogleWeb gets the shopping URL. Both variants ask for Japanese
        // language and region.
        return engine switch
        {
            SearchEngineType.GoogleShopping => 
                $"https://www.google.com/search?q={escaped}&udm=28&tbm=shop&hl=ja&gl=jp",
            SearchEngineType.GoogleWeb => 
                $"https://www.google.com/search?q={escaped}&hl=ja&gl=jp",
            _ => $"https://www.google.com/search?q={escaped}&udm=28&tbm=shop&hl=ja&gl=jp"
        };
    }

    public static bool IsGoogleSearchUrl(string url)
    {
        if (string.IsNullOrWhiteSpace(url)) return false;
        if (!Uri.TryCreate(url, UriKind.Absolute, out var u)) return false;

        var host = u.Host.ToLowerInvariant();
        var isGoogle = host == "google.com" || host.EndsWith(".google.com") || host == "google.co.jp" || host.EndsWith(".google.co.jp");
        if (!isGoogle) return false;

        var path = u.AbsolutePath.ToLowerInvariant();
        return path == "/search" || path == "/shopping" || path.StartsWith("/search/");
    }

    public static (string Query, bool IsFiltered) ParseGoogleSearchQuery(string url)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var u))
            return (string.Empty, false);

        var query = System.Web.HttpUtility.ParseQueryString(u.Query);
        // q is read first, and as_q is used only when q is absent. ParseQueryString returns the
        // decoded value, so encoded spaces arrive as real spaces.
        var q = query["q"] ?? query["as_q"] ?? string.Empty;
        if (string.IsNullOrWhiteSpace(q))
            return (string.Empty, false);

        var isFiltered = q.Contains("-site:") || q.Contains("site:");
        if (isFiltered)
        {
            // 剥がすための処理
            var parts = q.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A token is dropped when it carries a site operator, is the exact OR joiner, or ends
            // a group. Tracing "bag (site:a.com OR site:b.jp)": "(site:a.com", "OR" and
            // "site:b.jp)" are removed, which leaves "bag".
            var cleaned = parts.Where(p => !p.StartsWith("-site:", StringComparison.OrdinalIgnoreCase) &&
                                           !p.StartsWith("site:", StringComparison.OrdinalIgnoreCase) &&
                                           !p.StartsWith("(site:", StringComparison.OrdinalIgnoreCase) &&
                                           p != "OR" && p != ")" && !p.EndsWith(")"));
            var stripped = string.Join(" ", cleaned);
            return (stripped.Trim(), isFiltered);
        }

        return (q.Trim(), isFiltered);
    }
}
