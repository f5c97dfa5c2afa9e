/*
 * Shows a paged list of account associations as a stack of reused UserCredentialControl items,
 * with five clickable page labels and an account count under them. Setting Accounts, or clicking a
 * page label, runs refreshContainers. It takes the slice for the page, resizes the pool of item
 * controls, binds each item, selects the first one and raises CurrentAccountChanged through
 * setCurrentAccount. PageSize must be set to a positive value before Accounts is assigned, because
 * its default of zero makes refreshContainers throw ArgumentException. While connection mode is
 * on, clicks on items and on page labels are ignored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
    public partial class AccountsContainerControl : UserControl
    {
        /// <summary>
        /// Set by StartConnectionMode and cleared by EndConnectionMode; both click handlers do
        /// nothing while it is true.
        /// </summary>
        private bool connectionMode = false;
        private int pageSize;
        private List<AccountAssociation> accounts;
        private AccountAssociation currentAccount;
        /// <summary>
        /// The item bound to the current account, or null when that account is not on the shown
        /// page; only this item gets the ConnectingMode flag.
        /// </summary>
        private UserCredentialControl selectedControl;

        public AccountsContainerControl()
        {
            InitializeComponent();
            // addAccountControl copies these colors into each item when it creates it, so later
            // changes only reach items added afterwards.
            this.SelectedAccountBackground = Color.LightGray;
            this.NormalAccountBackground = Color.White;
        }

        public event EventHandler<AccountAssociation> CurrentAccountChanged; 

        public List<AccountAssociation> Accounts
        {
            get { return this.getAccounts(); }
            set { this.setAccounts(value); }
        }

        public AccountAssociation CurrentAccount
        {
            get { return getCurrentAccount(); }
            set { setCurrentAccount(value); }
        }

        public Color SelectedAccountBackground { get; set; }

        public Color NormalAccountBackground { get; set; }

        public int MaxPages
        {
            get { return this.getPageLabelsArray().Length; }
        }

        public int PageSize
        {
            get { return this.getPageSize(); }
            set { this.setPageSize(value); }
        }

        /// <summary>
        /// Setting it does not redraw. refreshContainers reads it on the next Accounts assignment
        /// and writes back the clamped index.
        /// </summary>
        public int PageIndex { get; set; }

        public void StartConnectionMode()
        {
            connectionMode = true;
            if (selectedControl != null)
                selectedControl.ConnectingMode = true;
        }

        public void EndConnectionMode()
        {
            connectionMode = false;
            if (selectedControl != null)
                selectedControl.ConnectingMode = false;
        }

        #region PrivateMethods

        /// <summary>
        /// Throws ArgumentException for a null list, a page size under 1 or a negative index. An
        /// empty list removes every item, leaves the current account unchanged and hides the pager.
        /// </summary>
        private void refreshContainers(List<AccountAssociation> accounts, int pageSize, int pageIndex)
        {
            if (accounts != null && pageSize > 0 && pageIndex >= 0)
            {
                this.SuspendLayout();
                List<AccountAssociation> containersToDisplay;
                // An index past the last page (a shorter list or a bigger page) shows the last page.
                pageIndex = PageIndex = Math.Min(pageIndex, Math.Max(accounts.Count - 1, 0) / pageSize);
                // With 12 accounts and a page size of 5: index 1 gives 7, capped to 5; index 2
                // gives 2.
                int numberOfContainersToDisplay = accounts.Count - (pageIndex * pageSize);
                if (numberOfContainersToDisplay > pageSize)
                {
                    containersToDisplay = accounts.GetRange(pageIndex * pageSize, pageSize);
                }
                else
                {
                    containersToDisplay = accounts.GetRange(pageIndex * pageSize, numberOfContainersToDisplay);
                }
                // The item controls form a pool kept at exactly the page's length: missing ones
                // are created, extra ones are removed, and the rest are rebound below instead of
                // being rebuilt.
                if (containersToDisplay.Count > accountsPanel.Controls.Count)
                {
                    while (containersToDisplay.Count > accountsPanel.Controls.Count) // se cresciuto
                        addAccountControl();
                }
                else if (containersToDisplay.Count < accountsPanel.Controls.Count)
                {
                    while (containersToDisplay.Count < accountsPanel.Controls.Count) // se ridotto
                        remAccountControl();
                }

                for (int i = 0; i < containersToDisplay.Count; i++)
                {
                    UserCredentialControl viewContainer = (UserCredentialControl)accountsPanel.Controls[i];
                    viewContainer.AccountInfo = containersToDisplay[i];
                    viewContainer.Selected = false;
                }

                // Each refresh selects the page's first account and raises CurrentAccountChanged,
                // even when the previous current account is still on the page.
                if (accountsPanel.Controls.Count > 0)
                {
                    UserCredentialControl selectedControl = (UserCredentialControl)accountsPanel.Controls[0];
                    selectedControl.Selected = true;
                    setCurrentAccount(selectedControl.AccountInfo);
                }

                // When the list fits on one page the pager is hidden, and the count label is not
                // updated.
                if (this.accounts.Count > pageSize)
                {
                    updatePager(accounts.Count, pageIndex, pageSize);
                }
                else
                {
                    hidePager();
                }
            }
            else
            {
                throw new ArgumentException("Accounts pageSize o PageIndex non validi");
            }
        }

        /// <summary>
        /// A null account is ignored and raises nothing. Items are matched by EMailAccount, and the
        /// match takes the passed object and its Active flag, so passing an updated copy refreshes
        /// the shown item. If nothing matches, every item is deselected, selectedControl stays null
        /// and the event is still raised.
        /// </summary>
        private void setCurrentAccount(AccountAssociation account)
        {
            if (account != null)
            {
                currentAccount = account;

                selectedControl = null;
                foreach (UserCredentialControl c in accountsPanel.Controls)
                {
                    if (c.AccountInfo.EMailAccount == account.EMailAccount)
                    {
                        c.Selected = true;
                        c.Active = account.Active;
                        c.AccountInfo = account;
                        selectedControl = c;
                    }
                    else
                    {
                        c.Selected = false;
                    }
                }
                if (CurrentAccountChanged != null)
                {
                    CurrentAccountChanged(this, account);
                }
            }
        }

        private AccountAssociation getCurrentAccount()
        {
            return this.currentAccount;
        }

        private void setVisibleAccounts(int size)
        {
            UserCredentialControl sample = new UserCredentialControl();
            accountsPanel.Height = (sample.Height + 1) * size; // +1 è dovuto al margin superiore
        }

        private void setAccounts(List<AccountAssociation> value)
        {
            this.accounts = value;
            if (this.accounts != null)
            {
                this.refreshContainers(this.accounts, this.PageSize, this.PageIndex);
            }
        }

        /// <summary>
        /// Only resizes the panel to hold size items and does not redraw. A throwaway item is
        /// created just to read its height: with items 40 pixels high, a size of 5 gives 205.
        /// </summary>
        private void setPageSize(int size)
        {
            UserCredentialControl sample = new UserCredentialControl();
            pageSize = size;
            accountsPanel.Height = size * (sample.Height + 1); // +1 è dovuto al margin superiore
        }

        private int getPageSize()
        {
            return this.pageSize;
        }

        private List<AccountAssociation> getAccounts()
        {
            return this.accounts;
        }

        private void addAccountControl()
        {
            UserCredentialControl control = new UserCredentialControl();
            control.Margin = new Padding(0);
            control.SelectedBackColor = this.SelectedAccountBackground;
            control.NormalBackColor = this.NormalAccountBackground;
            control.Click += new EventHandler(this.onUserCredentialControlClick);
            control.Visible = true;
            accountsPanel.Controls.Add(control);
        }

        /// <summary>
        /// Takes the first item; which one goes does not matter, because refreshContainers rebinds
        /// all remaining items by position.
        /// </summary>
        private void remAccountControl()
        {
            if (accountsPanel.Controls.Count > 0)
            {
                ((UserCredentialControl)accountsPanel.Controls[0]).Click -= new EventHandler(this.onUserCredentialControlClick);
                accountsPanel.Controls.RemoveAt(0);
            }
        }

        /// <summary>
        /// The decimal division lets Ceiling count a partial page. With 12 accounts and a page size
        /// of 5 there are 3 pages, so labels 1 to 3 are shown, labels 4 and 5 are hidden, and the
        /// label at pageIndex is bold.
        /// </summary>
        private void updatePager(int accounts, int pageIndex, int pageSize)
        {
            var pages = Math.Ceiling(accounts / (decimal)pageSize);

            Label[] labels = this.getPageLabelsArray();
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].Visible = i < pages;
                if (pageIndex == i)
                {
                    labels[i].Font = new Font(labels[i].Font, FontStyle.Bold);
                }
                else
                {
                    labels[i].Font = new Font(labels[i].Font, FontStyle.Regular);
                }
            }

            this.showPager();
            lblAccounts.Text = UIUtils.GetContainerLocalizedLabel(this, "accounts_count", accounts);
        }

        /// <summary>
        /// A label's position in this array equals the zero-based page index stored in its Tag.
        /// </summary>
        private Label[] getPageLabelsArray()
        {
            return new Label[] { lblPg1, lblPg2, lblPg3, lblPg4, lblPg5 };
        }

        private void showPager()
        {
            pnlControl.Show();
            pnlControl.Height = 20;
        }

        private void hidePager()
        {
            pnlControl.Hide();
            pnlControl.Height = 0;
        }

        #endregion

        #region Events

        /// <summary>
        /// Clicking the item that is already selected does nothing, so CurrentAccountChanged is not
        /// raised again.
        /// </summary>
        private void onUserCredentialControlClick(object sender, EventArgs e)
        {
            if (!connectionMode
                )
            {
                UserCredentialControl control = (UserCredentialControl)sender;
                if (!control.Selected)
                    setCurrentAccount(control.AccountInfo);
            }
        }

        /// <summary>
        /// The label's Tag holds its zero-based page index, and refreshContainers clamps it if that
        /// page no longer exists.
        /// </summary>
        private void onPageClick(object sender, EventArgs e)
        {
            if (!connectionMode)
            {
                this.PageIndex = int.Parse(((Label)sender).Tag.ToString());
                refreshContainers(accounts, PageSize, PageIndex);
            }
        }

        #endregion
    }
}
