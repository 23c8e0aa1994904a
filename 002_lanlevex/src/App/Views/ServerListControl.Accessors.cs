namespace App.Views
{
    // Accessors the row and event classes call but the first commit does not hold (written from their callers).
    public sealed partial class ServerListControl
    {
        public sealed partial class ServerItem
        {
            public sealed partial class AccessPoint
            {
                public string Name()
                {
                    return name;
                }
            }
        }

        public sealed partial class ServerEventArgs
        {
            void Server(ServerItem value)
            {
                server = value;
            }
        }
    }
}
