/*
 * Tests of the version file read at start. The shipped file declares the Android store build with
 * purchases and lets the game run. A file from another version, or one that repeats a key, makes
 * the game quit.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class VersionCheckTests : GameTest
{
    [Fact]
    public void ShippedVersionFileIsTheAndroidStoreBuildWithPurchases()
    {
        PlatformChecker.PlatformData data = PlatformChecker.GetData();

        Assert.Equal(DeploymentPlatform.Android, data.deploymentPlatform);
        Assert.True(data.iapEnabled);
        // The version file format the game expects.
        Assert.Equal("2", data.versionFileVersion);
        Assert.False(host.QuitRequested);
    }

    [Fact]
    public void VersionFileOfAnotherVersionQuitsAndEndsTheLoop()
    {
        // Resources are read from the test's data folder, so the version file written there
        // replaces the shipped one.
        Resources.root = dataPath;
        File.WriteAllText(Path.Combine(dataPath, "version.txt"),
            "VersionFileVersion=1&SVNVersion=1&UnityVersion=4&BundleVersion=1&Platform=Android&IAPEnabled=True");

        PlatformChecker.GetData();

        Assert.True(host.QuitRequested);
        // Once a quit has been requested, the host runs no further commands.
        Assert.False(host.Execute("wait 1"));
    }

    [Fact]
    public void VersionFileWithARepeatedKeyQuitsAndEndsTheLoop()
    {
        Resources.root = dataPath;
        File.WriteAllText(Path.Combine(dataPath, "version.txt"),
            "VersionFileVersion=2&SVNVersion=1&UnityVersion=4&BundleVersion=1&Platform=Android&IAPEnabled=True&Platform=Android");

        PlatformChecker.GetData();

        // The repeated key makes the whole file malformed.
        Assert.Contains("Error: Url encoded data malformed @ Platform=Android", log);
        Assert.True(host.QuitRequested);
    }
}
