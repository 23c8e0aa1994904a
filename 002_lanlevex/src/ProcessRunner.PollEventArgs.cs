//===========================================================================
public sealed partial class ProcessRunner
{
    public sealed partial class PollEventArgs
    {
        //-----------------------------------------
        public bool IsCancelled()
        {
            return _cancel;
        }

        //-----------------------------------------
        public void SetCancel(bool cancel)
        {
            _cancel = cancel;
        }
    }
}
