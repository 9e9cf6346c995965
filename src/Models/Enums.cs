/*
 * Three enums choose the search engine, the filter mode and a URL's rating.
 */
namespace TorroVel.Models;

public enum SearchEngineType
{
    GoogleShopping,
    GoogleWeb
}

public enum FilterModeType
{
    TrustedOnly,
    ExcludeSuspicious,
    DirectShopSearch
}

public enum UrlSafetyLevel
{
    Neutral,
    Trusted,
    Suspicious
}
