// A plain stand-in for the upgrader program (the real one lies outside this project). It installs
// nothing: it records that it was started and with which package (the registry values that
// UpdateUI.UpdInterface wrote under HKCU\software\valbebex\Upgrader) in upgrader.log beside itself.
// Run with --register once to make it the registry's Upgrader on this machine.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

class Program
{
    static int Main(string[] args)
    {
        string self = Assembly.GetExecutingAssembly().Location;
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"software\valbebex\Upgrader"))
        {
            if (args.Length > 0 && args[0] == "--register")
            {
                key.SetValue("Upgrader", self);
                Console.WriteLine("Upgrader = " + self);
                return 0;
            }
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} started: Version={1} FilePath={2} Power={3}",
                DateTime.Now, key.GetValue("Version"), key.GetValue("FilePath"), key.GetValue("Power"));
            File.AppendAllText(Path.Combine(Path.GetDirectoryName(self), "upgrader.log"), line + Environment.NewLine);
            Console.WriteLine(line);
        }
        return 0;
    }
}
