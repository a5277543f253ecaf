/*
 * Immutable records that describe a catalog: a language and schema string plus arrays of seasons,
 * pools and contents, with each season holding integer pool ids.
 */
using System.Collections.Immutable;

namespace PandaFarmerWPF.Runtime;

/// <summary>
/// Record equality compares ImmutableArray members by their underlying array, not element by
/// element.
/// </summary>
internal sealed record MogCatalog(
    string Language,
    string Schema,
    ImmutableArray<MogSeason> Seasons,
    ImmutableArray<MogPool> Pools,
    ImmutableArray<MogContent> Contents);

internal sealed record MogSeason(
    int Id,
    int FirstHunt,
    int SecondHunt,
    string Name,
    uint Item,
    string ItemName,
    uint BonusItem,
    string BonusItemName,
    ImmutableArray<int> Pools,
    ImmutableArray<int> BonusRewards);

internal sealed record MogPool(
    int Id,
    ImmutableArray<ImmutableArray<int>> Missions);

/// <summary>
/// LocationId and ContentFinderId are 0 when the caller leaves them out.
/// </summary>
internal sealed record MogTarget(
    int IdentifierId,
    int LinkType,
    string Sheet,
    uint RowId,
    string Name,
    ImmutableArray<uint> UnlockQuests,
    uint LocationId = 0,
    uint ContentFinderId = 0);
