// Stand-in for the Lumina library: the client languages a sheet can be loaded in.
namespace Lumina.Data;

public enum Language
{
    None,
    Japanese,
    English,
    German,
    French,
    ChineseSimplified,
    ChineseTraditional,
    Korean,
    TraditionalChinese,
}
