/*
 * Reads one localized text label from game client data. It maps a language code to a Lumina
 * language, opens the game data at the given path, and loads one sheet. It checks the sheet's
 * language and that it has exactly two string columns, then returns column 1 of the row whose
 * column 0 holds a fixed key.
 */
using System;
using System.IO;
using System.Linq;
using Lumina;
using Lumina.Data;
using Lumina.Excel;

namespace PandaFarmer.ClientData;

public static class InnTextReader
{
    public static string Read(string sqpack, string language)
    {
        // Unknown codes throw instead of falling back to a default language.
        var selectedLanguage = language switch
        {
            "Eng" => Language.English,
            "Jap" => Language.Japanese,
            "Fre" => Language.French,
            "Ger" => Language.German,
            "Chn" => Language.ChineseSimplified,
            "MainlandTraditional" => Language.ChineseTraditional,
            "TraditionalChinese" => Language.TraditionalChinese,
            "Korean" => Language.Korean,
            _ => throw new NotSupportedException($"Unsupported inn text language: {language}"),
        };
        using var game = new GameData(sqpack);
        var sheet = game.Excel.GetSheet<RawRow>(selectedLanguage, "warp/WarpInnOldSharlayan") ?? throw new InvalidDataException("Sharlayan inn text is unavailable.");
        // This check guards the two ReadStringColumn calls below, and rejects a sheet that was
        // loaded in a different language.
        if (sheet.Language != selectedLanguage || sheet.Columns.Count != 2 || sheet.Columns.Any(c => c.Type.ToString() != "String"))
            throw new InvalidDataException("Unsupported Sharlayan inn text schema or locale.");
        // Single throws if no row or more than one row has the key.
        var row = sheet.Single(r => r.ReadStringColumn(0).ToString() == "TEXT_WARPINNOLDSHARLAYAN_A1_000_101");
        var value = row.ReadStringColumn(1).ToString();
        // A blank or whitespace-only label throws rather than being returned.
        return string.IsNullOrWhiteSpace(value) ? throw new InvalidDataException("Empty Sharlayan inn label.") : value;
    }
}
