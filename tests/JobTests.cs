using System.Diagnostics;
using Xunit;

// The hook reads the entry program's config under Mono, so each job runs through the example host as a mono process.
public class JobTests
{
    /// <summary>
    /// Goes up four levels from the test output folder to the repository root.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    static readonly string HostDir = Path.Combine(Root, "examples/Host/bin/Debug/net48");

    static Process Mono(string exe, params string[] args) => Start("mono", args.Prepend(exe));

    static Process Start(string file, IEnumerable<string> args)
    {
        // Relative names such as license.xlf, "TS Cache" and Host.exe in HostClosingBoxes resolve
        // against the host folder.
        var start = new ProcessStartInfo(file) { RedirectStandardOutput = true, WorkingDirectory = HostDir };
        foreach (var arg in args) start.ArgumentList.Add(arg);
        // Lets Mono map Windows-style paths, which the host and the settings check use.
        start.Environment["MONO_IOMAP"] = "all";
        // Without a display, direct runs cannot open windows on the desktop; xvfb-run sets its
        // own.
        start.Environment.Remove("DISPLAY");
        return Process.Start(start)!;
    }

    static string[] Host(params string[] args) => Output(Mono(Path.Combine(HostDir, "Host.exe"), args));

    // Runs the host under Xvfb and presses Return each second, which closes each message box the hook shows.
    static string[] HostClosingBoxes(params string[] args) => Output(Start("xvfb-run", new[] { "-a", "bash", "-c",
        "mono Host.exe \"$@\" & while kill -0 $! 2>/dev/null; do sleep 1; xdotool key Return; done", "-" }.Concat(args)));

    static string[] Output(Process process)
    {
        using var host = process;
        // Reading to the end before waiting keeps a full output pipe from stalling the child.
        string output = host.StandardOutput.ReadToEnd();
        // A hung child fails the test after 60 seconds instead of blocking it.
        Assert.True(host.WaitForExit(60000));
        return output.Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }

    // Runs the host with the data service's replacement started on a file of three users (one inactive) and two vendor codes.
    static string[] HostWithDataService(params string[] args)
    {
        string data = Path.GetTempFileName();
        File.WriteAllText(data, """
            <Data>
              <User Login="ann" Password="a1" Active="true"/>
              <User Login="bob" Password="b2" Active="true"/>
              <User Login="cid" Password="c3" Active="false"/>
              <VendorCode ProductID="10" Description="Widget" Code="W-1"/>
              <VendorCode ProductID="20" Description="Gadget" Code="G-2"/>
            </Data>
            """);
        using var service = Mono(Path.Combine(Root, "stubs/ThinDataService/bin/Debug/net48/ThinDataService.exe"),
            "net.tcp://localhost:8523/ThinDataService", data);
        try
        {
            // The host starts only once the service reports it is listening, so it never connects
            // too early.
            Assert.StartsWith("ThinDataService listening", service.StandardOutput.ReadLine());
            return Host(args);
        }
        finally
        {
            // Kill in finally so the service never outlives the test, even when an assertion
            // fails.
            service.Kill();
            File.Delete(data);
        }
    }

    [Fact]
    public void GetVendorInfo_PrintsVendorXml()
    {
        Assert.Equal(new[] { "<Vendor><Graphic>WARP</Graphic></Vendor>" }, Host("GetVendorInfo", ""));
    }

    [Fact]
    public void GetVendorID_PrintsTrimmedLicenseText()
    {
        string license = Path.Combine(HostDir, "license.xlf");
        File.WriteAllText(license, "  IMS-4711\r\n");
        try { Assert.Equal(new[] { "IMS-4711" }, Host("GetVendorID")); }
        finally { File.Delete(license); }
    }

    [Fact]
    public void SetDataPath_CreatesFolderAndSavesSetting()
    {
        string folder = Path.Combine(HostDir, "TS Cache");
        // Removing the folder first makes the test prove the job creates it.
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        Assert.Equal(new[] { "True" }, Host("SetDataPath"));
        Assert.True(Directory.Exists(Path.Combine(folder, "Data")));
        string settings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            ".mono/registry/CurrentUser/software/vb and vba program settings/warpengine/warpenginesettings/values.xml");
        Assert.Contains(HostDir + @"\TS Cache\Data\", File.ReadAllText(settings));
    }

    [Theory]
    [InlineData("VendorConfig")]
    [InlineData("VendorConfigUpdate")]
    public void SyncJobs_HandEachActiveUserOnce(string job)
    {
        // cid is inactive, so only ann and bob are synced.
        Assert.Equal(new[] { "SyncUsers: ann", "SyncUsers: bob", "True" }, HostWithDataService(job, "PW"));
    }

    [Theory]
    [InlineData("VendorConfig")]
    [InlineData("VendorConfigUpdate")]
    [InlineData("PostUpdate")]
    public void DataJobs_WithTheDataServiceDown_ReportFailure(string job)
    {
        // Each failure shows a message box, which HostClosingBoxes dismisses so the job can
        // return.
        Assert.Equal(new[] { "False" }, HostClosingBoxes(job, "PW"));
    }

    [Fact]
    public void PostUpdate_HandsEveryVendorCode()
    {
        Assert.Equal(new[] { "SetAllVendorDefinedCodes: 10 Widget W-1", "SetAllVendorDefinedCodes: 20 Gadget G-2", "True" },
            HostWithDataService("PostUpdate", "PW"));
    }
}
