// Stand-in for the phone: a console program that starts the app's MainActivity, then reads one event
// a line from standard input and prints what the screen shows (see ../../README.md).
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Device
{
    public static class Program
    {
        public static void Main()
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var handset = new Handset(Console.Out);
            handset.Start();
            while (!handset.IsOff)
            {
                if (lines.TryTake(out var line, 20))
                    handset.Do(line);
                else if (lines.IsCompleted)
                    handset.Do("quit");
                else
                    handset.Idle();
            }
        }
    }
}
