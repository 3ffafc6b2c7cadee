// Stand-in for the vendor library's reader interface. No port is opened: a worker thread runs the
// command lists against the simulated reader (SimulatedReader, loaded from SimulatedField.xml)
// and reports each answer through the events, as the demos expect from a connected reader.
using System;
using System.Collections.Generic;
using System.Threading;
using microsensys.DevTools.Communication.Protocols;

namespace microsensys.DevTools.Communication.InterfaceControl
{
    /// <summary>
    /// Simulates the reader link: OpenPort only returns true, and StartCommunicationThread starts
    /// one background worker that reports the reader as unknown and then ready. The worker then
    /// steps through the current command list, answers each frame from SimulatedReader and raises
    /// CommandResultChanged for each command. StartSendingCommands and CancelOperation replace the
    /// list under m_lock and bump a generation counter, so the result of a command from an older
    /// list is dropped and does not move the index. A failing command with ErrorHandling.Repeat is
    /// sent again until MaxFailCounter failures, which are reported as Break, followed by
    /// FunctionStopped when Continue is false. A REPEAT_ALL command restarts the list after a 100
    /// ms pause.
    /// </summary>
    public class InterfaceControl : IDisposable
    {
        public delegate void CommandResultEventHandler(object sender, CommandResultEventArgs e);
        public delegate void ReaderInformationEventHandler(object sender, ReaderInformationEventArgs e);
        public delegate void PreCommandSendEventHandler(Command _cmd);

        public event CommandResultEventHandler CommandResultChanged;
        public event ReaderInformationEventHandler ReaderInformationChanged;
        public event PreCommandSendEventHandler PreCommandExecute;

        public ReaderConnectionSettings ConnectionSettings { get; private set; }
        public byte AutoOffValue { get; set; }
        public bool SetAutoOffBeforeStart { get; set; }
        /// <summary>How often a command with ErrorHandling.Repeat is sent before Break is reported.</summary>
        public int MaxFailCounter { get; set; } = 3;
        public bool IsBTDevice { get { return false; } }

        private readonly object m_lock = new object();
        private readonly SimulatedReader m_reader;
        private Thread m_thread;
        private volatile bool m_disposed;
        private List<Command> m_commands;
        private int m_index;
        private int m_generation;
        private string m_canceledName;

        public InterfaceControl(ReaderConnectionSettings _settings)
        {
            ConnectionSettings = _settings;
            m_reader = SimulatedReader.Instance;
        }

        public bool OpenPort()
        {
            return true;
        }

        public void StartCommunicationThread(bool _detectReader)
        {
            if (m_thread != null)
                return;
            m_thread = new Thread(Worker) { IsBackground = true, Name = "InterfaceControl" };
            m_thread.Start();
        }

        public void StartSendingCommands(List<Command> _commands)
        {
            lock (m_lock)
            {
                m_commands = new List<Command>(_commands);
                m_index = 0;
                m_generation++;
                Monitor.PulseAll(m_lock);
            }
        }

        public void CancelOperation()
        {
            lock (m_lock)
            {
                // a cancel from outside the worker (the user's Stop) reports "STOPPED"; the worker's own handler keeps the command's name
                bool running = m_commands != null && m_index < m_commands.Count && Thread.CurrentThread == m_thread;
                m_canceledName = running ? m_commands[m_index].Name : "STOPPED";
                m_commands = null;
                m_generation++;
                Monitor.PulseAll(m_lock);
            }
        }

        public void Dispose()
        {
            m_disposed = true;
            lock (m_lock)
            {
                m_commands = null;
                Monitor.PulseAll(m_lock);
            }
        }

        public byte[] get3000Command(byte _cmd, byte[] _params = null)
        {
            return Frames.Build3000(_cmd, _params);
        }

        public byte[] getv4Command(byte _group, byte[] _cmdId, byte[] _params)
        {
            return Frames.BuildV4(_group, _cmdId, _params);
        }

        private void Worker()
        {
            ReaderInformationChanged?.Invoke(this, new ReaderInformationEventArgs(ReaderState.UnknownReader, m_reader.ReaderId));
            ReaderInformationChanged?.Invoke(this, new ReaderInformationEventArgs(ReaderState.Ready, m_reader.ReaderId));

            int failCount = 0;
            while (!m_disposed)
            {
                Command cmd;
                int index, generation;
                string canceled;
                lock (m_lock)
                {
                    canceled = m_canceledName;
                    m_canceledName = null;
                    if (canceled == null && (m_commands == null || m_index >= m_commands.Count))
                    {
                        Monitor.Wait(m_lock, 200);
                        continue;
                    }
                    cmd = (canceled == null) ? m_commands[m_index] : null;
                    index = m_index;
                    generation = m_generation;
                }
                if (canceled != null)
                {
                    Report(canceled, (byte)ErrorCodeInterface.OperationCanceled, null, 0);
                    continue;
                }
                if (cmd.Name == "REPEAT_ALL")
                {
                    // a polling list: pause a little before the next round
                    Thread.Sleep(100);
                    Advance(generation, 0);
                    continue;
                }

                PreCommandExecute?.Invoke(cmd);
                if (cmd.WaitInfo is CommandInfo.FixedWaitTime)
                    Thread.Sleep(((CommandInfo.FixedWaitTime)cmd.WaitInfo).Milliseconds);

                List<byte> data = null;
                byte result = (byte)eCommandResult.Success;
                if (cmd.Bytes != null)
                {
                    Thread.Sleep(5);
                    result = m_reader.Answer(cmd.Bytes.ToArray(), out data);
                }

                // the list was canceled or replaced while its command ran: its result is dropped
                if (generation != Volatile.Read(ref m_generation))
                    continue;

                CommandInfo.ErrorHandling errorHandling = cmd.ErrorInfo;
                if (result == (byte)eCommandResult.Success || errorHandling == null || !errorHandling.Repeat)
                {
                    failCount = 0;
                    Advance(generation, index + 1);
                    Report(cmd.Name, result, data, index);
                }
                else if (++failCount < MaxFailCounter)
                {
                    Report(cmd.Name, result, data, index);
                }
                else
                {
                    failCount = 0;
                    if (errorHandling.Continue)
                    {
                        Advance(generation, index + 1);
                        Report(cmd.Name, (byte)eCommandResult.Break, data, index);
                    }
                    else
                    {
                        Advance(generation, int.MaxValue);
                        Report(cmd.Name, (byte)eCommandResult.Break, data, index);
                        Report(cmd.Name, (byte)eCommandResult.FunctionStopped, null, index);
                    }
                }
            }
        }

        private void Advance(int _generation, int _index)
        {
            lock (m_lock)
            {
                // a list started or canceled meanwhile is left alone
                if (_generation == m_generation && m_commands != null)
                    m_index = Math.Min(_index, m_commands.Count);
            }
        }

        private void Report(string _name, byte _result, List<byte> _data, int _index)
        {
            if (m_disposed)
                return;
            CommandResultChanged?.Invoke(this, new CommandResultEventArgs(_name, _result, _data, _index));
        }
    }
}
