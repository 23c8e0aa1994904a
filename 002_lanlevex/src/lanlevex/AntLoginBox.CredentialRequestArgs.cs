namespace lanlevex
{
    public sealed partial class AntLoginBox
    {
        /// <summary>
        /// What the Login button hands its subscribers: the typed credentials, and the answer
        /// whether the button is to be greyed out until the next edit.
        /// </summary>
        public sealed partial class CredentialRequestArgs
        {
            public void Username(string value) { _username = value; }

            public void Password(string value) { _password = value; }

            public void SuppressLoginRequest(bool value) { _suppressLoginRequest = value; }

            public bool SuppressLoginRequest() { return _suppressLoginRequest; }
        }
    }
}
