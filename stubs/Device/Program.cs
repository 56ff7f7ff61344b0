// Stand-in for the Android phone, as a console: `dotnet run --project stubs/Device -- TalteDor|CyroRex [link]`, then one
// command a line on standard input (a file of commands works the same); the screen is printed after each.
using System;
using StandIn;

var app = args.Length > 0 ? args[0] : "TalteDor";
using (var phone = new StandInPhone())
{
    Console.WriteLine(phone.Start(app, args.Length > 1 ? args[1] : null));
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        if (Console.IsInputRedirected)
            Console.WriteLine("> " + line);
        var screen = phone.Do(line);
        Console.WriteLine(screen);
        if (screen == "bye")
            break;
    }
}
