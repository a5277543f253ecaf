/*
 * Loads the localized notebook titles from the client's VVDNotebookContents sheet through Lumina
 * and returns them keyed by row id for rows 1–49. Before trusting the data it checks the sheet's
 * language, its column layout fingerprint, and each row's two identity numbers. When the
 * VVDNotebookSeries sheet exists, it also checks that the four series cover exactly those rows in
 * order. Any mismatch throws InvalidDataException instead of returning partial data.
 */
using Lumina;
using Lumina.Data;
using Lumina.Excel;

namespace PandaFarmer.ClientData;

public static class NotebookReader
{
    public static Dictionary<int, string> Read(string sqpack, string language)
    {
        // Unknown language codes throw before any game data is opened.
        var locale = language switch
        {
            "Eng" => Language.English,
            "Jap" => Language.Japanese,
            "Fre" => Language.French,
            "Ger" => Language.German,
            "Chn" => Language.ChineseSimplified,
            "MainlandTraditional" => Language.ChineseTraditional,
            "TraditionalChinese" => Language.TraditionalChinese,
            "Korean" => Language.Korean,
            _ => throw new NotSupportedException("Unsupported notebook language.")
        };

        using var data = new GameData(sqpack);
        var sheet = data.Excel.GetSheet<RawRow>(locale, "VVDNotebookContents")
            ?? throw new InvalidDataException("Notebook sheet is unavailable.");
        // The fingerprint joins each column's type and byte offset in column order and must match
        // exactly.
        if (string.Join(",", sheet.Columns.Select(column => $"{column.Type}:{column.Offset}")) !=
            "Int32:8,Int32:12,String:0,String:4")
            throw new InvalidDataException("Unsupported notebook contents schema.");
        // Rejects a sheet served in a different language than the one requested.
        if (sheet.Language != locale)
            throw new InvalidDataException("Notebook language did not match the requested client locale.");

        var result = new Dictionary<int, string>();
        foreach (var row in sheet.Where(row => row.RowId is > 0 and <= 49))
        {
            // Row n must carry 70500+n and 70400+n; row 3, for example, needs 70503 and 70403.
            if (Convert.ToInt32(row.ReadColumn(0)) != 70500 + row.RowId ||
                Convert.ToInt32(row.ReadColumn(1)) != 70400 + row.RowId)
                throw new InvalidDataException($"Notebook artwork identity changed at row {row.RowId}.");

            var title = row.ReadStringColumn(2).ToString();
            if (string.IsNullOrWhiteSpace(title))
                throw new InvalidDataException($"Empty notebook title at row {row.RowId}.");
            result.Add((int)row.RowId, title);
        }

        // A client with no rows in 1–49 is rejected rather than returning an empty map.
        if (result.Count == 0)
            throw new InvalidDataException("No known notebook records exist in this client.");

        var series = data.Excel.GetSheet<RawRow>(locale, "VVDNotebookSeries");
        if (series is not null)
        {
            // The series sheet is optional. When present, it must be a string at offset 0 followed
            // by 12 or 13 Int32 columns at 4-byte steps.
            var schemaIsKnown = series.Columns.Count is 13 or 14;
            var seriesSchema = string.Join(",", series.Columns.Select(column => $"{column.Type}:{column.Offset}"));
            if (!schemaIsKnown || seriesSchema != "String:0," + string.Join(",", Enumerable.Range(1, series.Columns.Count - 1)
                .Select(i => $"Int32:{i * 4}")))
                throw new InvalidDataException("Unsupported notebook series schema.");
            foreach (var entry in series.Where(entry => entry.RowId is > 0 and <= 4))
            {
                var ids = Enumerable.Range(1, series.Columns.Count - 1)
                    .Select(i => Convert.ToInt32(entry.ReadColumn(i)))
                    .Where(id => id != 0).ToArray();
                // Series 1–3 each list 12 consecutive ids (1–12, 13–24, 25–36) and series 4 lists
                // 13 (37–49). Zero ids are dropped first, and every listed id must also be a title
                // read above.
                var expected = Enumerable.Range((int)((entry.RowId - 1) * 12 + 1), entry.RowId == 4 ? 13 : 12);
                if (!ids.SequenceEqual(expected) || ids.Any(id => !result.ContainsKey(id)))
                    throw new InvalidDataException("Notebook series membership changed.");
            }
        }

        return result;
    }
}
