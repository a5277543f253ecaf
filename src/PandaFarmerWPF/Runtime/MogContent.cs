/*
 * Immutable record pairing a content entry's identifiers and text with its target, score and
 * reward lists; Description may be omitted.
 */
using System.Collections.Immutable;

namespace PandaFarmerWPF.Runtime;

internal sealed record MogContent(
    int Id,
    int TypeId,
    string Activity,
    string RequirementTemplate,
    ImmutableArray<MogTarget> Targets,
    int Score0,
    ImmutableArray<int> Scores,
    ImmutableArray<int> Rewards,
    string Description = "");
