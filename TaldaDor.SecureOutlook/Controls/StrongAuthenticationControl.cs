/*
 * Collects a second-factor code and a "trust this computer" choice and returns them, with the
 * username and password set by the caller, as LoginFormData. SmsAuthMode picks the helper text and
 * shows the resend link. A resend click asks the proxy for a new code, disables the link and
 * starts a timer that re-enables it after the configured number of seconds. Each edit of the code
 * box reports through setValorizedFields whether it holds non-blank text. Reset restores the code
 * box, the checkbox, the link and the timer to their starting state.
 */
using TaldaDor.Proxy;
using TaldaDor.SecureOutlook.Dialogs;
using TaldaDor.SecureOutlook.Exceptions;
using NLog;
using System;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
    public partial class StrongAuthenticationControl : LoginControl
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; getProxy then passes a null
        /// token.
        /// </summary>
        private SessionInfo _sessionInfo;
        /// <summary>
        /// Created on the first resend and reused for every later one.
        /// </summary>
        private Timer _timer;
        private bool _smsAuthMode;

        /// <summary>
        /// Initializes e new instance of the <see ref="StrongAuthenticationControl"/>.
        /// </summary>
        /// <param name="session">The user <see ref="SessionInfo"/>.</param>
        public StrongAuthenticationControl(SessionInfo session)
        {
            // The designer sets AlternativeHeader to true, so by default the panel holding
            // lblHelper is shown and the other header panel is collapsed.
            InitializeComponent();
            _sessionInfo = session;
        }

        /// <summary>
        /// Initializes e new instance of the <see ref="StrongAuthenticationControl"/>.
        /// </summary>
        public StrongAuthenticationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Finalizer. Disposes the resend timer.
        /// </summary>
        ~StrongAuthenticationControl()
        {
            // The timer is released here, or on Disposed, because the designer's Dispose does not
            // know about it.
            if (_timer != null)
            {
                _timer.Dispose();
            }
        }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public string UserName { get; set; }
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets whether the code is sent by SMS.
        /// </summary>
        public bool SmsAuthMode
        {
            get
            {
                return getSmsAuthMode();
            }
            set
            {
                setSmsAuthMode(value);
            }
        }

        /// <summary>
        /// Both helper labels get the same text because which of them is visible depends on
        /// AlternativeHeader.
        /// </summary>
        private void setSmsAuthMode(bool active)
        {
            Resend.Visible = active;
            _smsAuthMode = active;

            if (active)
            {
                lblHelper.Text = UIUtils.GetContainerLocalizedLabel(this, "strong_auth_insert_auth_code_sms");
                strongAuthHelper.Text = UIUtils.GetContainerLocalizedLabel(this, "strong_auth_insert_auth_code_sms");
            }
            else
            {
                lblHelper.Text = UIUtils.GetContainerLocalizedLabel(this, "strong_auth_insert_auth_code_app");
                strongAuthHelper.Text = UIUtils.GetContainerLocalizedLabel(this, "strong_auth_insert_auth_code_app");
            }
        }

        private bool getSmsAuthMode()
        {
            // Kept in a field: Resend.Visible reads false while the control is not shown.
            return _smsAuthMode;
        }

        /// <inheritdoc />
        public override bool AlternativeHeader
        {
            get
            {
                // True means Panel1, with labelTaldaDor and strongAuthMessage, is hidden and
                // Panel2, with lblHelper, is shown.
                return headerSwitcher.Panel1Collapsed;
            }
            set
            {
                // Setting both flags keeps exactly one of the two header panels visible.
                headerSwitcher.Panel1Collapsed = value;
                headerSwitcher.Panel2Collapsed = !value;
            }
        }

        /// <inheritdoc />
        public override void Reset()
        {
            // Reset may be called from a non-UI thread; Invoke runs it again on the UI thread and
            // waits for it to finish.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate {
                    this.Reset();
                });
            }
            else
            {
                // Enable runs before Focus because a disabled text box cannot take focus.
                Enable();
                ThoLevelCode.Text = "";
                checkBoxTrust.Checked = false;
                ThoLevelCode.Focus();
                // Clears any resend cooldown in progress, so the link is usable again at once.
                enableOtpRequest();
                stopTimer();
                // The text box was just cleared, so the filled state is reported as false even if
                // a TextChanged handler already ran.
                setValorizedFields(false);
                raiseFieldsValorizedChanged(false);
            }
        }

        /// <inheritdoc />
        public override void Disable()
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate {
                    this.Disable();
                });
            }
            else
            {
                ThoLevelCode.Enabled = false;
                checkBoxTrust.Enabled = false;
            }
        }

        /// <inheritdoc />
        public override void Enable()
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate {
                    this.Enable();
                });
            }
            else
            {
                ThoLevelCode.Enabled = true;
                checkBoxTrust.Enabled = true;
            }
        }

        private void enableOtpRequest()
        {
            Resend.Enabled = true;
            Resend.Text = UIUtils.GetContainerLocalizedLabel(this, "Resend.Text");
        }

        private void disableOtpRequest()
        {
            Resend.Enabled = false;
            Resend.Text = UIUtils.GetContainerLocalizedLabel(this, "OtpSended");
        }

        /// <inheritdoc />
        public override object GetFormData()
        {
            // UserName and Password are not edited in this control; they come only from the
            // properties.
            return new LoginFormData()
            {
                UserName = UserName,
                Password = Password,
                AuthCode = ThoLevelCode.Text,
                TrustComputer = checkBoxTrust.Checked

            };
        }

        /// <inheritdoc />
        public override bool FormValidate()
        {
            // Trim makes whitespace-only input count as empty, so "  " fails and shows the error
            // dialog.
            if(ThoLevelCode.Text.Trim() == string.Empty)
            {
                MessageDialogs.ShowErrorMessage("error_strong_auth_failed");
                return false;
            }
            return true;
        }

        /// <inheritdoc />
        public override string GetConfirmButtonText(Button control)
        {
            return UIUtils.GetContainerLocalizedLabel(this, "LoginConfirmButton");
        }

        #region events

        private void onResendLinkClick(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The request goes out before the link is disabled; if ResendOTP throws, the link
            // stays enabled and no timer starts.
            getProxy().ResendOTP(UserName, Password);
            disableOtpRequest();
            startTimer();
        }
        
        private void startTimer()
        {
            if (_timer == null)
            {
                _timer = new Timer();
                // The setting is in seconds, so a value of 60 gives a 60000 ms interval.
                _timer.Interval = ThisAddIn.SettingsManager.OtpResendInterval * 1000; //setting value is in seconds
                _timer.Tick += onTimerTick;
                // Registered inside the null check, so the dispose handler is added only once
                // however many resends occur.
                Disposed += (s, e) => _timer.Dispose();
            }
            // Start on a timer that was stopped begins a full new interval.
            _timer.Start();
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        public void stopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        //enable resend button when timer end
        private void onTimerTick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per resend rather than on every interval.
            stopTimer();
            enableOtpRequest();
        }

        private bool isValorized()
        {
            return ThoLevelCode.Text.Trim() != string.Empty;
        }

        private void onTextFieldChanged(object sender, EventArgs e)
        {
            // Runs on every text change, including the clearing done by Reset.
            setValorizedFields(isValorized());
        }

        #endregion

        private DalvovioRestApiProxy getProxy()
        {
            // A new proxy is built on each call, carrying the session token when a session was
            // given.
            return new DalvovioRestApiProxy(ThisAddIn.WebApiEndPoint, ThisAddIn.WebApiKey, _sessionInfo != null ? _sessionInfo.Token : null, false);
        }

    }
}
