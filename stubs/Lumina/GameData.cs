// Stand-in for the Lumina library: opens a plain-text data folder (see README.md) in place of an
// installed game's packed data.
using Lumina.Excel;

namespace Lumina;

public sealed class GameData : IDisposable
{
    public GameData(string folder)
    {
        if (!Directory.Exists(folder))
            throw new DirectoryNotFoundException($"Game data folder not found: {folder}");
        Excel = new ExcelModule(folder);
    }

    public ExcelModule Excel { get; }

    public void Dispose()
    {
    }
}
