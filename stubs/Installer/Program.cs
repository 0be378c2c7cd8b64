// Stand-in for every installer the update server hands out (the program's own and the apps'):
// it installs nothing and records in torreno-installer.log, in the temp folder, that it ran and
// from which path.
using System;
using System.IO;

static class Program
{
    static void Main(string[] args)
    {
        string log = Path.Combine(Path.GetTempPath(), "torreno-installer.log");
        File.AppendAllText(log, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} ran {typeof(Program).Assembly.Location}{Environment.NewLine}");
    }
}
