/*
 * Reads single localized strings from the game's Excel sheets through Lumina. Read returns a
 * ContentTalk label for a few fixed rows, and ReadRitualPhrase returns one fixed
 * InstanceContentTextData row. Each call first maps the language code through ResolveLanguage,
 * then opens its own GameData over the sqpack path and disposes it before returning. A sheet whose
 * locale or column layout differs from the expected one throws InvalidDataException instead of
 * returning text.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Lumina;
using Lumina.Data;
using Lumina.Excel;

namespace PandaFarmer.ClientData;

public static class MerchantTextReader
{
    public static string Read(string sqpack, string language, uint rowId)
    {
        // Because and binds tighter than or, only 386, 387, 390, 391, 407 and 408 pass: 388 and
        // 389 fall in the middle range, and 392 to 406 and 409 upward fall in the last.
        if (rowId is < 386 or > 387 and < 390 or > 391 and not (407 or 408))
            throw new ArgumentOutOfRangeException(nameof(rowId));
        Language nativeLanguage = ResolveLanguage(language);
        using var data = new GameData(sqpack);
        var sheet = data.Excel.GetSheet<RawRow>(nativeLanguage, "ContentTalk")
                    ?? throw new InvalidDataException("Merchant conversation text is unavailable.");
        // The signature lists each column as Type:Offset in column order, so column 0 must be a
        // byte at offset 4 and column 1 a string at offset 0.
        if (sheet.Language != nativeLanguage || string.Join(",",
                sheet.Columns.Select(c => $"{c.Type}:{c.Offset}")) != "UInt8:4,String:0")
            throw new InvalidDataException("Unsupported Merchant conversation schema or locale.");

        var row = sheet.GetRow(rowId);
        // Column 0 is the byte checked by the schema above; only rows holding 4 are accepted.
        if (Convert.ToUInt32(row.ReadColumn(0), CultureInfo.InvariantCulture) != 4)
            throw new InvalidDataException("Conversation row belongs to another content series.");

        string label = row.ReadStringColumn(1).ToString();
        if (string.IsNullOrWhiteSpace(label))
            throw new InvalidDataException("Empty Merchant conversation label.");
        return label;
    }

    public static string ReadRitualPhrase(string sqpack, string language)
    {
        Language nativeLanguage = ResolveLanguage(language);
        using var data = new GameData(sqpack);
        const uint rowId = 43653;
        var sheet = data.Excel.GetSheet<RawRow>(nativeLanguage, "InstanceContentTextData")
                    ?? throw new InvalidDataException("Merchant invocation text is unavailable.");
        if (sheet.Language != nativeLanguage || string.Join(",",
                sheet.Columns.Select(c => $"{c.Type}:{c.Offset}")) != "String:0" || !sheet.HasRow(rowId))
            throw new InvalidDataException("Unsupported Merchant invocation schema, row or locale.");
        string phrase = sheet.GetRow(rowId).ReadStringColumn(0).ToString();
        // Blank text, a slash as the first non-space character, or any CR or LF is rejected, so
        // the result is one non-empty line.
        if (string.IsNullOrWhiteSpace(phrase) || phrase.TrimStart().StartsWith('/') ||
            phrase.IndexOfAny(['\r', '\n']) >= 0)
            throw new InvalidDataException("Invalid Merchant invocation phrase.");
        return phrase;
    }

    private static Language ResolveLanguage(string language) => language switch
    {
        "Eng" => Language.English,
        "Jap" => Language.Japanese,
        "Fre" => Language.French,
        "Ger" => Language.German,
        "Chn" => Language.ChineseSimplified,
        "MainlandTraditional" => Language.ChineseTraditional,
        "TraditionalChinese" => Language.TraditionalChinese,
        "Korean" => Language.Korean,
        _ => throw new NotSupportedException("Unsupported Merchant text language.")
    };
}
