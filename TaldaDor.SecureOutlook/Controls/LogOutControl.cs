/*
 * Shows a logout confirmation for one account, displaying its e-mail and TaldaDor account names.
 * It has no input fields and always passes validation.
 */
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
    public partial class LogOutControl : LoginControl
    {
        public LogOutControl()
        {
            InitializeComponent();
        }

        public string TaldaDorAccount
        {
            get { return lblTaldaDorAccountValue.Text; }
            set { lblTaldaDorAccountValue.Text = value; }
        }

        public string EmailAccount
        {
            get { return lblEmailAccountValue.Text; }
            set { lblEmailAccountValue.Text = value; }
        }

        /// <summary>
        /// Nothing can be typed here, so a reset reports the fields as already filled instead of
        /// clearing them.
        /// </summary>
        public override void Reset()
        {
            base.raiseFieldsValorizedChanged(true);
            base.Valorized = true;
        }

        public override bool FormValidate()
        {
            return true;
        }

        /// <summary>
        /// Kerberos accounts get null instead of the localized logout text.
        /// </summary>
        public override string GetConfirmButtonText(Button control)
        {
            if (this.AccountInfo != null && this.AccountInfo.KerberosAuth)
                return null;
            return UIUtils.GetContainerLocalizedLabel(this, "LogoutConfirmButton");
        }

        #region ProtectedMethods

        /// <summary>
        /// A null account is ignored and the previous labels stay. A Kerberos account gets "
        /// (Kerberos)" after the localized title.
        /// </summary>
        protected override void setAccount(AccountAssociation account)
        {
            if (account != null)
            {
                base.setAccount(account);
                if (account.KerberosAuth)
                    this.lblLogoutTitle.Text = UIUtils.GetContainerLocalizedLabel(this, "lblLogoutTitle.Text") + " (Kerberos)";
                else
                    this.lblLogoutTitle.Text = UIUtils.GetContainerLocalizedLabel(this, "lblLogoutTitle.Text");
                this.lblEmailAccountValue.Text = account.EMailAccount;
                this.lblTaldaDorAccountValue.Text = account.TaldaDorAccount;
            }
        }

        #endregion
    }
}
