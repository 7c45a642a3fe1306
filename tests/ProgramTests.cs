using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The tests share the windir variable and the display, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProgramTests
{
    /// <summary>
    /// Starts a program of the build, from the test's own folder where its assemblies lie beside it.
    /// </summary>
    private static Process StartMono(string exe, string folder)
    {
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\"");
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.WorkingDirectory = folder;
        return Process.Start(info);
    }

    /// <summary>
    /// Whether the program ends in time; one that does not is ended, so no test waits on it.
    /// </summary>
    private static bool EndsWithin(Process program, int milliseconds)
    {
        bool ended = program.WaitForExit(milliseconds);
        if (!ended)
            program.Kill();
        return ended;
    }

    [Fact]
    public void NoticeWaitsForOk()
    {
        using (Process notice = StartMono("voidedWarranty.exe", Path.GetTempPath()))
        {
            Assert.False(EndsWithin(notice, 4000));
        }
    }

    /// <summary>
    /// An installation folder with the stand-in utilities, less those named, and Config files.
    /// </summary>
    private static string LayOutInstallation(params string[] missing)
    {
        string stubs = Path.Combine(TestFolder.RepositoryRoot, "stubs", "install", "utilities");
        string folder = TestFolder.Create();
        Directory.CreateDirectory(Path.Combine(folder, "utilities"));
        foreach (string tool in Directory.GetFiles(stubs).Where(t => !missing.Contains(Path.GetFileName(t))))
            File.Copy(tool, Path.Combine(folder, "utilities", Path.GetFileName(tool)));
        Directory.CreateDirectory(Path.Combine(folder, "Config", "sql"));
        Directory.CreateDirectory(Path.Combine(folder, "Config", "Lists"));
        foreach (string file in new[] { "sql/find shipment.txt", "Lists/codes.txt", "read.js", "writeback.js", "writeback-void.js" })
            File.WriteAllText(Path.Combine(folder, "Config", file), "x");
        return folder;
    }

    private const string EditorLine = "scite.exe -open:config\\sql\\find shipment.txt -open:config\\lists\\codes.txt"
        + " -open:config\\writeback-void.js -open:config\\writeback.js -open:config\\read.js";

    [Fact]
    public void LauncherStartsUtilitiesThenEditorOnConfigFiles()
    {
        using (Process launcher = StartMono("ZBConnect.exe", LayOutInstallation()))
        {
            Assert.True(EndsWithin(launcher, 15000));
            string[] lines = launcher.StandardOutput.ReadToEnd().Split('\n').Where(l => l != "").ToArray();
            Assert.Equal(new[] { "xsdviewer.hta", "zbconnect.hta" }, lines.Take(2).OrderBy(l => l));
            Assert.Equal(EditorLine, lines[2]);
        }
    }

    [Fact]
    public void LauncherShowsErrorBoxAndGoesOnAfterOk()
    {
        using (Process launcher = StartMono("ZBConnect.exe", LayOutInstallation("xsdviewer.hta")))
        {
            Assert.Equal("zbconnect.hta", launcher.StandardOutput.ReadLine());
            Assert.False(launcher.WaitForExit(4000));
            Process.Start("xdotool", "key Return").WaitForExit();
            Assert.True(EndsWithin(launcher, 15000));
            Assert.Equal(EditorLine, launcher.StandardOutput.ReadLine());
        }
    }
}
