/*
 * Console tool that prints every text and the Mogpendium catalogue a data folder gives in one
 * language. Print runs each read in its own try, so a failing reader is written to standard error
 * and the rest still run. The shared failed flag then sets the exit code to 1, and a wrong
 * argument count gives 2.
 */
using PandaFarmer.ClientData;

// Reads every text and the event catalogue from a data folder: ReadClientData <data folder> <language key>
if (args.Length != 2)
{
    Console.Error.WriteLine("usage: ReadClientData <data folder> <language key>");
    return 2;
}

var (sqpack, language) = (args[0], args[1]);
var failed = false;

void Print(string name, Func<string> read)
{
    try
    {
        Console.WriteLine($"{name}: {read()}");
    }
    catch (Exception error)
    {
        failed = true;
        Console.Error.WriteLine($"{name}: {error.Message}");
    }
}

Print("Inn", () => InnTextReader.Read(sqpack, language));
foreach (var row in new uint[] { 386, 387, 390, 391, 407, 408 })
    Print($"Merchant {row}", () => MerchantTextReader.Read(sqpack, language, row));
Print("Ritual phrase", () => MerchantTextReader.ReadRitualPhrase(sqpack, language));
foreach (var row in new uint[] { 272, 273 })
    Print($"Rokkon {row}", () => RokkonTextReader.Read(sqpack, language, row));
Print("Eastern Bow command", () => RokkonTextReader.ReadEasternBowCommand(sqpack, language));
// Notebooks come back as a key-to-title map, so each entry is put on its own line under the one
// label.
Print("Notebooks", () => string.Concat(NotebookReader.Read(sqpack, language)
    .Select(notebook => $"{Environment.NewLine}{notebook.Key} {notebook.Value}")));
Print("Mogpendium", () => MogpendiumReader.Read(sqpack, language));
return failed ? 1 : 0;
