// PhoneHost stands in for the phone. On a phone, MAUI calls MauiProgram.CreateMauiApp(), asks the
// app for its window, draws its pages and passes the user's touches. Nothing draws MAUI here, so
// this console program does that part and no more: it installs stand-ins for what the phone's OS
// gives MAUI Essentials (kept in a data folder, so a second start finds the signed-in user), runs
// one UI thread, starts the app, prints its screen as text and turns typed commands into touches
// and OS events. Commands come from the terminal or from a piped file; `help` lists them.
//
//   dotnet run --project stubs/PhoneHost -- --data /tmp/phone [--settle MS] [--culture fr-FR]
//                                           [--version 1.26.12 --build 126120] [--package-dir DIR]
using System.Text;
using PhoneHost;

Console.OutputEncoding = Encoding.UTF8;
var options = new PhoneOptions();
string dataDir = null;
var settle = 300;
for (var i = 0; i < args.Length; i++)
{
    string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value");
    switch (args[i])
    {
        case "--data": dataDir = Next(); break;
        case "--settle": settle = int.Parse(Next()); break;
        case "--culture": options.Culture = Next(); break;
        case "--version": options.AppVersion = Next(); break;
        case "--build": options.AppBuild = Next(); break;
        case "--package-dir": options.PackageDirs.Add(Path.GetFullPath(Next())); break;
        case "-h" or "--help":
            Console.WriteLine("dotnet run --project stubs/PhoneHost -- --data DIR [--settle MS] [--culture fr-FR] [--version V --build B] [--package-dir DIR]");
            Console.WriteLine(Commands.Help);
            return 0;
        default:
            Console.Error.WriteLine($"unknown argument {args[i]}");
            return 2;
    }
}
dataDir ??= Path.Combine(Path.GetTempPath(), "velveno-phone");
var scripted = Console.IsInputRedirected;

var news = new List<string>();
void AddNews(string s)
{
    lock (news)
        news.Add(s);
}
void PrintNews()
{
    lock (news)
    {
        foreach (var n in news)
            Console.WriteLine(n);
        news.Clear();
    }
}

Phone phone;
Console.WriteLine($"phone host: data in {Path.GetFullPath(dataDir)}");
try
{
    phone = Phone.Start(() =>
    {
        // Notes and errors of the startup itself are printed too.
        Essentials.Current.Noted += n => AddNews("  [phone] " + n);
        return AppEntry.CreateMauiApp();
    }, dataDir, options);
}
catch (Exception e)
{
    Console.WriteLine("The app failed to start:");
    Console.WriteLine(Commands.Describe(e));
    return 1;
}
phone.Settle = TimeSpan.FromMilliseconds(settle);
phone.Error += e => AddNews("  [app exception] " + Commands.Describe(e));
foreach (var e in phone.Errors)
    AddNews("  [app exception] " + e);
var commands = new Commands(phone);

PrintNews();
Console.WriteLine(phone.ScreenText());
while (!commands.Quit)
{
    if (!scripted)
        Console.Write("> ");
    var line = Console.ReadLine();
    if (line == null)
        break;
    if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith('#'))
        continue;
    if (scripted)
        Console.WriteLine("> " + line);
    var said = commands.Execute(line);
    if (!string.IsNullOrEmpty(said))
        Console.WriteLine(said);
    if (commands.Quit)
        break;
    PrintNews();
    Console.WriteLine(phone.ScreenText());
}
phone.Dispose();
return 0;

