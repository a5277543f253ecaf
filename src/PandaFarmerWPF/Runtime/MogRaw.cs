/*
 * Immutable snapshot of one capture: process identity, locale and time fields, three byte arrays
 * and status text.
 */
using System;
using System.Collections.Immutable;

namespace PandaFarmerWPF.Runtime;

/// <summary>
/// Record equality compares the ImmutableArray fields by underlying array, so equal bytes held in
/// separate arrays compare unequal.
/// </summary>
internal sealed record MogRaw(
    string Character,
    ulong ContentId,
    int ProcessId,
    long ProcessStart,
    string Executable,
    string Language,
    string Region,
    long ServerTime,
    DateTimeOffset CapturedAt,
    ushort Season,
    uint BaseTime,
    uint SeasonTarget,
    bool ShopOpen,
    bool MissionsOpen,
    uint Seed,
    ImmutableArray<byte> Achievement,
    ImmutableArray<byte> Received,
    ImmutableArray<byte> Progress,
    string Freshness,
    string RefreshStatus,
    string Error);
