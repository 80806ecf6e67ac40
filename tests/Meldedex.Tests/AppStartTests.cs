using System.Text.RegularExpressions;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.BreatheTest;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.Services.Results;
using Meldedex.Sdk;

namespace Meldedex.Tests;

public class AppStartTests
{
    private static readonly string AppFolder = Path.Combine(FindRepositoryRoot(), "001_MeldedexAppWPF", "src");

    private static string FindRepositoryRoot()
    {
        var folder = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test output folder to the folder holding Meldedex.slnx; if none
        // exists, Parent becomes null and the next check throws.
        while (!File.Exists(Path.Combine(folder.FullName, "Meldedex.slnx")))
        {
            folder = folder.Parent!;
        }
        return folder.FullName;
    }

    /// <summary>
    /// Build output under obj and bin is skipped; separators are needed on both sides, so a folder
    /// such as objects is still searched.
    /// </summary>
    private static IEnumerable<string> AppFiles(string pattern)
        => Directory.EnumerateFiles(AppFolder, pattern, SearchOption.AllDirectories).Where(f => !f.Contains($"{Path.DirectorySeparatorChar}obj{Path.DirectorySeparatorChar}") && !f.Contains($"{Path.DirectorySeparatorChar}bin{Path.DirectorySeparatorChar}"));

    private static HashSet<string> Keys(string xaml) => Regex.Matches(xaml, "x:Key=\"([^\"]+)\"").Select(m => m.Groups[1].Value).ToHashSet();

    [Fact]
    public void EveryStaticResourceAndNavigatedPageExists()
    {
        var appKeys = Keys(File.ReadAllText(Path.Combine(AppFolder, "App.xaml")));
        var missing = new List<string>();
        foreach (var file in AppFiles("*.xaml"))
        {
            var xaml = File.ReadAllText(file);
            var known = Keys(xaml);
            // A key defined only in some other XAML file is still reported, since only the file's
            // own keys and App.xaml's are counted.
            missing.AddRange(Regex.Matches(xaml, @"\{StaticResource ([^}\s]+)\}").Select(m => m.Groups[1].Value)
                .Where(key => !appKeys.Contains(key) && !known.Contains(key))
                .Select(key => $"{Path.GetFileName(file)}: {key}"));
        }

        var code = string.Join("\n", AppFiles("*.cs").Select(File.ReadAllText));
        var viewPageTypes = File.ReadAllText(Path.Combine(AppFolder, "Services", "Navigation", "ViewPageTypes.cs"));
        var pages = Regex.Matches(code, @"GoTo\(""(\w+)""\)|GoTo\(nameof\((\w+)\)\)|nameof\((\w+Page)\)|\? ""(\w+(?:Page|View))"" : ""(\w+(?:Page|View))""")
            .Concat(Regex.Matches(viewPageTypes, @"const string \w+ = ""(\w+)"";"))
            .SelectMany(m => m.Groups.Cast<Group>().Skip(1).Where(g => g.Success).Select(g => g.Value))
            .Distinct().ToList();
        // These asserts check that the patterns still match; if they didn't, pages would be empty
        // and the file check would pass without testing anything.
        Assert.Contains("PastResultsPage", pages);
        Assert.Contains("PreparingTestResultView", pages);
        missing.AddRange(pages.Where(page => !File.Exists(Path.Combine(AppFolder, "Views", page + ".xaml"))).Select(page => $"page {page}"));

        Assert.Empty(missing);
    }

    [Fact]
    public void ServicesOfTheScreensAreJoined()
    {
        using var app = new AppHarness();
        app.StandIn.Device.SetCredits(2);
        var breathTests = new BreathTestService(new QualityControlService(), MeldedexService.sdk!, MeldedexService.Db);

        breathTests.SaveBreathTestInDb(27, TestType.TenSecond);

        var result = Assert.Single(new ResultsService(MeldedexService.Db).GetPastResults());
        Assert.Equal(27, result.Score);
        Assert.Equal("SN-STANDIN-01", result.SerialNumber);
    }
}
