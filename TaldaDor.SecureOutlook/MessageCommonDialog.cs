
namespace TaldaDor.SecureOutlook {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Controls;
    using NLog;

    /// <summary>
    ///     Definisce la Finestra di dialogo custom, con supporto per il flag "Non ricordare piu'"
    /// </summary>
    public partial class MessageCommonDialog : Form
    {
        /// <summary>
        /// Stays null unless the setter accepts a key; while null the remember flag is neither read
        /// nor written.
        /// </summary>
        private string rememberRegKey;

        public MessageCommonDialog() {
            InitializeComponent();
        }


        /// <summary>
        ///     Imposta il testo della finestra di dialogo
        /// </summary>
        public string DialogContent {
            get => lblMessage.Text;
            set => lblMessage.Text = value;
        }

        /// <summary>
        ///     Imposta l'immagine della finestra di dialogo
        /// </summary>
        public Image ImageIcon {
            get => pnlImage.BackgroundImage;
            set => pnlImage.BackgroundImage = value;
        }

        /// <summary>
        ///     Imposta il testo della conferma della finestra di dialogo
        /// </summary>
        public string Button1Text {
            get => btnConfirm.Text;
            set => btnConfirm.Text = value;
        }

        /// <summary>
        ///     Imposta il testo d'uscita della finestra di dialogo
        /// </summary>
        public string Button2Text {
            get => btnCancel.Text;
            set => btnCancel.Text = value;
        }

        /// <summary>
        ///     Imposta la visibilita' del pulsante di conferma
        /// </summary>
        public bool Button1Visible {
            get => btnConfirm.Visible;
            set => btnConfirm.Visible = value;
        }

        public bool Button2Visible {
            get => btnCancel.Visible;
            set => btnCancel.Visible = value;
        }

        /// <summary>
        ///     imposta il valore della chiave, su cui salvare il registro
        /// </summary>
        public string RegKeyRememberOption {
            get => getRememberRegKey();
            set => setRememberRegKey(value);
        }

        public void ShowOnlyConfirm() {
            btnCancel.Visible = false;
            // With cancel hidden, confirm takes its place so the lone button sits where cancel
            // was.
            btnConfirm.Location = btnCancel.Location;
            btnConfirm.Visible = true;
        }

        /// <summary>
        /// Verifica se nel registry il flag "Non ricordare piu'" e' impostata
        /// </summary>
        /// <returns>booleano affermativo o negativo</returns>
        public bool HasRememberOptionActived() {
            bool result = false;
            string registryKeyName = getRememberRegKey();

            // Without a key there is nothing to read, so the result stays false.
            if (getRememberRegKey() != null) {
                // Se il flag a True (ThisAddIn.SettingsManager.RememberOptionsIgnored), non tengo in considerazione se ricordare o meno il flag
                if (ThisAddIn.SettingsManager.RememberOptionsIgnored) {
                    result = false;
                }
                else {
                    // A missing value reads as "0"; only the exact string "1" written on confirm
                    // counts as remembered.
                    result = (RegistryHelper.ReadTaldaDorKey(registryKeyName, "0") == "1");
                }
            }
            return result;
        }

        /// <summary>
        /// Impostazione chiave di registro, su cui scrivere il flag "Non ricordare piu'"
        /// </summary>
        /// <param name="key">Registry key</param>
        private void setRememberRegKey(string key) {
            // The key is kept and the checkbox shown only when remember options are enabled; a
            // null key or disabled option leaves both untouched.
            if (ThisAddIn.SettingsManager.RememberOptionsEnabled && key != null) {
                rememberRegKey = key;
                chkRemember.Visible = true;
            }
        }

        /// <summary>
        /// Restituisce la chiave di registro su cui scrivere il flag "Non ricordare piu'"
        /// </summary>
        /// <returns>nome della chiave di registro</returns>
        private string getRememberRegKey() {
            return rememberRegKey;
        }

        /// <summary>
        /// Gestione per la pressione del pulsante di Avanti
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onConfirmClick(object sender, EventArgs e) {
            // Se il flag e' settato, scriviamo la chiave di registro
            if (rememberRegKey != null && chkRemember.Checked) {
                // The flag is written only on confirm, so cancelling never stores it.
                RegistryHelper.WriteTaldaDorKey(rememberRegKey, "1");
            }
            DialogResult = AcceptButton.DialogResult;
            Close();
        }

        private void onCancelClick(object sender, EventArgs e) {
            // CancelButton is btnCancel, whose designer result is Cancel.
            DialogResult = CancelButton.DialogResult;
            Close();
        }
    }
}
