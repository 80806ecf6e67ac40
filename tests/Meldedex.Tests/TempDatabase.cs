using Meldedex.DataAccess;

namespace Meldedex.Tests;

/// <summary>
/// Points DbContext.Instance at a LiteDB file in a fresh temporary folder for one test.
/// </summary>
public sealed class TempDatabase : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("meldedex-tests").FullName;

    public TempDatabase()
    {
        DbContext.Instance = new DbContext($"Filename={Path.Combine(_folder, "test.db")}; Connection=Shared", DatabaseType.LiteDb);
        Selector = new DbSelector(DbContext.Instance);
    }

    public DbSelector Selector { get; }

    public void Dispose()
    {
        DbContext.Instance = null;
        Directory.Delete(_folder, true);
    }
}
