using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;

//=======================================
public sealed class TransferProgressEventArgs : EventArgs
{
    private TimeSpan _elapsed;
    private int _processedcount;
    private double _rate;
    private bool _finished;

    public long Size { get; set; }

    //-----------------------------------------
    public TimeSpan GetElapsed()
    {
        return _elapsed;
    }

    //-----------------------------------------
    public void SetElapsed(TimeSpan elapsed)
    {
        _elapsed = elapsed;
    }

    //-----------------------------------------
    public int GetProcessedCount()
    {
        return _processedcount;
    }

    //-----------------------------------------
    public void SetProcessedCount(int processedcount)
    {
        _processedcount = processedcount;
    }

    //-----------------------------------------
    public double GetRate()
    {
        return _rate;
    }

    //-----------------------------------------
    public void SetRate(double rate)
    {
        _rate = rate;
    }

    public double PercentComplete { get; set; }

    //-----------------------------------------
    public bool IsFinished()
    {
        return _finished;
    }

    //-----------------------------------------
    public void SetFinished(bool finished)
    {
        _finished = finished;
    }
}

//===========================================================================
public static class SingleInstanceGuard<TApplication> where TApplication : Application, IFileListValidator
{
    private static Mutex _singleInstanceMutex;
    private static System.Runtime.Remoting.Channels.Ipc.IpcServerChannel _ipcChannel = null;

    private static IList<String> _filenames;

    //-----------------------------------------
    public static IList<String> GetStartupArgs()
    {
        return SingleInstanceGuard<TApplication>._filenames;
    }

    //-----------------------------------------
    public static Boolean TryAcquire(String id)
    {
        SingleInstanceGuard<TApplication>._filenames = GetCommandLineArgsFromPreviousInstance(id);

        String uniqueIdentifier = id + Environment.UserName;

        String channelName = uniqueIdentifier + System.Text.Encoding.Unicode.GetString(ByteTransform.ApplyKeystream(new Byte[] { 0x00, 0x00, 0x00 }, new Byte[] { 0x6A, 0xCB, 0x04, 0xDA, 0x41, 0xDB, 0x08, 0xEB, 0xE6, 0x17, 0x8D, 0x01, 0xC2 }));

        Boolean createdNew;
        SingleInstanceGuard<TApplication>._singleInstanceMutex = new Mutex(true, uniqueIdentifier, out createdNew);

        if (createdNew == true)
            SingleInstanceGuard<TApplication>.CreateRemoteService(channelName);
        else
            SingleInstanceGuard<TApplication>.SignalExternalCommandLineArgs(channelName, SingleInstanceGuard<TApplication>._filenames);

        return createdNew;
    }

    //-----------------------------------------
    public static void Release()
    {
        if (SingleInstanceGuard<TApplication>._singleInstanceMutex != null)
        {
            SingleInstanceGuard<TApplication>._singleInstanceMutex.Close();
            SingleInstanceGuard<TApplication>._singleInstanceMutex = (Mutex)null;
        }

        if (SingleInstanceGuard<TApplication>._ipcChannel != null)
        {
            System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(SingleInstanceGuard<TApplication>._ipcChannel);
            SingleInstanceGuard<TApplication>._ipcChannel = (System.Runtime.Remoting.Channels.Ipc.IpcServerChannel)null;
        }
    }

    //-----------------------------------------
    private static IList<String> GetCommandLineArgsFromPreviousInstance(String id)
    {
        String[] args = null;

        if (AppDomain.CurrentDomain.ActivationContext == null)
        {
            // The application was not clickonce deployed, so there is no activation data.
            args = Environment.GetCommandLineArgs();
        }
        else
        {
            // The application was clickonce deployed
            // Clickonce deployed apps cannot receive traditional commandline arguments 
            // As a workaround commandline arguments can be written to a shared location before 
            // the app is launched and the app can obtain its commandline arguments from the 
            // shared location               

            String appFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), id);

            String cmdLinePath = Path.Combine(appFolderPath, System.Text.Encoding.Unicode.GetString(ByteTransform.ApplyKeystream(new byte[] { 0x00, 0x00, 0x00 }, new byte[] { 0xC8, 0xD7, 0x80, 0xB4, 0x03, 0xB0, 0x66, 0xB0, 0x26 })));

            if (File.Exists(cmdLinePath))
            {
                try
                {
                    using (TextReader reader = new StreamReader(cmdLinePath, System.Text.Encoding.Unicode))
                    {
                        args = CommandLineParser.CommandLineToArgvW(reader.ReadToEnd());
                    }

                    File.Delete(cmdLinePath);

                }
                catch (IOException)
                {
                }
            }
        }

        if (args == null)
        {
            args = new String[] { };
        }

        return new List<string>(args);
    }

    //-----------------------------------------
    private static void CreateRemoteService(String channelName)
    {
        var clientProvider = new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
        clientProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

        IDictionary props = new System.Collections.Generic.Dictionary<string, string>();
        props["name"] = channelName;
        props["portName"] = channelName;
        props["exclusiveAddressUse"] = System.Text.Encoding.Unicode.GetString(ByteTransform.ApplyKeystream(new byte[] { 0x00, 0x00, 0x00 }, new byte[] { 0x47, 0xCA, 0x80, 0xC6 }));

        SingleInstanceGuard<TApplication>._ipcChannel = new System.Runtime.Remoting.Channels.Ipc.IpcServerChannel(props, clientProvider);
        System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(SingleInstanceGuard<TApplication>._ipcChannel, true);

        //  Create the exporter and expose it to other processes
        RemoteArgumentReceiver exporter = new RemoteArgumentReceiver();
        System.Runtime.Remoting.RemotingServices.Marshal(exporter, System.Text.Encoding.Unicode.GetString(ByteTransform.ApplyKeystream(new byte[] { 0x00, 0x00, 0x00 }, new byte[] { 0x9D, 0xF8, 0xD0, 0xBC })));
    }

    //=======================================
    private sealed class RemoteArgumentReceiver : MarshalByRefObject
    {
        //-----------------------------------------
        public void Receive(IList<String> args)
        {
            // Process the arguments in the main application.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new System.Windows.Threading.DispatcherOperationCallback(OnNotifyExternalCommandLineArgs), args);
            }
        }

        //-----------------------------------------
        public override Object InitializeLifetimeService()
        {
            // Configure infinite lifetime.
            return null;
        }
    }


    //-----------------------------------------
    private static Object OnNotifyExternalCommandLineArgs(Object arg)
    {
        IList<String> args = arg as IList<String>;
        SingleInstanceGuard<TApplication>.ProcessExternalCommandLineArgs(args);

        return null;
    }

    //-----------------------------------------
    private static void ProcessExternalCommandLineArgs(IList<String> args)
    {
        // This gets called when another instance of our app attempts to start up.
        // We can process the command line args of the other instance here
        if (Application.Current == null)
            return;

        ((TApplication)Application.Current).ValidateFileList(args);
    }

    //-----------------------------------------
    private static void SignalExternalCommandLineArgs(String channelName, IList<String> args)
    {
        // Create the IpcClientChannel
        System.Runtime.Remoting.Channels.Ipc.IpcClientChannel ipcChannel = new System.Runtime.Remoting.Channels.Ipc.IpcClientChannel();
        System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(ipcChannel, true);

        // Get a proxy to the remote RemoteService object
        String endPoint = System.Text.Encoding.Unicode.GetString(ByteTransform.ApplyKeystream(new byte[] { 0x00, 0x00, 0x00 }, new byte[] { 0xE9, 0xF4, 0x80, 0x8C, 0xFD, 0x8A, 0x11, 0xE0, 0x2A, 0x05, 0xA9 })) + channelName + System.Text.Encoding.Unicode.GetString(ByteTransform.ApplyKeystream(new byte[] { 0x00, 0x00, 0x00 }, new byte[] { 0x22, 0x3B, 0x82, 0x8C, 0xAD, 0xFE, 0x7C, 0x96, 0x79 }));
        RemoteArgumentReceiver exporter = (RemoteArgumentReceiver)System.Runtime.Remoting.RemotingServices.Connect(
            typeof(RemoteArgumentReceiver), endPoint);

        if (exporter != null)
        {
            exporter.Receive(args);
        }
    }
}
