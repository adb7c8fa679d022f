// Does the part of the program that loads the hook as a COM class:
// Host.exe METHOD [ARG] creates WARPHook.Services, calls that _Services method and prints what it returns.
using System;
using System.Linq;
using WARPHook;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        _Services hook = new Services();
        Console.WriteLine(typeof(_Services).GetMethod(args[0]).Invoke(hook, args.Skip(1).ToArray<object>()));
    }
}
