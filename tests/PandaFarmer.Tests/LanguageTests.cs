/*
 * Checks that every public reader throws NotSupportedException for a language key other than the
 * accepted form, which the other tests write as "Eng". The keys tried here differ from it in case,
 * length or wording, and one is empty.
 */
using PandaFarmer.ClientData;
using static PandaFarmer.Tests.StubData;

namespace PandaFarmer.Tests;

public class LanguageTests
{
    /// <summary>
    /// The arms return different types, so the last arm's cast to object gives the switch a common
    /// type and lets Assert.Throws take it as a Func&lt;object&gt;.
    /// </summary>
    [Theory]
    [InlineData("inn")]
    [InlineData("merchant")]
    [InlineData("phrase")]
    [InlineData("rokkon")]
    [InlineData("command")]
    [InlineData("notebooks")]
    [InlineData("mogpendium")]
    public void EveryReaderRefusesAnUnknownLanguageKey(string reader) =>
        Assert.Throws<NotSupportedException>(() => reader switch
        {
            "inn" => InnTextReader.Read(Sqpack, "eng"),
            "merchant" => MerchantTextReader.Read(Sqpack, "English", 386),
            "phrase" => MerchantTextReader.ReadRitualPhrase(Sqpack, "en"),
            "rokkon" => RokkonTextReader.Read(Sqpack, "ENG", 272),
            "command" => RokkonTextReader.ReadEasternBowCommand(Sqpack, "Chinese"),
            "notebooks" => NotebookReader.Read(Sqpack, "Kor").Count,
            _ => (object)MogpendiumReader.Read(Sqpack, ""),
        });
}
