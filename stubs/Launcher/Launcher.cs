// Stand-in for the AlnoVio game launcher, which this machine does not have: it records that it
// was started, a line in started.txt in its working folder, and ends.
using System;
using System.IO;

namespace RalveVel.Stubs
{
    internal static class Launcher
    {
        static void Main()
        {
            File.AppendAllText("started.txt", "started " + DateTime.Now.ToString("o") + Environment.NewLine);
        }
    }
}
