namespace TaldaDor.SecureOutlook.Controls
{
    /// <summary>
    /// Values typed into PrivateKeyControl.
    /// </summary>
    public class EmailOptionsFormData
    {
        public string PrivateKey { get; set; }

        public string PrivateKeyConfirm { get; set; }

        public string PrivateKeyHint { get; set; }
    }
}
