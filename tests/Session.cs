using System;
using System.IO;
using System.Linq;
using System.Threading;
using Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RallyTripmeter.Tests
{
    /// <summary>
    /// The app on the stand-in phone, started from MainActivity as Android starts it, with
    /// preferences of its own: a new phone, so the tutorial shows until Back is pressed.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly SynchronizationContext _testContext = SynchronizationContext.Current;
        private Handset _handset;

        public Session(bool pastTutorial = true)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            Start();
            if (pastTutorial)
                Do("key Back");
        }

        public string Output => _output.ToString();

        public bool IsOff => _handset.IsOff;

        /// <summary>Runs the commands and gives what the phone printed meanwhile.</summary>
        public string Do(params string[] commands)
        {
            var start = _output.GetStringBuilder().Length;
            foreach (var command in commands)
                _handset.Do(command);
            return Output.Substring(start);
        }

        /// <summary>Puts the phone away and starts the app again, as a new process would.</summary>
        public string Restart()
        {
            var start = _output.GetStringBuilder().Length;
            _handset.PutAway();
            Start();
            return Output.Substring(start);
        }

        /// <summary>The line of a screen that shows the element of that name.</summary>
        public static string Line(string screen, string name) =>
            screen.Split('\n').Select(l => l.Trim()).Last(l => l.StartsWith(name + ":"));

        public void Dispose()
        {
            _handset.PutAway();
            SynchronizationContext.SetSynchronizationContext(_testContext);
        }

        private void Start()
        {
            _handset = new Handset(_output);
            _handset.Start();
        }
    }
}
