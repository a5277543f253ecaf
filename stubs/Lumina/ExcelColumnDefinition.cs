// Stand-in for the Lumina library: a sheet column's type and byte offset, written `Type:Offset` in
// the first line of a data file.
using System.Globalization;

namespace Lumina.Data.Structs.Excel;

public enum ExcelColumnDataType
{
    String,
    Bool,
    Int8,
    UInt8,
    UInt16,
    Int32,
    UInt32,
    PackedBool0,
    PackedBool1,
    PackedBool2,
    PackedBool3,
    PackedBool4,
    PackedBool5,
    PackedBool6,
    PackedBool7,
}

public readonly struct ExcelColumnDefinition(ExcelColumnDataType type, ushort offset)
{
    public ExcelColumnDataType Type => type;

    public ushort Offset => offset;

    internal static ExcelColumnDefinition Parse(string text)
    {
        var parts = text.Split(':');
        return new(Enum.Parse<ExcelColumnDataType>(parts[0]), ushort.Parse(parts[1], CultureInfo.InvariantCulture));
    }

    /// <summary>Boxes a value written in decimal, or as true or false, as this column's type.</summary>
    internal object Read(string value) => type switch
    {
        ExcelColumnDataType.String => value,
        ExcelColumnDataType.Int8 => sbyte.Parse(value, CultureInfo.InvariantCulture),
        ExcelColumnDataType.UInt8 => byte.Parse(value, CultureInfo.InvariantCulture),
        ExcelColumnDataType.UInt16 => ushort.Parse(value, CultureInfo.InvariantCulture),
        ExcelColumnDataType.Int32 => int.Parse(value, CultureInfo.InvariantCulture),
        ExcelColumnDataType.UInt32 => uint.Parse(value, CultureInfo.InvariantCulture),
        _ => bool.Parse(value),
    };
}
