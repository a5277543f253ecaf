/*
 * Tests MogpendiumReader by deserializing its JSON output into MogCatalog and checking the
 * seasons, pools, mission targets and descriptions it holds. Changed copies of the stub folder
 * test a target whose instance row is missing, an older season sheet layout, and layouts or
 * locales the reader must refuse.
 */
using System.Text.Json;
using PandaFarmer.ClientData;
using PandaFarmerWPF.Runtime;
using static PandaFarmer.Tests.StubData;

namespace PandaFarmer.Tests;

public class MogpendiumReaderTests
{
    /// <summary>
    /// The null-forgiving operator assumes the reader never returns the JSON literal null.
    /// </summary>
    private static MogCatalog Read(string sqpack) =>
        JsonSerializer.Deserialize<MogCatalog>(MogpendiumReader.Read(sqpack, "Eng"))!;

    [Fact]
    public void ReadsTheCatalogue()
    {
        var catalog = Read(Sqpack);
        Assert.Equal("CSBonus-18/9", catalog.Schema);
        Assert.Equal(["Spring Hunt", "Harvest Hunt"], catalog.Seasons.Select(s => s.Name));
        Assert.Equal(("Spring Coin Pouch", "Golden Acorn"), (catalog.Seasons[0].ItemName, catalog.Seasons[0].BonusItemName));
        Assert.Equal([[1, 2], [3, 0]], catalog.Pools[0].Missions.Select(m => m.ToArray()));
        var missions = catalog.Contents.ToDictionary(c => c.Id);
        // Mission 2's second target has no readable name, so the expected text is a placeholder
        // made of the target's kind and number.
        Assert.Equal(["Lucky Lanterns", "GATE#2 (name unavailable)"], missions[2].Targets.Select(t => t.Name));
        Assert.Equal(("the Lantern Vaults", 7u), (missions[1].Targets[0].Name, missions[1].Targets[0].ContentFinderId));
        Assert.Equal("Merchants' Quay", missions[3].Targets[0].Name);
        Assert.Equal($"Complete any of 2 objectives 3 times.{Environment.NewLine}Scores from 15.", missions[2].Description);
        Assert.Equal("Reach floor 30 of the Hollow Spire (set 3).", missions[4].Description);
        Assert.Equal("Clear the Lantern Vaults 2 times.", missions[5].Description);
    }

    [Fact]
    public void KeepsATargetWhoseInstanceRowIsMissing()
    {
        // The edit points row 1's target at instance 99, which has no row, and the target must be
        // kept with a placeholder name and content finder id 0.
        var target = Read(Variant(("CSBonusContentIdentifier.tsv",
            Edit("CSBonusContentIdentifier.tsv", "\n1\t1\t1\t", "\n1\t1\t99\t"))))
            .Contents.Single(c => c.Id == 1).Targets[0];
        Assert.Equal(("InstanceContent#99 (name unavailable)", 0u), (target.Name, target.ContentFinderId));
    }

    [Fact]
    public void ReadsTheOlderSeasonLayout()
    {
        // This header has 13 columns and no bonus item name, so the schema must read CSBonus-13/8,
        // and the bonus item must read as 0 with an empty name.
        var catalog = Read(Variant(("CSBonusSeason.tsv", string.Join('\n',
            "PackedBool0:21\tUInt16:4\tUInt16:6\tBool:19\tBool:20\tUInt32:0\tUInt16:8\tUInt16:10\tUInt16:12\tUInt16:14\tUInt8:16\tUInt8:17\tUInt8:18",
            "1\ttrue\t1\t2\tfalse\tfalse\t1001\t1\t2\t0\t0\t0\t1\t0"))));
        Assert.Equal("CSBonus-13/8", catalog.Schema);
        var season = Assert.Single(catalog.Seasons);
        Assert.Equal(("Spring Hunt", 0u, "", 1), (season.Name, season.BonusItem, season.BonusItemName, season.Pools[0]));
    }

    [Fact]
    public void RefusesAnUnsupportedLayoutOrLocale()
    {
        // A mission sheet with only two columns must be refused, and so must a text sheet that
        // exists only without a language.
        Assert.Throws<InvalidDataException>(() => Read(Variant(("CSBonusMission.tsv", "UInt16:0\tUInt32:2\n1.0\t1\t2"))));
        Assert.Throws<InvalidDataException>(() => Read(Variant(("CSBonusTextData.English.tsv", null),
            ("CSBonusTextData.tsv", File.ReadAllText(Path.Combine(Sqpack, "CSBonusTextData.English.tsv"))))));
    }
}
