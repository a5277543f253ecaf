/*
 * Tests the merchant and Rokkon conversation readers against the shared stub folder and against
 * changed copies of it. Each copy comes from StubData.Variant, which copies the whole folder to a
 * new temporary directory and then rewrites or deletes one file. Good data must give the expected
 * label, phrase or command. Changed identities, types, texts or languages must give
 * InvalidDataException, and a row outside a reader's set must give ArgumentOutOfRangeException.
 */
using PandaFarmer.ClientData;
using static PandaFarmer.Tests.StubData;

namespace PandaFarmer.Tests;

public class ConversationReaderTests
{
    private const string Talk = "ContentTalk.English.tsv";
    private const string Phrase = "InstanceContentTextData.English.tsv";
    private const string Emote = "Emote.English.tsv";

    [Fact]
    public void ReadsTheMerchantLabelAndPhrase()
    {
        Assert.Equal("Browse the wares", MerchantTextReader.Read(Sqpack, "Eng", 386));
        Assert.Equal("By coin and candle, open the way!", MerchantTextReader.ReadRitualPhrase(Sqpack, "Eng"));
    }

    [Fact]
    public void ReadsTheRokkonLabelsAndCommand()
    {
        Assert.Equal("Ask about the eastern shrine", RokkonTextReader.Read(Sqpack, "Eng", 272));
        Assert.Equal("Ask about the sunken bell", RokkonTextReader.Read(Sqpack, "Eng", 273));
        Assert.Equal("/easternbow", RokkonTextReader.ReadEasternBowCommand(Sqpack, "Eng"));
    }

    /// <summary>ContentTalk variants that both conversation readers refuse.</summary>
    public static TheoryData<string> UntrustedTalk => new()
    {
        Variant((Talk, Edit(Talk, "386\t4", "386\t1").Replace("272\t4", "272\t1"))),
        Variant((Talk, Edit(Talk, "Browse the wares", " ").Replace("Ask about the eastern shrine", ""))),
        Variant((Talk, Edit(Talk, "UInt8:4", "UInt16:4"))),
        Variant((Talk, null), ("ContentTalk.tsv", File.ReadAllText(Path.Combine(Sqpack, Talk)))),
    };

    /// <summary>
    /// Both readers must throw for each variant: rows 386 and 272 with the value after the row id
    /// changed from 4 to 1, the labels made blank or empty, the column typed UInt16 instead of
    /// UInt8, and the English file deleted with a language-less copy left in its place.
    /// </summary>
    [Theory]
    [MemberData(nameof(UntrustedTalk))]
    public void ConversationReadersRefuseAnUntrustedRow(string sqpack)
    {
        Assert.Throws<InvalidDataException>(() => MerchantTextReader.Read(sqpack, "Eng", 386));
        Assert.Throws<InvalidDataException>(() => RokkonTextReader.Read(sqpack, "Eng", 272));
    }

    [Fact]
    public void ConversationReadersRefuseRowsOutsideTheirSets()
    {
        // Rows 388 and 274 exist nowhere in the readers' sets, so the call is expected to fail on
        // the row number itself.
        Assert.Throws<ArgumentOutOfRangeException>(() => MerchantTextReader.Read(Sqpack, "Eng", 388));
        Assert.Throws<ArgumentOutOfRangeException>(() => RokkonTextReader.Read(Sqpack, "Eng", 274));
    }

    [Fact]
    public void PhraseMustBeOneLineWithoutASlash()
    {
        // The first edit adds leading spaces and a slash, and the second replaces a space with a
        // <br> macro so the phrase would span two lines.
        Assert.Throws<InvalidDataException>(() => MerchantTextReader.ReadRitualPhrase(
            Variant((Phrase, Edit(Phrase, "By coin", "  /By coin"))), "Eng"));
        Assert.Throws<InvalidDataException>(() => MerchantTextReader.ReadRitualPhrase(
            Variant((Phrase, Edit(Phrase, "candle, ", "candle,<br>"))), "Eng"));
    }

    [Fact]
    public void CommandMustKeepItsIdentityAndBeOneToken()
    {
        // Changing either number in the Emote row, or splitting the text command with a space,
        // must make the command unreadable.
        Assert.Throws<InvalidDataException>(() => RokkonTextReader.ReadEasternBowCommand(
            Variant((Emote, Edit(Emote, "\t555\t", "\t556\t"))), "Eng"));
        Assert.Throws<InvalidDataException>(() => RokkonTextReader.ReadEasternBowCommand(
            Variant((Emote, Edit(Emote, "\t68016\t", "\t68017\t"))), "Eng"));
        Assert.Throws<InvalidDataException>(() => RokkonTextReader.ReadEasternBowCommand(
            Variant(("TextCommand.English.tsv", Edit("TextCommand.English.tsv", "/easternbow", "/eastern bow"))), "Eng"));
    }
}
