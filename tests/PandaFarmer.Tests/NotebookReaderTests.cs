/*
 * Tests that NotebookReader returns 49 titles keyed 1 to 49 from the stub folder. Changing an
 * identity number in the contents or series sheet must make it throw. Deleting the series sheet
 * must still give all 49.
 */
using PandaFarmer.ClientData;
using static PandaFarmer.Tests.StubData;

namespace PandaFarmer.Tests;

public class NotebookReaderTests
{
    private const string Contents = "VVDNotebookContents.English.tsv";
    private const string Series = "VVDNotebookSeries.English.tsv";

    [Fact]
    public void ReadsTheFortyNineTitles()
    {
        var titles = NotebookReader.Read(Sqpack, "Eng");
        Assert.Equal(Enumerable.Range(1, 49), titles.Keys.Order());
        Assert.Equal("Field Notes No. 49", titles[49]);
    }

    [Fact]
    public void RefusesChangedIdentitiesAndReadsWithoutSeries()
    {
        // The edits change 70503 in the contents sheet and a tab-delimited 24 in the series sheet.
        Assert.Throws<InvalidDataException>(() => NotebookReader.Read(
            Variant((Contents, Edit(Contents, "70503", "70504"))), "Eng"));
        Assert.Throws<InvalidDataException>(() => NotebookReader.Read(
            Variant((Series, Edit(Series, "\t24\t", "\t25\t"))), "Eng"));
        Assert.Equal(49, NotebookReader.Read(Variant((Series, null)), "Eng").Count);
    }
}
