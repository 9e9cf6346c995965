/*
 * Checks QueryBuilderService, which turns a keyword into a search URL filtered by trusted shops,
 * by excluded patterns or by one shop's own search address, and reads the keyword back out of a
 * Google search URL. Each expected URL is the escaped q value plus a fixed suffix that depends
 * only on the engine.
 */
using System;
using System.Linq;
using TorroVel.Models;
using TorroVel.Services;
using Xunit;

namespace TorroVel.Tests;

public class QueryBuilderServiceTests
{
    private static readonly ExcludedPattern[] NoPatterns = Array.Empty<ExcludedPattern>();
    private static readonly TrustedShop[] NoShops = Array.Empty<TrustedShop>();

    [Fact]
    public void TrustedOnlyKeepsTheSearchToEnabledShops()
    {
        var shops = new[]
        {
            new TrustedShop { Domain = "a.com" },
            new TrustedShop { Domain = "c.net", IsEnabled = false },
            new TrustedShop { Domain = "b.jp" },
        };

        var url = QueryBuilderService.BuildUrl(" bag ", SearchEngineType.GoogleShopping, FilterModeType.TrustedOnly, shops, NoPatterns);

        // Worked case: " bag " is trimmed, the disabled c.net is dropped and the rest keep their
        // order, giving bag (site:a.com OR site:b.jp); GoogleShopping adds the longer suffix.
        Assert.Equal("https://www.google.com/search?q=" + Uri.EscapeDataString("bag (site:a.com OR site:b.jp)")
                     + "&udm=28&tbm=shop&hl=ja&gl=jp", url);
    }

    [Fact]
    public void TrustedOnlyUsesAtMostFifteenShops()
    {
        var shops = Enumerable.Range(1, 20).Select(i => new TrustedShop { Domain = $"s{i}.jp" });

        var url = Uri.UnescapeDataString(
            QueryBuilderService.BuildUrl("bag", SearchEngineType.GoogleShopping, FilterModeType.TrustedOnly, shops, NoPatterns));

        // With s1 to s20 in order, the closing parenthesis after s15 shows that the first fifteen
        // are kept and the group ends there.
        Assert.Contains("site:s15.jp)", url);
        Assert.DoesNotContain("site:s16.jp", url);
    }

    [Theory]
    [InlineData("top")]
    [InlineData("*.top")]
    [InlineData(".top")]
    public void ExcludeSuspiciousTurnsEveryPatternFormIntoASiteExclusion(string pattern)
    {
        var patterns = new[] { new ExcludedPattern { Pattern = pattern }, new ExcludedPattern { Pattern = "xyz", IsEnabled = false } };

        var url = QueryBuilderService.BuildUrl("bag", SearchEngineType.GoogleWeb, FilterModeType.ExcludeSuspicious, NoShops, patterns);

        // All three forms end up as -site:*.top, the disabled xyz adds nothing, and GoogleWeb adds
        // only the &hl=ja&gl=jp suffix.
        Assert.Equal("https://www.google.com/search?q=" + Uri.EscapeDataString("bag -site:*.top") + "&hl=ja&gl=jp", url);
    }

    [Fact]
    public void DirectShopSearchUsesTheShopTemplateOrFallsBackToThePlainQuery()
    {
        var withTemplate = new TrustedShop { Domain = "shop.jp", SearchUrlTemplate = "https://shop.jp/s?k={query}" };
        var withoutTemplate = new TrustedShop { Domain = "shop.jp" };

        // The keyword is escaped as UTF-8 before it replaces {query}, so the space becomes %20 and
        // the ampersand %26; the shop comes in as its own argument, not through the shop list.
        Assert.Equal("https://shop.jp/s?k=%E9%9E%84%20a%26b",
            QueryBuilderService.BuildUrl("鞄 a&b", SearchEngineType.GoogleShopping, FilterModeType.DirectShopSearch, NoShops, NoPatterns, withTemplate));
        Assert.Equal("https://www.google.com/search?q=bag&udm=28&tbm=shop&hl=ja&gl=jp",
            QueryBuilderService.BuildUrl("bag", SearchEngineType.GoogleShopping, FilterModeType.DirectShopSearch, NoShops, NoPatterns, withoutTemplate));
    }

    [Theory]
    [InlineData("https://www.google.co.jp/search?q=bag", true)]
    [InlineData("https://www.google.de/search?q=bag", false)]
    [InlineData("https://www.google.com/maps?q=bag", false)]
    [InlineData("not a url", false)]
    public void IsGoogleSearchUrlAcceptsOnlyGoogleSearchPaths(string url, bool expected)
    {
        Assert.Equal(expected, QueryBuilderService.IsGoogleSearchUrl(url));
    }

    [Fact]
    public void ParseGoogleSearchQueryStripsTheFilterThatBuildUrlAdded()
    {
        var filtered = QueryBuilderService.BuildUrl("red bag", SearchEngineType.GoogleWeb, FilterModeType.ExcludeSuspicious, NoShops,
            new[] { new ExcludedPattern { Pattern = "*.top" }, new ExcludedPattern { Pattern = "xyz" } });
        var plain = QueryBuilderService.BuildUrl("red bag", SearchEngineType.GoogleWeb, FilterModeType.TrustedOnly, NoShops, NoPatterns);

        Assert.Equal(("red bag", true), QueryBuilderService.ParseGoogleSearchQuery(filtered));
        // TrustedOnly with no shops adds no filter, so this URL counts as unfiltered; a URL
        // without q gives an empty keyword.
        Assert.Equal(("red bag", false), QueryBuilderService.ParseGoogleSearchQuery(plain));
        Assert.Equal((string.Empty, false), QueryBuilderService.ParseGoogleSearchQuery("https://www.google.com/search?hl=ja"));
    }
}
