/*
 * Loads and saves the settings as JSON in a TorroVel folder under the user's application-data
 * folder, and builds the default shop list. LoadSettings falls back to a fresh default list only
 * when the file is missing. Once SaveSettings has written a file, later loads return what was
 * saved, including shop Ids. Both methods recompute the path, so they agree as long as the
 * environment does not change between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using TorroVel.Models;

namespace TorroVel.Services;

public static class StorageService
{
    // Read at every call, so the folder follows the environment of the moment.
    private static string SettingsPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TorroVel", "settings.json");

    public static AppSettings LoadSettings()
    {
        var path = SettingsPath;
        // Only a missing file gives the 25 defaults, each with a new Id, and nothing is written
        // until SaveSettings is called.
        if (!File.Exists(path))
            return new AppSettings { TrustedShops = GetDefaultTrustedShops() };

        // Properties absent from the JSON keep their initializers, so a file without TrustedShops
        // loads an empty list and a shop without an Id gets a new one. A literal null gives empty
        // settings rather than the defaults, and malformed JSON makes Deserialize throw out of
        // this method.
        return JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(path)) ?? new AppSettings();
    }

    public static void SaveSettings(AppSettings settings)
    {
        var path = SettingsPath;
        // Creates TorroVel and any missing parent folders, and does nothing if they already exist;
        // the ! holds because the combined path always has a parent folder.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        // Overwrites the whole file each time, with every shop, custom or not.
        File.WriteAllText(path, JsonSerializer.Serialize(settings));
    }

    /// <summary>
    /// Returns a new list of new shops at every call; each shop gets its own Id from TrustedShop.
    /// </summary>
    public static List<TrustedShop> GetDefaultTrustedShops() => new()
    {
        new() { Name = "Amazon.co.jp", Domain = "amazon.co.jp", Category = "総合通販", SearchUrlTemplate = "https://www.amazon.co.jp/s?k={query}" },
        new() { Name = "楽天市場", Domain = "rakuten.co.jp", Category = "総合通販", SearchUrlTemplate = "https://search.rakuten.co.jp/search/mall/{query}/" },
        new() { Name = "Yahoo!ショッピング", Domain = "shopping.yahoo.co.jp", Category = "総合通販", SearchUrlTemplate = "https://shopping.yahoo.co.jp/search?p={query}" },
        new() { Name = "LOHACO", Domain = "lohaco.yahoo.co.jp", Category = "日用品" },
        new() { Name = "アスクル", Domain = "askul.co.jp", Category = "日用品" },
        new() { Name = "セブンネットショッピング", Domain = "7net.omni7.jp", Category = "総合通販" },
        new() { Name = "ヨドバシ.com", Domain = "yodobashi.com", Category = "家電", SearchUrlTemplate = "https://www.yodobashi.com/?word={query}" },
        new() { Name = "ビックカメラ.com", Domain = "biccamera.com", Category = "家電", SearchUrlTemplate = "https://www.biccamera.com/bc/category/?q={query}" },
        new() { Name = "ヤマダウェブコム", Domain = "yamada-denkiweb.com", Category = "家電" },
        new() { Name = "ケーズデンキ", Domain = "ksdenki.com", Category = "家電" },
        new() { Name = "エディオン", Domain = "edion.com", Category = "家電" },
        new() { Name = "Joshin web", Domain = "joshinweb.jp", Category = "家電" },
        new() { Name = "コジマネット", Domain = "kojima.net", Category = "家電" },
        new() { Name = "Apple", Domain = "apple.com", Category = "家電", SearchUrlTemplate = "https://www.apple.com/jp/search/{query}" },
        new() { Name = "ソニーストア", Domain = "sony.jp", Category = "家電" },
        new() { Name = "ユニクロ", Domain = "uniqlo.com", Category = "ファッション", SearchUrlTemplate = "https://www.uniqlo.com/jp/ja/search?q={query}" },
        new() { Name = "GU", Domain = "gu-global.com", Category = "ファッション" },
        new() { Name = "ZOZOTOWN", Domain = "zozo.jp", Category = "ファッション" },
        new() { Name = "ABCマート", Domain = "abc-mart.net", Category = "ファッション" },
        new() { Name = "無印良品", Domain = "muji.com", Category = "生活雑貨" },
        new() { Name = "ニトリネット", Domain = "nitori-net.jp", Category = "家具・インテリア" },
        new() { Name = "マツモトキヨシ", Domain = "matsukiyo.co.jp", Category = "ドラッグストア" },
        new() { Name = "My Nintendo Store", Domain = "store-jp.nintendo.com", Category = "ゲーム" },
        new() { Name = "紀伊國屋書店", Domain = "kinokuniya.co.jp", Category = "本" },
        new() { Name = "タワーレコード", Domain = "tower.jp", Category = "音楽・映像" },
    };
}
