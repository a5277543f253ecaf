/*
 * Checks that the inn reader returns the expected label from the stub folder and throws for each
 * changed copy. The copies delete the English file, leave only a language-less copy, retype the
 * column, change the row's key text, or reduce the label to a macro and a space.
 */
using PandaFarmer.ClientData;
using static PandaFarmer.Tests.StubData;

namespace PandaFarmer.Tests;

public class InnTextReaderTests
{
    private const string Inn = "warp/WarpInnOldSharlayan.English.tsv";

    [Fact]
    public void ReadsTheSharlayanInnLabel() =>
        Assert.Equal("Rest at the Scholars' Lodge", InnTextReader.Read(Sqpack, "Eng"));

    [Fact]
    public void RefusesWhatItCannotTrust()
    {
        Assert.Throws<InvalidDataException>(() => InnTextReader.Read(Variant((Inn, null)), "Eng"));
        Assert.Throws<InvalidDataException>(() => InnTextReader.Read(
            Variant((Inn, null), ("warp/WarpInnOldSharlayan.tsv", File.ReadAllText(Path.Combine(Sqpack, Inn)))), "Eng"));
        Assert.Throws<InvalidDataException>(() => InnTextReader.Read(
            Variant((Inn, Edit(Inn, "String:4", "UInt8:4"))), "Eng"));
        // Only this edit is expected to give InvalidOperationException and not
        // InvalidDataException.
        Assert.Throws<InvalidOperationException>(() => InnTextReader.Read(
            Variant((Inn, Edit(Inn, "_A1_000_101", "_A1_000_103"))), "Eng"));
        Assert.Throws<InvalidDataException>(() => InnTextReader.Read(
            Variant((Inn, Edit(Inn, "Rest at the Scholars' Lodge", "<color(500)> "))), "Eng"));
    }
}
