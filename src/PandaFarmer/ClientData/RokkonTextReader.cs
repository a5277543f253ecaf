/*
 * Reads two localized strings from client data through Lumina: a ContentTalk label for row 272 or
 * 273, and the text command that the Emote sheet's row 154 points to. Each read opens its own
 * GameData and checks the sheet's language and column layout fingerprint. It then verifies fixed
 * identity values in the row before returning the string. Any mismatch throws
 * InvalidDataException. ResolveLanguage maps the client language codes to Lumina languages for
 * both methods.
 */
using Lumina;
using Lumina.Data;
using Lumina.Excel;

namespace PandaFarmer.ClientData;

public static class RokkonTextReader
{
    public static string Read(string sqpack, string language, uint rowId)
    {
        // Only these two rows are accepted, and the check runs before game data is opened.
        if (rowId is not (272 or 273)) throw new ArgumentOutOfRangeException(nameof(rowId));
        var locale = ResolveLanguage(language);
        using var data = new GameData(sqpack);
        var sheet = data.Excel.GetSheet<RawRow>(locale, "ContentTalk")
            ?? throw new InvalidDataException("Rokkon conversation text is unavailable.");
        // The fingerprint is each column's type and byte offset joined in column order.
        if (sheet.Language != locale ||
            string.Join(",", sheet.Columns.Select(column => $"{column.Type}:{column.Offset}")) !=
            "UInt8:4,String:0") throw new InvalidDataException("Unsupported Rokkon conversation schema or locale.");
        var row = sheet.GetRow(rowId);
        // Column 0 must hold 4, or the row is rejected.
        if (Convert.ToUInt32(row.ReadColumn(0)) != 4) throw new InvalidDataException("Conversation row has an unexpected dialogue kind.");
        var text = row.ReadStringColumn(1).ToString();
        // Blank labels throw rather than returning an empty string.
        if (string.IsNullOrWhiteSpace(text)) throw new InvalidDataException("Empty Rokkon conversation label.");
        return text;
    }

    public static string ReadEasternBowCommand(string sqpack, string language)
    {
        var locale = ResolveLanguage(language);
        using var data = new GameData(sqpack);
        var emotes = data.Excel.GetSheet<RawRow>(locale, "Emote")
            ?? throw new InvalidDataException("Emote sheet is unavailable.");
        var emoteSchema = string.Join(",", emotes.Columns.Select(column => $"{column.Type}:{column.Offset}"));
        // Either of two column layouts is accepted; they differ only in byte offsets. The sheet
        // language must also match the request.
        if (emotes.Language != locale ||
            emoteSchema != "String:0,UInt16:16,UInt16:18,UInt16:20,UInt16:22,UInt16:24,UInt16:26,UInt16:28,PackedBool0:40,PackedBool1:40,PackedBool2:40,UInt8:38,UInt8:39,PackedBool3:40,PackedBool4:40,PackedBool5:40,PackedBool6:40,PackedBool7:40,UInt16:30,Int32:12,UInt32:4,UInt16:32,UInt16:34,UInt32:8,UInt16:36" &&
            emoteSchema != "String:0,UInt16:12,UInt16:14,UInt16:16,UInt16:18,UInt16:20,UInt16:22,UInt16:24,PackedBool0:38,PackedBool1:38,PackedBool2:38,UInt8:36,UInt8:37,PackedBool3:38,PackedBool4:38,PackedBool5:38,PackedBool6:38,PackedBool7:38,UInt16:26,Int32:8,UInt16:28,UInt16:30,UInt16:32,UInt32:4,UInt16:34")
            throw new InvalidDataException("Unsupported Eastern Bow emote schema or locale.");
        var emote = emotes.GetRow(154);
        // Column 19 must be 555, the TextCommand row read below, and column 23 must be 68016.
        // Otherwise the row no longer matches the expected emote.
        if (Convert.ToUInt32(emote.ReadColumn(19)) != 555 || Convert.ToUInt32(emote.ReadColumn(23)) != 68016)
            throw new InvalidDataException("Eastern Bow command/unlock identity changed.");
        var commands = data.Excel.GetSheet<RawRow>(locale, "TextCommand")
            ?? throw new InvalidDataException("Text command sheet is unavailable.");
        if (commands.Language != locale ||
            string.Join(",", commands.Columns.Select(column => $"{column.Type}:{column.Offset}")) !=
            "UInt8:26,UInt8:27,Int8:28,Int8:29,Int8:30,String:12,String:16,String:0,String:4,String:8,UInt16:24,UInt32:20")
            throw new InvalidDataException("Unsupported Eastern Bow command schema or locale.");
        // Column 5 of the TextCommand row holds the command string that is returned.
        var text = commands.GetRow(555).ReadStringColumn(5).ToString();
        // The result must be a single token starting with '/', with no whitespace anywhere.
        if (string.IsNullOrWhiteSpace(text) || text[0] != '/' || text.Any(char.IsWhiteSpace))
            throw new InvalidDataException("Eastern Bow command is empty or malformed.");
        return text;
    }

    /// <summary>
    /// Unknown codes throw NotSupportedException, so both readers fail before touching game data.
    /// </summary>
    internal static Language ResolveLanguage(string language) => language switch
    {
        "Eng" => Language.English,
        "Jap" => Language.Japanese,
        "Fre" => Language.French,
        "Ger" => Language.German,
        "Chn" => Language.ChineseSimplified,
        "MainlandTraditional" => Language.ChineseTraditional,
        "TraditionalChinese" => Language.TraditionalChinese,
        "Korean" => Language.Korean,
        _ => throw new NotSupportedException("Unsupported Rokkon text language.")
    };
}
