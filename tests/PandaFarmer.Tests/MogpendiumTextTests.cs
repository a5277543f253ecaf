/*
 * Tests MogpendiumText rendering of conditional, switch, number and sheet macros, using a stub
 * sheet lookup and fixed name-to-value bindings. It also checks the markers written for macros it
 * cannot resolve, for unclosed text and for endless sheet recursion.
 */
using PandaFarmer.ClientData;

namespace PandaFarmer.Tests;

public class MogpendiumTextTests
{
    private static string Render(string text, Func<string, uint, int, string>? sheet = null, params (string Name, string Value)[] parameters) =>
        new MogpendiumText(sheet ?? ((_, _, _) => ""), parameters.ToDictionary(p => p.Name, p => p.Value)).Render(text);

    [Fact]
    public void ChoosesBranchesAndCases()
    {
        Assert.Equal("many", Render("<if([lnum1>=2],many,one)>", null, ("lnum1", "2")));
        Assert.Equal("one", Render("<if([lnum1>=2],many,one)>", null, ("lnum1", "1")));
        Assert.Equal("b", Render("<switch(lnum1,a,b)>", null, ("lnum1", "2")));
        Assert.Equal("[unresolved switch]", Render("<switch(lnum1,a,b)>", null, ("lnum1", "3")));
    }

    /// <summary>
    /// The sheet macro's argument after row and column gives the sheet text its first binding, so
    /// lnum1 renders as 9. The outer lnum2 is not passed on, so it renders as its own name.
    /// </summary>
    [Fact]
    public void SheetTextSeesOnlyItsOwnBindings() =>
        Assert.Equal("9/lnum2", Render("<sheet(Addon,1,0,lnum2)>", (_, _, _) => "<num(lnum1)>/<num(lnum2)>", ("lnum1", "7"), ("lnum2", "9")));

    [Fact]
    public void KeepsWhatItCannotRender()
    {
        Assert.Equal("[unresolved:shout(1)]", Render("<shout(1)>"));
        // Text that ends inside an unclosed macro is expected back unchanged.
        Assert.Equal("a <if([lnum1>1],b", Render("a <if([lnum1>1],b"));
        Assert.Equal("[text recursion limit]", Render("<sheet(Addon,lnum1,lnum2)>",
            (_, _, _) => "<sheet(Addon,lnum1,lnum2)>", ("lnum1", "1"), ("lnum2", "0")));
    }
}
