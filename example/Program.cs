// Starts the battle: `dotnet run --project example [-- --seed N]`, then one command a line (see Battle.Do).
using System;
using UnityEngine;

Battle.Start(args.Length == 2 && args[0] == "--seed" ? int.Parse(args[1]) : null);
Console.WriteLine(Battle.Screen());
string line;
while (!Application.quitRequested && (line = Console.ReadLine()) != null)
    Console.WriteLine(Battle.Do(line));
