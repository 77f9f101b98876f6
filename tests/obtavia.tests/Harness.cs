using System.Diagnostics;
using System.Net.Sockets;
using System.Text;

namespace obtavia.tests;

/// <summary>
/// The portal stand-in on a free port of 127.0.0.1 with its own data, and phones (the device stand-in running the
/// app from MainApplication) started against it.
/// </summary>
public sealed class Portal : IDisposable
{
    public static readonly string Root = findRoot(AppContext.BaseDirectory);
#if DEBUG
    public const string Configuration = "Debug";
#else
    public const string Configuration = "Release";
#endif

    readonly StringBuilder log = new();
    readonly string members;
    Process process = null!;

    public Portal(string? oldestSupportedVersion = null)
    {
        members = Path.Combine(Root, "stubs/portal/members.json");
        if (oldestSupportedVersion is not null)
        {
            var changed = Path.Combine(Folder, "members.json");
            File.WriteAllText(changed, File.ReadAllText(members).Replace("\"1.0.0\"", $"\"{oldestSupportedVersion}\""));
            members = changed;
        }
        using var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        Url = $"http://127.0.0.1:{((System.Net.IPEndPoint)listener.LocalEndpoint).Port}/";
        listener.Stop();
        Start();
    }

    public string Folder { get; } = Directory.CreateTempSubdirectory("obtavia-tests").FullName;

    public string Url { get; }

    public string Log
    {
        get { lock (log) return log.ToString(); }
    }

    /// <summary>Waits (at most 10 s) until the portal has logged a line holding the text; fails with the whole log if not.</summary>
    public void Logged(string text)
    {
        for (var until = DateTime.UtcNow.AddSeconds(10); !Log.Contains(text) && DateTime.UtcNow < until;)
            Thread.Sleep(50);
        if (!Log.Contains(text))
            Assert.Fail($"The portal did not log \"{text}\". Its log:\n{Log}");
    }

    /// <summary>Starts the portal; after Stop, a new one has none of the old sessions.</summary>
    public void Start()
    {
        process = dotnet($"stubs/portal/bin/{Configuration}/net10.0/portal.dll", $"--urls {Url} --members={members} --tokens={Folder}/tokens.json");
        process.OutputDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        using var http = new HttpClient();
        for (var tries = 0; ; tries++)
        {
            try
            {
                http.GetAsync(Url + "default/login").Result.EnsureSuccessStatusCode();
                return;
            }
            catch (Exception) when (tries < 100)
            {
                Thread.Sleep(200);
            }
        }
    }

    public void Stop()
    {
        process.Kill();
        process.WaitForExit();
    }

    /// <summary>Starts a phone whose storage is the named folder, so a later start of the same name finds it.</summary>
    public Phone Phone(string name = "phone", string configuration = Configuration) =>
        new(dotnet($"stubs/device/bin/{configuration}/net10.0/device.dll", "", new()
        {
            ["OBTAVIA_BASE_URI"] = Url,
            ["OBTAVIA_DEVICE_DATA"] = Path.Combine(Folder, name),
        }));

    public static Process dotnet(string program, string arguments, Dictionary<string, string>? environment = null)
    {
        var start = new ProcessStartInfo("dotnet", $"{program} {arguments}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = Root,
        };
        foreach (var (key, value) in environment ?? new())
            start.Environment[key] = value;
        return Process.Start(start)!;
    }

    public void Dispose()
    {
        Stop();
        Directory.Delete(Folder, true);
    }

    static string findRoot(string folder) => File.Exists(Path.Combine(folder, "obtavia.sln")) ? folder : findRoot(Path.GetDirectoryName(folder)!);
}

/// <summary>The device stand-in: each command returns the screen printed after it.</summary>
public sealed class Phone : IDisposable
{
    readonly Process process;

    public Phone(Process process)
    {
        this.process = process;
        Screen = read();
    }

    /// <summary>The screen after the last command (or after start).</summary>
    public string Screen { get; private set; }

    /// <summary>Runs a command; one that answers a prompt first checks that the prompt is on screen.</summary>
    public string Do(string command)
    {
        if (command.Split(' ')[0] switch { "permission" => "permission: ", "answer" => "alert: ", "finger" => "finger: ", _ => null } is { } prompt)
            Assert.Contains(prompt, Screen);
        process.StandardInput.WriteLine(command);
        return Screen = read();
    }

    /// <summary>Runs each command and returns the last screen.</summary>
    public string Do(params string[] commands)
    {
        foreach (var command in commands)
            Do(command);
        return Screen;
    }

    public string SignIn(string email = "maria@example.org", string password = "Summer-2026") =>
        Do("tap Log In", $"submit email={email} password={password}");

    string read()
    {
        var screen = new StringBuilder();
        while (process.StandardOutput.ReadLine() is { Length: > 0 } line)
            screen.AppendLine(line);
        Assert.DoesNotContain("app crashed", screen.ToString());
        return screen.ToString();
    }

    public void Dispose()
    {
        process.StandardInput.WriteLine("quit");
        if (!process.WaitForExit(10000))
            process.Kill();
    }
}
