using System;
using System.Diagnostics;
using System.IO;

/// <summary>Starts the Player as a user does, feeds it commands on standard input and returns what it printed.</summary>
public sealed class PlayerRun : IDisposable
{
    public readonly string UserFolder = Path.Combine(Path.GetTempPath(), "xiaworld-test-" + Guid.NewGuid().ToString("N"));

    public string Output { get; private set; }
    public int ExitCode { get; private set; }

    public PlayerRun Run(string launcher, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        start.ArgumentList.Add(typeof(Player.Program).Assembly.Location);
        if (launcher != null)
            start.ArgumentList.Add(launcher);
        start.Environment["XIAWORLD_USER"] = UserFolder;
        using (Process p = Process.Start(start))
        {
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            foreach (string c in commands)
                p.StandardInput.WriteLine(c);
            p.StandardInput.Close();
            if (!p.WaitForExit(120000))
            {
                p.Kill(true);
                throw new TimeoutException("the Player did not quit:\n" + output.Result + err.Result);
            }
            Output = output.Result;
            ExitCode = p.ExitCode;
        }
        return this;
    }

    public void Dispose()
    {
        if (Directory.Exists(UserFolder))
            Directory.Delete(UserFolder, true);
    }
}
