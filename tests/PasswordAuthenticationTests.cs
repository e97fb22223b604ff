using System.Diagnostics;
using Xunit;

public class PasswordAuthenticationTests
{
    static Process start(string command, string arguments)
    {
        return Process.Start(new ProcessStartInfo(command, arguments) { WorkingDirectory = "../../../..", RedirectStandardInput = true, RedirectStandardOutput = true });
    }

    // Runs the realm stand-in and the program in a terminal fed with keys; returns what each printed.
    static (string program, string realm) run(string mechanisms, string keys)
    {
        Process realm = start("dotnet", "run --project stubs/Realm -- 9123 admin secret");
        // Waits for the realm's first line so the listener is up before the program connects.
        realm.StandardOutput.ReadLine();
        Process program = start("script", "-qec \"dotnet run --project src -- nsp://localhost:9123 admin " + mechanisms + "\" /dev/null");
        program.StandardInput.Write(keys);
        string output = program.StandardOutput.ReadToEnd();
        // Kills the whole tree, since dotnet run starts the realm as a child and the realm loops
        // forever.
        realm.Kill(true);
        return (output, realm.StandardOutput.ReadToEnd());
    }

    [Fact]
    public void SignsInAndClosesOnEnter()
    {
        var (program, realm) = run("cram-md5,plain", "secret\r\r");
        Assert.Contains("Session and realm node initialised. Press <Enter> to close", program);
        Assert.Contains("Exiting the application", program);
        Assert.Contains("admin signed in with CRAM_MD5", realm);
        // Backspace erases the x, so the password typed is still secret, and CRAM_MD5 again comes
        // first.
        Assert.Contains("admin signed in with CRAM_MD5", run("'cram-md5, plain'", "secrx\bet\r\r").realm);
    }

    [Fact]
    public void StopsOnUnknownMechanism()
    {
        Assert.Contains("Unknown mechanism: sha", run("sha", "").program);
    }
}
