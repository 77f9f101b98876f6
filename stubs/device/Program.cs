// Stand-in for the Android phone: starts the app as Android does (MainApplication, then MainActivity and its
// life cycle), then reads typed commands (standard input, or a file) and prints the screen after each.
using StandIn;

var arguments = args.ToList();
var wipe = arguments.Remove("--wipe");
DeviceHost.DataDirectory = Path.GetFullPath(Environment.GetEnvironmentVariable("OBTAVIA_DEVICE_DATA") ?? ".device");
if (wipe && Directory.Exists(DeviceHost.DataDirectory))
    Directory.Delete(DeviceHost.DataDirectory, true);
var input = arguments.Count > 0 ? new StreamReader(arguments[0]) : Console.In;

var phone = new Phone();
var user = new Thread(() =>
{
    phone.Run(phone.Boot);
    Console.WriteLine(phone.Screen());
    while (input.ReadLine() is { } line)
    {
        if (string.IsNullOrWhiteSpace(line) || line.StartsWith('#'))
            continue;
        Console.WriteLine($"> {line}");
        if (line.Trim() == "quit")
            break;
        Console.WriteLine(phone.Do(line.Trim()));
    }
    DeviceHost.Loop.Quit();
});
user.Start();
DeviceHost.Loop.Run();
return DeviceHost.Loop.Crash is null ? 0 : 1;
