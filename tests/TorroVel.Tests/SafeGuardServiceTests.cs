/*
 * Checks how SafeGuardService rates a URL against the shop list and the excluded patterns; the
 * result carries the level, the host and any risk reasons.
 */
using System;
using TorroVel.Models;
using TorroVel.Services;
using Xunit;

namespace TorroVel.Tests;

public class SafeGuardServiceTests
{
    private static readonly TrustedShop[] Shops = { new TrustedShop { Name = "楽天市場", Domain = "rakuten.co.jp" } };
    private static readonly ExcludedPattern[] Patterns =
    {
        new ExcludedPattern { Pattern = "*.top", Reason = "詐欺多発TLD" },
        new ExcludedPattern { Pattern = "bad.example", Reason = "報告済み" },
    };

    [Fact]
    public void AShopSubdomainIsTrustedWithTheShopName()
    {
        // A subdomain of an enabled shop's domain counts as that shop, and Domain reports the full
        // host.
        var result = SafeGuardService.EvaluateUrl("https://item.rakuten.co.jp/x/1", Shops, Patterns);

        Assert.Equal(UrlSafetyLevel.Trusted, result.Level);
        Assert.Equal("楽天市場", result.MatchedShopName);
        Assert.Equal("item.rakuten.co.jp", result.Domain);
    }

    [Theory]
    [InlineData("https://cheap-bag.top/item", "*.top")]
    [InlineData("https://shop.bad.example/", "bad.example")]
    [InlineData("https://cheap-bag-sale-now.com/", "ハイフン数: 3")]
    [InlineData("https://a-b-c.d-e-f.com/", "ハイフン数: 4")]
    public void PatternsAndTheHyphenRuleMarkAHostSuspiciousWithAReason(string url, string reasonPart)
    {
        var result = SafeGuardService.EvaluateUrl(url, Shops, Patterns);

        Assert.Equal(UrlSafetyLevel.Suspicious, result.Level);
        // Each reason names what matched, either the pattern or the hyphen count; three hyphens
        // already trigger the rule, and they are counted over the whole host, so a-b-c.d-e-f.com
        // gives 4.
        Assert.Contains(result.RiskReasons, r => r.Contains(reasonPart));
    }

    [Theory]
    [InlineData("https://www.example.com/")]
    [InlineData("https://bad.example.org/")]
    [InlineData("rakuten.co.jp")]
    [InlineData("")]
    public void OrdinaryHostsAndNonAbsoluteStringsAreNeutral(string url)
    {
        // bad.example.org does not match bad.example, and strings without a scheme or empty ones
        // are not absolute URLs, so they stay Neutral.
        var result = SafeGuardService.EvaluateUrl(url, Shops, Patterns);

        Assert.Equal(UrlSafetyLevel.Neutral, result.Level);
        Assert.Empty(result.RiskReasons);
    }

    [Fact]
    public void ADisabledShopIsNotTrusted()
    {
        var shops = new[] { new TrustedShop { Name = "x", Domain = "shop.top", IsEnabled = false } };

        // Being disabled removes the trust, so the *.top pattern then marks the host Suspicious.
        Assert.Equal(UrlSafetyLevel.Suspicious, SafeGuardService.EvaluateUrl("https://shop.top/", shops, Patterns).Level);
    }
}
