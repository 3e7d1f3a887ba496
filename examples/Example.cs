#:project ../src/CommonDataAccess/CommonDataAccess.csproj
// Prints whether each object named is localizable.
using System;
using Obvifen.PRIVAVEX.DataAccess;

foreach (string name in args)
    Console.WriteLine(name + ": " + LocalizedObjects.Instance.IsObjectLocalizable(name));
