using System;
using System.Diagnostics;
using System.Threading;

//===========================================================================
public sealed partial class ProcessRunner : IDisposable
{
    private string _filename;
    private int _timeout;

    private string _arguments;
    private int _exitcode;
    private string _output;

    private Process _process;

    private EventHandler<ProcessRunner.PollEventArgs> _pingevent;

    //-----------------------------------------
    public ProcessRunner()
    {
        this.SetTimeout(60000);
    }

    //-----------------------------------------
    public sealed partial class PollEventArgs : EventArgs
    {
        private bool _cancel;
    }

    //-----------------------------------------
    public sealed class ProcessTimeoutException : Exception
    {
    }

    //-----------------------------------------
    public string GetFileName()
    {
        return _filename;
    }

    //-----------------------------------------
    public void SetFileName(string filename)
    {
        _filename = filename;
    }

    //-----------------------------------------
    public int GetTimeout()
    {
        return _timeout;
    }

    //-----------------------------------------
    public void SetTimeout(int timeout)
    {
        _timeout = timeout;
    }

    //-----------------------------------------
    public string GetArguments()
    {
        return _arguments;
    }

    //-----------------------------------------
    public void SetArguments(string arguments)
    {
        _arguments = arguments;
    }

    //-----------------------------------------
    public int GetExitCode()
    {
        return _exitcode;
    }

    //-----------------------------------------
    public void SetExitCode(int exitcode)
    {
        _exitcode = exitcode;
    }

    //-----------------------------------------
    public string GetOutput()
    {
        return _output;
    }

    //-----------------------------------------
    public void SetOutput(string output)
    {
        _output = output;
    }

    //-----------------------------------------
    public void AddPollingHandler(EventHandler<ProcessRunner.PollEventArgs> ev)
    {
        EventHandler<ProcessRunner.PollEventArgs> evLocalCopy;
        EventHandler<ProcessRunner.PollEventArgs> evNew;
        do
        {
            evLocalCopy = _pingevent;
            evNew = (EventHandler<ProcessRunner.PollEventArgs>)Delegate.Combine(evLocalCopy, ev);
        }
        while (evLocalCopy != Interlocked.CompareExchange(ref _pingevent, evNew, evLocalCopy));
    }

    //-----------------------------------------
    public void RemovePollingHandler(EventHandler<ProcessRunner.PollEventArgs> ev)
    {
        EventHandler<ProcessRunner.PollEventArgs> evLocalCopy;
        EventHandler<ProcessRunner.PollEventArgs> evNew;
        do
        {
            evLocalCopy = _pingevent;
            evNew = (EventHandler<ProcessRunner.PollEventArgs>)Delegate.Remove(evLocalCopy, ev);
        }
        while (evLocalCopy != Interlocked.CompareExchange(ref _pingevent, evNew, evLocalCopy));
    }

    //-----------------------------------------
    public string Execute()
    {
        Thread workerThread = new Thread(new ThreadStart(ExecuteInternal));
        workerThread.Start();

        Int32 loop = 0;

        float waitforms = 100;

        while(workerThread.IsAlive && loop < (Math.Max(GetTimeout() / waitforms, 1) ))
        {
            Thread.Sleep((int)waitforms);
            loop++;

            if(_pingevent != null)
            {
                ProcessRunner.PollEventArgs args = new ProcessRunner.PollEventArgs();
                _pingevent(this, args);

                if(args.IsCancelled() == true)
                    break;
            }
        }

        if(workerThread.IsAlive == true)
        {
            if(ant.youtube.ProcessExtensions.IsRunning(_process) == true)
                _process.Kill();

            while (workerThread.IsAlive == true)
            {
                Thread.Sleep(100);
            }

            throw new ProcessTimeoutException();
        }

        return GetOutput();
    }

    //-----------------------------------------
    private void ExecuteInternal()
    {
        try
        {
            _process = new Process();
            _process.StartInfo.UseShellExecute = false;
            _process.StartInfo.RedirectStandardOutput = true;
            _process.StartInfo.FileName = GetFileName();
            _process.StartInfo.Arguments = GetArguments();
            _process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            _process.StartInfo.CreateNoWindow = true;
            _process.Start();

            SetOutput(_process.StandardOutput.ReadToEnd());

            _process.WaitForExit();

            SetExitCode(_process.ExitCode);
        }
        catch (ThreadAbortException)
        {
            if(ant.youtube.ProcessExtensions.IsRunning(_process) == true)
                _process.Kill();
        }
        catch (Exception)
        {
        }
    }

    //-----------------------------------------
    public void Dispose()
    {
        if(_process != null)
            _process.Dispose();

        _process = (Process)null;
    }
}
