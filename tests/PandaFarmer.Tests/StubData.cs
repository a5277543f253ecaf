namespace PandaFarmer.Tests;

/// <summary>The stand-in game data in stubs/sqpack, and changed copies of it.</summary>
internal static class StubData
{
    internal static readonly string Sqpack =
        Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/sqpack"));

    /// <summary>Copies stubs/sqpack to a new folder, then writes each file given, or deletes it when its text is null.</summary>
    internal static string Variant(params (string File, string? Text)[] files)
    {
        var folder = Directory.CreateTempSubdirectory("sqpack").FullName;
        foreach (var source in Directory.EnumerateFiles(Sqpack, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(folder, Path.GetRelativePath(Sqpack, source));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(source, target);
        }

        foreach (var (file, text) in files)
        {
            if (text is null)
                File.Delete(Path.Combine(folder, file));
            else
                File.WriteAllText(Path.Combine(folder, file), text);
        }

        return folder;
    }

    /// <summary>A stand-in file's text with one part replaced.</summary>
    internal static string Edit(string file, string part, string replacement) =>
        File.ReadAllText(Path.Combine(Sqpack, file)).Replace(part, replacement);
}
