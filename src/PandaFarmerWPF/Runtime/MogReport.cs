/*
 * Immutable records for a report: MogReport pairs raw state, a catalog schema string and an error
 * string with a list of MogObjective entries.
 */
using System.Collections.Immutable;

namespace PandaFarmerWPF.Runtime;

/// <summary>
/// Progress, Complete and RewardReceived are nullable, so an unknown value stays distinct from zero
/// or false; Description defaults to an empty string.
/// </summary>
internal sealed record MogObjective(int SeasonId,string Event,string Category,int PoolId,int Week,int Alternative,int ContentId,int TypeId,string Activity,ImmutableArray<MogTarget> Targets,string RequirementTemplate,int Score0,ImmutableArray<int> Scores,int? Progress,bool Repeatable,bool? Complete,bool? RewardReceived,string Availability,int FlagIndex,ImmutableArray<int> Rewards,uint RewardItemId,string RewardItem,int BonusReward,uint BonusItemId,string BonusItem,string CompletionGroup,string Description="");
internal sealed record MogReport(MogRaw State,string CatalogSchema,string Error,ImmutableArray<MogObjective> Objectives);
