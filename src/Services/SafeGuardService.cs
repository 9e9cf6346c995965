/*
 * Grades a URL as trusted, suspicious or neutral from its host name, and collects the reasons
 * behind a suspicious grade. EvaluateUrl fills one SafetyCheckResult. An empty, unparseable or
 * local address stops as neutral. A match with an enabled trusted shop stops as trusted. Otherwise
 * each enabled exclusion pattern and a hyphen-count check add a reason when they hit, and the
 * final level comes from whether any reason was recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroVel.Models;

namespace TorroVel.Services;

public class SafetyCheckResult
{
    public UrlSafetyLevel Level { get; set; } = UrlSafetyLevel.Neutral;
    public string? Domain { get; set; }
    public string TargetUrl { get; set; } = string.Empty;
    public string? MatchedShopName { get; set; }
    public List<string> RiskReasons { get; set; } = new();
}

public class SafeGuardService
{
    public static SafetyCheckResult EvaluateUrl(string url, IEnumerable<TrustedShop> trustedShops, IEnumerable<ExcludedPattern> excludedPatterns)
    {
        var result = new SafetyCheckResult { TargetUrl = url };

        if (string.IsNullOrWhiteSpace(url))
        {
            result.Level = UrlSafetyLevel.Neutral;
            return result;
        }

        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            result.Level = UrlSafetyLevel.Neutral;
            return result;
        }

        var host = uri.Host.ToLowerInvariant();
        result.Domain = host;

        if (host == "about:blank" || host == "localhost" || host == "127.0.0.1")
        {
            result.Level = UrlSafetyLevel.Neutral;
            return result;
        }

        // 1. 信頼済みドメイン照合
        foreach (var shop in trustedShops.Where(s => s.IsEnabled && !string.IsNullOrWhiteSpace(s.Domain)))
        {
            var shopDomain = shop.Domain.Trim().ToLowerInvariant();
            if (host == shopDomain || host.EndsWith($".{shopDomain}", StringComparison.OrdinalIgnoreCase))
            {
                result.Level = UrlSafetyLevel.Trusted;
                result.MatchedShopName = shop.Name;
                return result;
            }
        }

        // 2. 除外パターン照合
        foreach (var pattern in excludedPatterns.Where(p => p.IsEnabled && !string.IsNullOrWhiteSpace(p.Pattern)))
        {
            // Every enabled pattern is tested without stopping early, so one host can collect
            // several reasons.
            var patStr = pattern.Pattern.Trim().ToLowerInvariant();

            // パターンタイプの判定
            if (patStr.StartsWith("*."))
            {
                // 例: *.top, *.xyz -> ".top"
                var tld = patStr.Substring(1); // ".top"
                if (host.EndsWith(tld, StringComparison.OrdinalIgnoreCase))
                {
                    result.Level = UrlSafetyLevel.Suspicious;
                    result.RiskReasons.Add($"悪質詐欺通販サイトで多発するTLD・パターン ({pattern.Pattern}) に一致: {pattern.Reason}");
                }
            }
            else if (patStr.StartsWith("."))
            {
                if (host.EndsWith(patStr, StringComparison.OrdinalIgnoreCase))
                {
                    result.Level = UrlSafetyLevel.Suspicious;
                    result.RiskReasons.Add($"悪質詐欺通販サイトで多発するTLD・パターン ({pattern.Pattern}) に一致: {pattern.Reason}");
                }
            }
            else
            {
                // A bare pattern such as "bad.example" matches that exact host and its subdomains,
                // using the same leading-dot rule as trusted shops.
                if (host == patStr || host.EndsWith($".{patStr}", StringComparison.OrdinalIgnoreCase))
                {
                    result.Level = UrlSafetyLevel.Suspicious;
                    result.RiskReasons.Add($"危険除外対象ドメイン ({pattern.Pattern}) に一致: {pattern.Reason}");
                }
            }
        }

        // 3. 量産型詐欺URLスキャン
        var parts = host.Split('.');
        // A single-label host such as "intranet" has no second-to-last label, so it skips this
        // scan.
        if (parts.Length >= 2)
        {
            // Takes the second-to-last label, for example "cheap-bag-sale" in
            // "cheap-bag-sale.com".
            var baseDomain = parts[^2]; // 直前のドメイン部分
            var hyphenCountInBase = baseDomain.Count(c => c == '-');
            var hyphenCountInFull = host.Count(c => c == '-');

            // "a-b-c-d.com" trips the first rule with 3 hyphens in its base. "a-b-c.d-e-f.com" trips
            // the second with 4 hyphens across the whole host.
            if (hyphenCountInBase >= 3 || hyphenCountInFull >= 4)
            {
                result.Level = UrlSafetyLevel.Suspicious;
                result.RiskReasons.Add($"ドメイン名にハイフンが多数含まれる不審な量産型詐欺サイト命名規則を検知 (ハイフン数: {Math.Max(hyphenCountInBase, hyphenCountInFull)})");
            }
        }

        // The level is decided from the reasons list alone. Any recorded reason gives Suspicious
        // and an empty list gives Neutral, whatever the branches above assigned.
        if (result.RiskReasons.Count == 0)
        {
            result.Level = UrlSafetyLevel.Neutral;
        }
        else
        {
            result.Level = UrlSafetyLevel.Suspicious;
        }

        return result;
    }
}
