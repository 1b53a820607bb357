// The phone: starts the Android head and reads one command a line from stdin (tap, type, back, sleep, resume, wait, quit).
using System;
using AndroidHost;

using var phone = new Phone();
phone.Start();
Console.WriteLine(phone.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0) continue;
    if (line == "quit") break;
    Console.WriteLine("> " + line);
    Console.WriteLine(phone.Run(line));
}
