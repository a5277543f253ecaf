/*
 * Builds a JSON catalog of seasons, mission pools, bonus content and their targets from the
 * CSBonus sheets of the installed game data, in one requested locale. Every sheet layout is
 * checked against exact Type:Offset signatures before use, and the season sheet's column count
 * selects one of two accepted layouts. Local functions resolve names across related sheets, and
 * Replacement also serves as the lookup callback for MogpendiumText when Addon macro text is
 * rendered. The identifier loop must fill the targets dictionary before ReadContent runs inside
 * the final serialization, because content rows reach their targets by id.
 */
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Lumina;
using Lumina.Data;
using Lumina.Data.Structs.Excel;
using Lumina.Excel;
using PandaFarmerWPF.Runtime;

namespace PandaFarmer.ClientData;

public static class MogpendiumReader
{
    public static string Read(string sqpack, string language)
    {
        Language nativeLanguage = language switch
        {
            "Eng" => Language.English,
            "Jap" => Language.Japanese,
            "Fre" => Language.French,
            "Ger" => Language.German,
            "Chn" => Language.ChineseSimplified,
            "MainlandTraditional" => Language.ChineseTraditional,
            "TraditionalChinese" => Language.TraditionalChinese,
            "Korean" => Language.Korean,
            _ => throw new NotSupportedException("Unsupported Mogpendium locale: " + language)
        };
        using var data = new GameData(sqpack);
        // Each call fetches the sheet again by name, and a missing sheet throws
        // InvalidDataException naming it, so any helper below can fail this way.
        ExcelSheet<RawRow> Sheet(string name) => data.Excel.GetSheet<RawRow>(nativeLanguage, name) ??
                                                 throw new InvalidDataException("Missing " + name);
        var seasons = Sheet("CSBonusSeason");
        var identifiers = Sheet("CSBonusContentIdentifier");
        var content = Sheet("CSBonusContent");
        var types = Sheet("CSBonusContentType");
        var text = Sheet("CSBonusTextData");
        var missionTypes = Sheet("CSBonusMissionType");
        var missions = data.Excel.GetSubrowSheet<RawSubrow>(nativeLanguage, "CSBonusMission") ??
                       throw new InvalidDataException("Missing CSBonusMission");
        string Signature(IEnumerable<ExcelColumnDefinition> columns) => string.Join(",",
            columns.Select(c => $"{c.Type}:{c.Offset}"));
        // Only an exact match with one of the listed signatures passes; an added, removed, retyped
        // or moved column throws with the actual signature in the message.
        void Require(string name, string actual, params string[] accepted)
        {
            if (!accepted.Contains(actual)) throw new InvalidDataException("Unsupported " + name + " schema: " + actual);
        }

        string seasonSchema = Signature(seasons.Columns);
        Require("CSBonusSeason", seasonSchema,
            "PackedBool0:33,UInt16:8,UInt16:10,Bool:31,Bool:32,UInt32:0,UInt32:4,UInt16:12,UInt16:20,UInt16:14,UInt16:22,UInt16:16,UInt16:24,UInt16:18,UInt16:26,UInt8:28,UInt8:29,UInt8:30",
            "PackedBool0:21,UInt16:4,UInt16:6,Bool:19,Bool:20,UInt32:0,UInt16:8,UInt16:10,UInt16:12,UInt16:14,UInt8:16,UInt8:17,UInt8:18");
        // The two accepted season signatures have 18 and 13 columns, so the count alone tells them
        // apart and drives every modern branch in ReadSeason and the layout tag.
        bool modern = seasons.Columns.Count == 18;
        // Both identifier layouts are accepted; the code reads only columns 0, 1, 3 to 5 and 7,
        // which both have.
        Require("CSBonusContentIdentifier", Signature(identifiers.Columns),
            "UInt8:28,UInt32:0,PackedBool0:29,UInt32:4,UInt32:8,UInt32:12,UInt32:16,UInt32:20,Int32:24",
            "UInt8:24,UInt32:0,PackedBool0:25,UInt32:4,UInt32:8,UInt32:12,UInt32:16,UInt32:20");
        Require("CSBonusContent", Signature(content.Columns),
            "UInt8:26,UInt16:20,UInt16:22,UInt16:24,Int32:0,Int32:4,Int32:8,Int32:12,Int32:16,UInt8:27,UInt8:28,UInt8:29,UInt8:30,UInt8:31");
        Require("CSBonusContentType", Signature(types.Columns),
            "UInt8:36,UInt32:0,UInt32:4,UInt32:8,UInt32:12,UInt32:16,UInt32:20,PackedBool0:37,UInt32:24,UInt32:28,UInt32:32");
        Require("CSBonusMission", Signature(missions.Columns), "UInt16:0,UInt16:2");
        Require("CSBonusMissionType", Signature(missionTypes.Columns), "UInt8:0");
        Require("CSBonusTextData", Signature(text.Columns), "String:0");
        // Only the event text sheet is checked for locale; the other sheets are used as returned
        // for the requested language.
        if (text.Language != nativeLanguage)
            throw new InvalidDataException("Installed event text does not match the requested locale.");

        // Gets a duty name from ContentFinderCondition column 43, which must be a string at offset
        // 0.
        string Duty(uint id)
        {
            var sheet = Sheet("ContentFinderCondition");
            var definition = sheet.Columns[43];
            if ($"{definition.Type}:{definition.Offset}" != "String:0") throw new InvalidDataException("Incompatible duty name schema");
            return sheet.GetRow(id).ReadStringColumn(43).ToString();
        }
        // Returns one numeric column as uint after checking that column's Type:Offset; for example
        // Relation("InstanceContent", id, 8, "UInt16:138") needs column 8 to be a UInt16 at offset
        // 138. A negative value from a signed column makes Convert throw OverflowException.
        uint Relation(string name, uint id, int column, string schema)
        {
            var sheet = Sheet(name);
            var definition = sheet.Columns[column];
            if ($"{definition.Type}:{definition.Offset}" != schema)
                throw new InvalidDataException("Incompatible target relation " + name);
            return Convert.ToUInt32(sheet.GetRow(id).ReadColumn(column), CultureInfo.InvariantCulture);
        }
        string Text(int id) => text.GetRow((uint)id).ReadStringColumn(0).ToString();
        // Reads plain text from a column after checking that it is a string stored at the given
        // offset.
        string Name(string name, uint id, int column, int offset)
        {
            var sheet = Sheet(name);
            var definition = sheet.Columns[column];
            if ($"{definition.Type}:{definition.Offset}" != "String:" + offset)
                throw new InvalidDataException("Incompatible name schema " + name);
            return sheet.GetRow(id).ReadStringColumn(column).ToString();
        }
        // Id 0 returns an empty name without reading the item sheet, so a season without an
        // item still serializes.
        string ItemName(uint id) => id is 0 ? "" : Name("Item", id, 9, 12);
        // Follows an InstanceContent row through column 8 to its ContentFinderCondition row, then
        // takes that duty's name.
        string Dungeon(uint id) => Duty(Relation("InstanceContent", id, 8, "UInt16:138"));
        // Maps a GATE location id to a fixed GoldSaucerTextData row and reads column 0 through
        // Replacement; any id outside the five mapped ones throws, and the identifier loop turns
        // that into a placeholder name.
        string GateName(uint id)
        {
            return Replacement("GoldSaucerTextData", id switch
            {
                1 => 91u,
                5 => 71u,
                6 => 161u,
                7 => 171u,
                8 => 181u,
                _ => throw new InvalidDataException("Unverified GATE title")
            }, 0);
        }
        // Returns Addon text in macro form for MogpendiumText to expand; id 0 gives an empty
        // string without opening the sheet, and the Addon schema is rechecked on every call.
        string AddonText(int id)
        {
            if (id is 0) return "";
            var sheet = Sheet("Addon");
            Require("Addon", Signature(sheet.Columns), "String:0");
            return sheet.GetRow((uint)id).ReadStringColumn(0).ToMacroString();
        }
        string Replacement(string name, uint id, int column)
        {
            // Instance and public content names are resolved through their duty row rather than
            // read from column 3, and item column 0 goes through the item name rule, so a
            // macro that asks for these fields gets the duty or item name.
            if (name is "InstanceContent" && column == 3) return Dungeon(id);
            if (name is "PublicContent" && column == 3) return Duty(Relation("PublicContent", id, 9, "UInt16:34"));
            if (name is "Item" && column == 0) return ItemName(id);
            var sheet = Sheet(name);
            var row = sheet.GetRow(id);
            var definition = sheet.Columns[column];
            // Other columns come back as macro text when the column type is String, and otherwise
            // as an invariant-culture number.
            return definition.Type.ToString() == "String" ?
                row.ReadStringColumn(column).ToMacroString() :
                Convert.ToString(row.ReadColumn(column), CultureInfo.InvariantCulture)!;
        }

        // Keyed by identifier row id; ReadContent looks targets up here, so a content row naming
        // an id missing from the identifier sheet throws KeyNotFoundException.
        var targets = new Dictionary<int, MogTarget>();
        MogTarget Target(int id) => targets[id];
        // Modern seasons take text from column 16, a second item from column 6, and two
        // interleaved series from columns 7, 9, 11, 13 and 8, 10, 12, 14. The older layout takes
        // text from column 11 and one series from columns 6 to 9, with zeros and an empty name for
        // the rest. For c = 2 that is column 11 when modern and column 8 otherwise.
        MogSeason ReadSeason(RawRow s) => new(
            (int)s.RowId,
            Convert.ToInt32(s.ReadColumn(1), CultureInfo.InvariantCulture),
            Convert.ToInt32(s.ReadColumn(2), CultureInfo.InvariantCulture),
            Text(Convert.ToInt32(s.ReadColumn(modern ? 16 : 11), CultureInfo.InvariantCulture)),
            Convert.ToUInt32(s.ReadColumn(5), CultureInfo.InvariantCulture), ItemName(Convert.ToUInt32(s.ReadColumn(5), CultureInfo.InvariantCulture)),
            modern ? Convert.ToUInt32(s.ReadColumn(6), CultureInfo.InvariantCulture) : 0,
            modern ? ItemName(Convert.ToUInt32(s.ReadColumn(6), CultureInfo.InvariantCulture)) : "",
            Enumerable.Range(0, 4).Select(c => Convert.ToInt32(s.ReadColumn(modern ? 7 + c * 2 : 6 + c), CultureInfo.InvariantCulture)).ToImmutableArray(),
            Enumerable.Range(0, 4).Select(c => modern ? Convert.ToInt32(s.ReadColumn(8 + c * 2), CultureInfo.InvariantCulture) : 0).ToImmutableArray());
        MogContent ReadContent(RawRow c)
        {
            // Column 0 points into CSBonusContentType: that row's column 0 becomes lnum2, and its
            // columns 1 and 3 give the Addon ids for the category and the summary.
            var type = Convert.ToInt32(types.GetRow(Convert.ToUInt32(c.ReadColumn(0), CultureInfo.InvariantCulture)).ReadColumn(0), CultureInfo.InvariantCulture);
            // Columns 1 and 2 hold target ids and zeros are dropped, so a row has zero, one or two
            // destinations, in column order.
            var destinations = Enumerable.Range(1, 2).Select(i => Convert.ToInt32(c.ReadColumn(i), CultureInfo.InvariantCulture)).Where(id => id != 0).Select(Target).ToImmutableArray();
            // With no destinations, lnum3 and lnum4 are 0 and lnum5, lnum6, lnum10 and lnum20 fall
            // back to 0. lnum8 is the first non-negative value in columns 4 to 8, else column 3:
            // for -1, -1, 3, 5, 0 it is 3, and if all are negative it equals lnum7.
            var variables = new Dictionary<string, string>
            {
                ["lnum1"] = "1",
                ["lnum2"] = type.ToString(),
                ["lnum3"] = destinations.Length.ToString(),
                ["lnum4"] = destinations.Length.ToString(),
                ["lnum5"] = (destinations.FirstOrDefault()?.RowId ?? 0).ToString(),
                ["lnum6"] = (destinations.LastOrDefault()?.RowId ?? 0).ToString(),
                ["lnum7"] = Convert.ToInt32(c.ReadColumn(3), CultureInfo.InvariantCulture).ToString(),
                ["lnum8"] = Enumerable.Range(4, 5).Select(i => Convert.ToInt32(c.ReadColumn(i), CultureInfo.InvariantCulture)).FirstOrDefault(n => n >= 0, Convert.ToInt32(c.ReadColumn(3), CultureInfo.InvariantCulture)).ToString(),
                ["lnum10"] = (destinations.FirstOrDefault()?.LocationId ?? 0).ToString(),
                ["lnum20"] = (destinations.FirstOrDefault()?.LinkType ?? 0).ToString()
            };
            var renderer = new MogpendiumText(Replacement, variables);

            string category = renderer.Render(AddonText(Convert.ToInt32(types.GetRow(Convert.ToUInt32(c.ReadColumn(0), CultureInfo.InvariantCulture)).ReadColumn(1), CultureInfo.InvariantCulture)), 0);
            // A blank rendered category becomes the type id, for example CSBonusContentType#7, so
            // every content row has a label.
            if (string.IsNullOrWhiteSpace(category)) category = "CSBonusContentType#" + Convert.ToInt32(c.ReadColumn(0), CultureInfo.InvariantCulture);
            string summary = renderer.Render(AddonText(Convert.ToInt32(types.GetRow(Convert.ToUInt32(c.ReadColumn(0), CultureInfo.InvariantCulture)).ReadColumn(3), CultureInfo.InvariantCulture)), 0);
            // Content type 5 with exactly one destination replaces the summary based on that
            // target's LinkType: 9 renders another Addon entry with its own variables, 1 renders
            // another with the shared ones, and any other value keeps the type's summary.
            if (Convert.ToInt32(c.ReadColumn(0), CultureInfo.InvariantCulture) == 5 && destinations.Length == 1)
            {
                var duty = destinations[0];
                if (duty.LinkType == 9)
                {
                    var deepDungeonSheet = Sheet("DeepDungeon");
                    // The expected offset of column 18 depends on the DeepDungeon layout: 66 for
                    // 37 columns, 68 for 38, and any other count throws.
                    int floor = deepDungeonSheet.Columns.Count switch
                    {
                        37 => 66,
                        38 => 68,
                        _ => throw new InvalidDataException("Unsupported DeepDungeon schema")
                    };
                    uint index = Relation("DeepDungeon", duty.RowId, 18, "UInt8:" + floor);
                    // lstr1 is the target's resolved name, and lnum5 carries lnum8 over from the
                    // content variables.
                    var floorRenderer = new MogpendiumText(Replacement, new Dictionary<string, string>
                    {
                        ["lstr1"] = duty.Name,
                        ["lnum2"] = index.ToString(),
                        ["lnum3"] = "0",
                        ["lnum4"] = duty.RowId.ToString(),
                        ["lnum5"] = variables["lnum8"]
                    });
                    summary = floorRenderer.Render(AddonText(15955), 0);
                }
                else if (duty.LinkType == 1)
                {
                    summary = renderer.Render(AddonText(15922), 0);
                }
            }

            // The fourth argument is the unrendered Addon macro text from the type's column 3,
            // kept next to the rendered summary; the two arrays hold columns 4 to 8 and 9 to 13.
            return new MogContent((int)c.RowId, Convert.ToInt32(c.ReadColumn(0), CultureInfo.InvariantCulture), category,
                AddonText(Convert.ToInt32(types.GetRow(Convert.ToUInt32(c.ReadColumn(0), CultureInfo.InvariantCulture)).ReadColumn(3), CultureInfo.InvariantCulture)), destinations,
                Convert.ToInt32(c.ReadColumn(3), CultureInfo.InvariantCulture), Enumerable.Range(4, 5).Select(i => Convert.ToInt32(c.ReadColumn(i), CultureInfo.InvariantCulture)).ToImmutableArray(),
                Enumerable.Range(9, 5).Select(i => Convert.ToInt32(c.ReadColumn(i), CultureInfo.InvariantCulture)).ToImmutableArray(), summary);
        }
        // This loop runs before the serialization below, which calls ReadSeason and ReadContent,
        // skips seasons whose column 1 is 0 and content row 0, and turns each mission row's
        // subrows into pairs from columns 0 and 1.
        foreach (var row in identifiers)
        {
            // Column 0 picks both the kind label and the chain of sheets used for the name; column
            // 1 is the row id within that chain's first sheet.
            int type = Convert.ToInt32(row.ReadColumn(0), CultureInfo.InvariantCulture);
            uint locationId = Convert.ToUInt32(row.ReadColumn(1), CultureInfo.InvariantCulture);
            string kind = type switch
            {
                1 => "InstanceContent", 2 => "GATE", 3 => "TerritoryType",
                4 => "MobHuntOrderType", 5 => "TreasureHuntRank", 6 => "FishParameter",
                7 => "ENpcResident", 8 => "PublicContent", 9 => "DeepDungeon", 10 => "DynamicEvent", _ => "UnresolvedLinkType" + type
            };
            string name;
            uint contentFinderId = 0;
            try
            {
                // Only type 1 records a ContentFinderCondition id, and if this lookup throws,
                // contentFinderId stays 0.
                if (type == 1) contentFinderId = Relation("InstanceContent", locationId, 8, "UInt16:138");
                name = type switch
                {
                    1 => Duty(contentFinderId),
                    2 => GateName(locationId),
                    3 => Name("PlaceName", Relation("TerritoryType", locationId, 5, "UInt16:32"), 0, 0),
                    4 => Replacement("EventItem", Relation("MobHuntOrderType", locationId, 2, "UInt32:4"), 0),
                    5 => ItemName(Relation("TreasureHuntRank", locationId, 2, "Int32:4")),
                    6 => ItemName(Relation("FishParameter", locationId, 4, "Int32:20")),
                    7 => Name("ENpcResident", locationId, 0, 0),
                    8 => Duty(Relation("PublicContent", locationId, 9, "UInt16:34")),
                    9 => Name("DeepDungeon", locationId, 35, 56),
                    10 => Name("DynamicEvent", locationId, 11, 0),
                    _ => ""
                };
            }
            catch (Exception)
            {
                // Any lookup failure, including a schema mismatch or an unmapped GATE id, leaves
                // the name empty instead of stopping the catalog.
                name = "";
            }
            // A blank name becomes a placeholder such as GATE#3 (name unavailable), and of columns
            // 3 to 5 only nonzero values are kept.
            targets[(int)row.RowId] = new(
                (int)row.RowId, type, kind, locationId,
                string.IsNullOrWhiteSpace(name) ? $"{kind}#{locationId} (name unavailable)" : name,
                Enumerable.Range(3, 3)
                    .Select(i => Convert.ToUInt32(row.ReadColumn(i), CultureInfo.InvariantCulture))
                    .Where(q => q != 0).ToImmutableArray(),
                Convert.ToUInt32(row.ReadColumn(7), CultureInfo.InvariantCulture),
                contentFinderId);
        }
        // The layout tag records which season layout was found, so readers of the JSON can tell
        // whether the bonus item and the second target series are real or zero.
        return JsonSerializer.Serialize(new MogCatalog(language, modern ? "CSBonus-18/9" : "CSBonus-13/8",
            seasons.Where(s => Convert.ToInt32(s.ReadColumn(1), CultureInfo.InvariantCulture) != 0).Select(ReadSeason).ToImmutableArray(),
            missions.Select(p => new MogPool((int)p.RowId, p.Select(r => ImmutableArray.Create(
                Convert.ToInt32(r.ReadColumn(0), CultureInfo.InvariantCulture),
                Convert.ToInt32(r.ReadColumn(1), CultureInfo.InvariantCulture)))
                .ToImmutableArray())).ToImmutableArray(),
            content.Where(c => c.RowId != 0).Select(ReadContent).ToImmutableArray()));
    }
}
