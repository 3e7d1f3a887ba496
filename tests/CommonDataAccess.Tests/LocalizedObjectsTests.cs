using System;
using System.Data.SqlClient;
using System.IO;
using Obvifen.PRIVAVEX.Stubs;
using Xunit;

namespace Obvifen.PRIVAVEX.DataAccess.Tests;

/// <summary>
/// LocalizedObjects against the SQL Server stand-in.
/// </summary>
public class LocalizedObjectsTests
{
    /// <summary>
    /// A failed load reaches the caller; a later call loads the rows.
    /// </summary>
    [Fact]
    public void InstanceLoadsAfterAFailedLoad()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        SqlServer.Start(14331, folder);
        Environment.SetEnvironmentVariable("PRIVAVEX_CONNECTION", "Data Source=127.0.0.1,14331");
        Assert.Throws<SqlException>(() => LocalizedObjects.Instance);

        File.WriteAllText(Path.Combine(folder, "LoyaltyHQ.GetLocalizedObjectListAll.txt"), "Name:nvarchar\tLocalizableFl:bit\nStore\t1\nMember\t0\n");
        Assert.True(LocalizedObjects.Instance.IsObjectLocalizable("Store"));
        Assert.False(LocalizedObjects.Instance.IsObjectLocalizable("Member"));
        Assert.False(LocalizedObjects.Instance.IsObjectLocalizable("Unknown"));
    }
}
