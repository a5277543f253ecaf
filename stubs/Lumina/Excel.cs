// Stand-in for the Lumina library: sheets read from a plain-text data folder (see README.md), one
// file `<Sheet>.<Language>.tsv` a sheet and language, or `<Sheet>.tsv` for a sheet without text.
using System.Collections;
using System.Globalization;
using Lumina.Data;
using Lumina.Data.Structs.Excel;
using Lumina.Text.ReadOnly;

namespace Lumina.Excel;

public interface IExcelRow<T>
{
    static abstract T Create(uint rowId, IReadOnlyList<ExcelColumnDefinition> columns, string[] values);
}

public sealed class ExcelModule(string folder)
{
    /// <summary>The sheet in this language, else its language-less file, else null.</summary>
    public ExcelSheet<T>? GetSheet<T>(Language language, string name) where T : IExcelRow<T> =>
        Load(language, name) is (var loaded, var columns, var rows)
            ? new ExcelSheet<T>(loaded, columns,
                new SortedDictionary<uint, T>(rows.ToDictionary(r => r.RowId, r => T.Create(r.RowId, columns, r.Values))))
            : null;

    public SubrowExcelSheet<T>? GetSubrowSheet<T>(Language language, string name) where T : IExcelRow<T> =>
        Load(language, name) is (_, var columns, var rows)
            ? new SubrowExcelSheet<T>(columns, rows.GroupBy(r => r.RowId)
                .Select(g => new SubrowCollection<T>(g.Key, g.Select(r => T.Create(r.RowId, columns, r.Values)).ToArray())).ToArray())
            : null;

    private (Language, ExcelColumnDefinition[], (uint RowId, string[] Values)[])? Load(Language language, string name)
    {
        var path = Path.Combine(folder, $"{name}.{language}.tsv");
        if (!File.Exists(path))
            (path, language) = (Path.Combine(folder, name + ".tsv"), Language.None);
        if (!File.Exists(path))
            return null;
        var lines = File.ReadAllLines(path).Where(line => line.Length > 0).Select(line => line.Split('\t')).ToArray();
        // A row id is `row` in a plain sheet and `row.subrow` in a subrow sheet.
        var rows = lines[1..].Select(fields => (Id: fields[0].Split('.'), Values: fields[1..]))
            .Select(r => (RowId: uint.Parse(r.Id[0], CultureInfo.InvariantCulture),
                SubrowId: r.Id.Length > 1 ? ushort.Parse(r.Id[1], CultureInfo.InvariantCulture) : 0, r.Values))
            .OrderBy(r => r.RowId).ThenBy(r => r.SubrowId).Select(r => (r.RowId, r.Values)).ToArray();
        return (language, lines[0].Select(ExcelColumnDefinition.Parse).ToArray(), rows);
    }
}

public sealed class ExcelSheet<T>(
    Language language,
    IReadOnlyList<ExcelColumnDefinition> columns,
    SortedDictionary<uint, T> rows) : IEnumerable<T>
{
    public Language Language => language;

    public IReadOnlyList<ExcelColumnDefinition> Columns => columns;

    public bool HasRow(uint rowId) => rows.ContainsKey(rowId);

    public T GetRow(uint rowId) =>
        rows.TryGetValue(rowId, out var row) ? row : throw new ArgumentOutOfRangeException(nameof(rowId), $"Row {rowId} does not exist.");

    public IEnumerator<T> GetEnumerator() => rows.Values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class SubrowExcelSheet<T>(
    IReadOnlyList<ExcelColumnDefinition> columns,
    IReadOnlyList<SubrowCollection<T>> rows) : IEnumerable<SubrowCollection<T>>
{
    public IReadOnlyList<ExcelColumnDefinition> Columns => columns;

    public IEnumerator<SubrowCollection<T>> GetEnumerator() => rows.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class SubrowCollection<T>(uint rowId, IReadOnlyList<T> subrows) : IEnumerable<T>
{
    public uint RowId => rowId;

    public IEnumerator<T> GetEnumerator() => subrows.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public readonly struct RawRow(uint rowId, IReadOnlyList<ExcelColumnDefinition> columns, string[] values) : IExcelRow<RawRow>
{
    public uint RowId => rowId;

    /// <summary>
    /// In this stub the column's text is found by its index and parsed from text, and the
    /// definition's offset is never used; Lumina instead reads the typed value at that offset in
    /// the row's bytes.
    /// </summary>
    public object ReadColumn(int column) => columns[column].Read(values[column]);

    public ReadOnlySeString ReadStringColumn(int column) => new(values[column]);

    public static RawRow Create(uint rowId, IReadOnlyList<ExcelColumnDefinition> columns, string[] values) =>
        new(rowId, columns, values);
}

public readonly struct RawSubrow(IReadOnlyList<ExcelColumnDefinition> columns, string[] values) : IExcelRow<RawSubrow>
{
    public object ReadColumn(int column) => columns[column].Read(values[column]);

    public static RawSubrow Create(uint rowId, IReadOnlyList<ExcelColumnDefinition> columns, string[] values) =>
        new(columns, values);
}
