// The start program: boots TelbeLia on the phone stand-in as a phone would (the launcher
// activity, or the one named as the first argument), prints the screen, and reads the user's
// touches as commands from standard input (see README). The device folder is TELBELIA_DEVICE,
// else ~/.telbelia-device.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PhoneStandIn;

var dir = Environment.GetEnvironmentVariable("TELBELIA_DEVICE")
    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".telbelia-device");
var phone = new Phone(Assembly.Load("TelbeLia"), dir);
Console.WriteLine("device folder: " + dir);
var line = "boot " + string.Join(" ", args);
do
{
    try
    {
        if (line.StartsWith("boot ")) phone.Boot(args.FirstOrDefault());
        else phone.Do(line);
    }
    catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
    {
        Console.WriteLine("? " + e.Message);
    }
    Console.Write(phone.Screen());
    Console.Write("> ");
    if (Console.IsInputRedirected) Console.Out.Flush();
}
while ((line = Console.ReadLine()) != null && line.Trim() != "quit" && Echo(line));

static bool Echo(string line)
{
    if (Console.IsInputRedirected) Console.WriteLine(line);
    return true;
}
Console.WriteLine();
