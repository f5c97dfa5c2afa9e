/*
 * Lets the user browse folders supplied by an IFolderItemsProvider and pick items, which
 * SelectedItems hands back as ObjectReference values. Every navigation (breadcrumb control, up
 * button, double-click on a folder row) sets CurrentFolderReference and then calls
 * updateListFolderItemsViews, which starts an asynchronous fetch. The provider reports back
 * through its Started, ReceivedSet and Completed events; the handlers marshal onto the UI thread
 * to toggle the status label and fill the bound grid. When a result asks for a personal key, the
 * user is prompted and the same folder is fetched again, and the last key that worked is
 * remembered for later fetches. Search is a name filter applied to items as they arrive.
 */
using TaldaDor.Proxy.Dto;
using TaldaDor.Proxy.Dto.Commons;
using TaldaDor.SecureOutlook.Dialogs;
using TaldaDor.SecureOutlook.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace TaldaDor.SecureOutlook.Encryptor
{
    public partial class FileSelectorDialog : Form
    {

        /// <summary>
        /// Assigned and subscribed only in the two-argument constructor; its results arrive through
        /// events, not return values.
        /// </summary>
        private IFolderItemsProvider _folderProvider;
        /// <summary>
        /// Bound to the grid and indexed by grid row in the tooltip handler; cleared by the first
        /// set of a result and appended to by every successful set.
        /// </summary>
        private FolderItemListModel _folderItemList;

        private SessionInfo _sessionInfo;

        /// <summary>
        /// Null means no filter; set from the text box by startSearch and reset to null when the
        /// search panel is hidden.
        /// </summary>
        private string _searchTerms;

        /// <summary>
        /// Painted on the row under the mouse; the leave handler restores the row's normal or
        /// alternating color.
        /// </summary>
        private Color _hoverBackColor = Color.FromArgb(235, 235, 235);

        /// <summary>
        /// Key of the most recent successful result; cleared when a result fails.
        /// </summary>
        private string _lastSuccessPersonalKey;
        /// <summary>
        /// Key typed at the latest prompt; reset to null before each prompt and preferred over the
        /// remembered key when fetching.
        /// </summary>
        private string _currentPersonalKey;

        public FolderItemReference CurrentFolderReference { get; set; }

        /// <summary>
        /// Rebuilt from the grid's current selection on every read.
        /// </summary>
        public List<ObjectReference> SelectedItems
        {
            get
            {
                return getSelectedItems();
            }
        }

        public FileSelectorDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// InitializeComponent must run first because setSearchPanelVisible touches the split
        /// container; provider events may be raised off the UI thread, which is why every handler
        /// checks InvokeRequired.
        /// </summary>
        public FileSelectorDialog(SessionInfo session, IFolderItemsProvider provider)
        {
            InitializeComponent();

            _sessionInfo = session;

            CurrentFolderReference = new FolderItemReference();

            _folderProvider = provider;
            _folderProvider.Started += onFolderProviderStarted;
            _folderProvider.Completed += onFolderProviderCompleted;
            _folderProvider.ReceivedSet += onFolderProviderReceivedSet;

            _folderItemList = new FolderItemListModel();

            initImages();

            setSearchPanelVisible(false);
        }

        /// <summary>
        /// Handles one provider result in three ways: a key prompt followed by a refetch, a
        /// successful set that is added to the list, or an error shown to the user. A null result
        /// is ignored.
        /// </summary>
        private void updateFolderList(FolderItemsProviderResult result)
        {
            if (result != null)
            {
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(() => { updateFolderList(result); }));
                    return;
                }

                // A typed key refetches the same folder with it; cancelling points
                // CurrentFolderReference back at the breadcrumb's current folder and refetches
                // that instead.
                if (result.RequirePersonalKey)
                {
                    _currentPersonalKey = null;

                    var personalKey = getPersonalKey(result.Item.ItemId);

                    if (personalKey != null)
                    {
                        //update current personal key to retrieve files
                        _currentPersonalKey = personalKey;

                        updateListFolderItemsViews();
                    }
                    else
                    {
                        // user cancels inserted tag, returns to previous folder
                        CurrentFolderReference = navigationFolderControl1.CurrentFolderReference;

                        updateListFolderItemsViews();
                    }
                }
                else
                {
                    if (result.Item != null)
                    {
                        // Adds a breadcrumb only when the result's folder differs from the current
                        // one, so several sets for one folder add it once.
                        if (navigationFolderControl1.CurrentFolderReference == null || !navigationFolderControl1.CurrentFolderReference.Equals(result.Item.Reference))
                        {
                            navigationFolderControl1.AddFolder(result.Item.Name, result.Item.Reference);
                        }
                    }

                    // A folder can arrive as several sets; only the first clears the list, later
                    // ones append to it.
                    if (result.FirstSet)
                    {
                        _folderItemList.Clear();
                    }

                    if (result.Success)
                    {
                        // Remembers the key that just worked so later fetches without a fresh
                        // prompt reuse it; without a typed key the remembered one was sent.
                        _lastSuccessPersonalKey = _currentPersonalKey ?? _lastSuccessPersonalKey;

                        if (_searchTerms != null)
                        {
                            // Example: terms "annual report" become ["annual", "report"], so an
                            // item named "Report.pdf" is kept because any one term is enough.
                            var terms = _searchTerms.ToLower().Split(new char[] { ' ' });

                            foreach (FolderItem item in result.Childs)
                            {
                                if (matchSearch(item, terms))
                                {
                                    _folderItemList.Add(item);
                                }
                            }
                        }
                        else
                        {
                            foreach (FolderItem item in result.Childs)
                            {
                                _folderItemList.Add(item);
                            }
                        }
                    }
                    else
                    {
                        // Later fetches then fall back on _currentPersonalKey alone, which may
                        // itself be null.
                        _lastSuccessPersonalKey = null;

                        MessageDialogs.ShowErrorMessage(result.ErrorMessage);
                    }

                    //Refresh DataGridView
                    fileListView.DataSource = _folderItemList;

                    // Clearing the selection fires SelectionChanged, which disables OK until the
                    // user picks a row again.
                    fileListView.ClearSelection();
                }
            }
        }

        /// <summary>
        /// Lowercases the name and returns true on the first term it contains. An empty terms array
        /// yields false.
        /// </summary>
        private bool matchSearch(FolderItem item, string[] terms)
        {
            foreach (string term in terms)
            {
                if (item.Name.ToLower().Contains(term))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs on the provider's Started event and shows the localized "retrieving" message until
        /// Completed hides it.
        /// </summary>
        private void startElementsRetrieving()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { startElementsRetrieving(); }));
                return;
            }

            showMessage("retrieving_elements");
        }

        private void endElementsRetrieving()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { endElementsRetrieving(); }));
                return;
            }

            hideMessage();
        }

        /// <summary>
        /// The argument is a resource key resolved by UIUtils.GetContainerLocalizedLabel against
        /// this form, not literal text.
        /// </summary>
        private void showMessage(string message)
        {
            if (lblMessages.InvokeRequired)
            {
                lblMessages.Invoke(new MethodInvoker(() => { showMessage(message); }));
                return;
            }

            lblMessages.Text = UIUtils.GetContainerLocalizedLabel(this, message);

            lblMessages.Show();

        }

        public void hideMessage()
        {
            if (lblMessages.InvokeRequired)
            {
                lblMessages.Invoke(new MethodInvoker(() => { hideMessage(); }));
                return;
            }

            lblMessages.Hide();
        }

        /// <summary>
        /// Uses the freshly typed key if there is one, otherwise the last working key. The third
        /// argument is always empty, so filtering happens locally in updateFolderList.
        /// </summary>
        private void updateListFolderItemsViews()
        {
            string currentKey = _currentPersonalKey != null ? _currentPersonalKey : _lastSuccessPersonalKey;

            _folderProvider.RetrieveItemsAsync(CurrentFolderReference, currentKey, "");
        }

        /// <summary>
        /// Takes the ItemId and NameColumn cells of each selected row. Example: breadcrumb path
        /// "Docs" and row name "Plan.docx" give FullPath "Docs\Plan.docx".
        /// </summary>
        private List<ObjectReference> getSelectedItems()
        {
            List<ObjectReference> items = new List<ObjectReference>();

            string currentPath = navigationFolderControl1.CurrentFolderPath;

            foreach (DataGridViewRow selectedItem in fileListView.SelectedRows)
            {
                var item = new ObjectReference
                {
                    id = (string)selectedItem.Cells["ItemId"].Value,
                    FullPath = string.Format("{0}\\{1}", currentPath, (string)selectedItem.Cells["NameColumn"].Value)
                };

                items.Add(item);
            }

            return items;
        }

        private bool hasItemsSelected()
        {
            return fileListView.SelectedRows.Count > 0;
        }

        /// <summary>
        /// Raised by the breadcrumb control when the user picks one of its folders.
        /// </summary>
        private void onSelectedFolder(object sender, FolderItemReference reference)
        {
            CurrentFolderReference = reference;

            updateListFolderItemsViews();
        }

        /// <summary>
        /// Fetches the folder's hint from the provider and shows the prompt modally; anything other
        /// than OK returns null, which updateFolderList treats as a cancel.
        /// </summary>
        private string getPersonalKey(string itemId)
        {
            string privateKey = null;

            string keyHint = _folderProvider.GetFolderPersonalKeyHint(itemId);

            var personalKeyDialog = new PersonalKeyRequestDialog(_sessionInfo, keyHint);

            if (personalKeyDialog.ShowDialog() == DialogResult.OK)
            {
                privateKey = personalKeyDialog.TypedPrivateKey;
            }

            return privateKey;
        }

        /// <summary>
        /// Captura la tecla enter para confirmar la selección
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter in the search box is left to its KeyUp, which runs the search, and does not
            // press the accept button.
            if (keyData == Keys.Return && txtSearchTerms.Focused)
            {
                return true;
            }
            // Enter with at least one row selected confirms the dialog directly; in every other
            // case the key falls through to the base form handling.
            if (keyData == Keys.Return && hasItemsSelected())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Does nothing at the top level, where there is no previous reference; otherwise drops the
        /// last breadcrumb before fetching the parent.
        /// </summary>
        private void onPrevFolderClick(object sender, EventArgs e)
        {
            FolderItemReference reference = navigationFolderControl1.GetPreviousFolderReference();

            if (reference != null)
            {
                navigationFolderControl1.RemoveFolder();

                this.CurrentFolderReference = reference;

                updateListFolderItemsViews();
            }

        }

        private void onLstFilesSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (hasItemsSelected())
            {
                btnOk.Enabled = true;
            }
            else
            {
                btnOk.Enabled = false;
            }
        }

        /// <summary>
        /// Example: clicking Date gives ascending, clicking it again gives descending, and a third
        /// click gives ascending again because the order is no longer Ascending. Clicking another
        /// column resets the old column's glyph.
        /// </summary>
        private void onFolderListViewHeaderRowClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridViewColumn newColumn = fileListView.Columns[e.ColumnIndex];

            DataGridViewColumn oldColumn = fileListView.SortedColumn;

            ListSortDirection direction;

            if (oldColumn != null)
            {
                // Sort the same column again, reversing the SortOrder.
                if (oldColumn == newColumn && fileListView.SortOrder == SortOrder.Ascending)
                {
                    direction = ListSortDirection.Descending;
                }
                else
                {
                    // Sort a new column and remove the old SortGlyph.
                    direction = ListSortDirection.Ascending;
                    oldColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
                }
            }
            else
            {
                direction = ListSortDirection.Ascending;
            }

            // Sort the selected column.
            fileListView.Sort(newColumn, direction);
            // The glyph is set by hand because the columns use programmatic sort mode.
            newColumn.HeaderCell.SortGlyphDirection = direction == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending;
        }

        /// <summary>
        /// Moving between cells of one row fires this and then CellMouseMove, so the row is
        /// restored and immediately repainted with the hover color.
        /// </summary>
        private void dataGridView1_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Verifies we are still inside control
            if (e.RowIndex >= 0 && e.RowIndex < fileListView.Rows.Count)
            {
                // Even rows get the plain row color and odd rows the alternating one, e.g. row 3
                // returns to WhiteSmoke.
                if (e.RowIndex % 2 == 0)
                {
                    fileListView.Rows[e.RowIndex].DefaultCellStyle.BackColor = fileListView.RowsDefaultCellStyle.BackColor;
                }
                else
                {
                    fileListView.Rows[e.RowIndex].DefaultCellStyle.BackColor = fileListView.AlternatingRowsDefaultCellStyle.BackColor;
                }
            }
        }

        private void dataGridView1_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Verifies we are still inside control
            if (e.RowIndex >= 0 && e.RowIndex < fileListView.Rows.Count)
            {
                fileListView.Rows[e.RowIndex].DefaultCellStyle.BackColor = _hoverBackColor;
            }
        }

        /// <summary>
        /// Hiding the panel refetches only when a filter was actually active, so the unfiltered
        /// folder comes back.
        /// </summary>
        private void onToggleSearchPanel(object sender, EventArgs evt)
        {
            if (isSearchPanelVisible())
            {
                setSearchPanelVisible(false);

                // if it's search terms was set, clear it
                if (!String.IsNullOrEmpty(_searchTerms))
                {
                    _searchTerms = null;

                    updateListFolderItemsViews();
                }
            }
            else
            {
                setSearchPanelVisible(true);
            }
        }

        /// <summary>
        /// Each received set goes through updateFolderList, which marshals itself onto the UI
        /// thread.
        /// </summary>
        private void onFolderProviderReceivedSet(object sender, FolderItemsProviderResult e)
        {
            updateFolderList(e);
        }

        private void onFolderProviderCompleted(object sender, EventArgs e)
        {
            endElementsRetrieving();
        }

        private void onFolderProviderStarted(object sender, EventArgs e)
        {
            startElementsRetrieving();
        }

        /// <summary>
        /// Only cells of the ComposedName column get a tooltip, holding the plain item name; the
        /// row index is used directly as an index into _folderItemList.
        /// </summary>
        private void onFolderListViewToolTipNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            if (e.RowIndex > -1 && e.ColumnIndex > -1 && fileListView.Columns[e.ColumnIndex].DataPropertyName == "ComposedName")
            {
                e.ToolTipText = _folderItemList[e.RowIndex].Name;
            }
        }

        /// <summary>
        /// OK is enabled exactly while at least one row is selected.
        /// </summary>
        private void onFolderListViewSelectionChanged(object sender, EventArgs e)
        {
            var hasSelectedItems = hasItemsSelected();
            btnOk.Enabled = hasSelectedItems;
        }

        private void onConfirmClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void onCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Acts only when exactly one row is selected. A folder row builds a reference from its
        /// ItemId, TabId and TagId cells and fetches it, with the breadcrumb added once the result
        /// arrives; any other row confirms the dialog.
        /// </summary>
        private void onMouseDoubleClickCell(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (fileListView.SelectedRows.Count == 1)
            {

                DataGridViewRow row = fileListView.SelectedRows[0];

                if ((bool)row.Cells["IsFolder"].Value)
                {
                    string folderId = (string)row.Cells["ItemId"].Value;

                    CurrentFolderReference = new FolderItemReference
                    {
                        ItemId = folderId,
                        TabId = (string)row.Cells["TabId"].Value,
                        TagId = (string)row.Cells["TagId"].Value
                    };

                    updateListFolderItemsViews();
                }
                else
                {
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    Close();
                }
            }
        }

        private void onBtnSearchClick(object sender, EventArgs e)
        {
            startSearch();
        }

        /// <summary>
        /// Stores the raw box text and refetches the current folder so the new filter is applied to
        /// fresh results.
        /// </summary>
        private void startSearch()
        {
            _searchTerms = txtSearchTerms.Text;
            updateListFolderItemsViews();
        }

        /// <summary>
        /// Renders the provider's latest result when the form first appears; a null result leaves
        /// the grid empty.
        /// </summary>
        private void onFormShowed(object sender, EventArgs e)
        {
            updateFolderList(_folderProvider.LastResult());
        }

        /// <summary>
        /// Showing the panel also empties and focuses the text box; hiding it only collapses the
        /// panel.
        /// </summary>
        private void setSearchPanelVisible(bool visible)
        {
            if (visible)
            {
                viewContainer.Panel1Collapsed = false;
                txtSearchTerms.Text = string.Empty;
                txtSearchTerms.Focus();
            }
            else
            {
                viewContainer.Panel1Collapsed = true;
            }
        }

        private bool isSearchPanelVisible()
        {
            return !viewContainer.Panel1Collapsed;
        }

        /// <summary>
        /// Fills two parallel 18-entry image tables on DataGridComposeNameCell, indexed by file
        /// type; both tables keep the same order, the second holding the personal-key variants.
        /// Because they are assigned through the type, every name cell shares them.
        /// </summary>
        private void initImages()
        {
            DataGridComposeNameCell.NormalItemImages = new Image[] {
                Resources.folder,
                Resources.folder,
                Resources.image,
                Resources.pdf,
                Resources.text,
                Resources.word,
                Resources.excel,
                Resources.powerPoint,
                Resources.file,
                Resources.file,
                Resources.video,
                Resources.file,
                Resources.file,
                Resources.oneNote,
                Resources.psd,
                Resources.visio,
                Resources.project,
                Resources.file };

            DataGridComposeNameCell.PersonalKeyItemImages = new Image[] {
                //FileType index:
                Resources.pkey_folder,      //0
                Resources.pkey_folder,      //1
                Resources.pkey_image,       //2
                Resources.pkey_pdf,         //3
                Resources.pkey_text,        //4
                Resources.pkey_word,        //5
                Resources.pkey_excel,       //6
                Resources.pkey_ppt,         //7
                Resources.pkey_file,        //8
                Resources.pkey_file,        //9
                Resources.pkey_video,       //10
                Resources.pkey_file,        //11
                Resources.pkey_file,        //12
                Resources.pkey_onenote,     //13
                Resources.pkey_psd,         //14
                Resources.pkey_visio,       //15
                Resources.pkey_project,     //16
                Resources.pkey_file         //17
            };
        }

        /// <summary>
        /// Enter in the box starts a search only when the text is not blank; the button runs
        /// startSearch without that check.
        /// </summary>
        private void onSearchKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return && !string.IsNullOrEmpty(txtSearchTerms.Text.Trim()))
            {
                startSearch();
            }
        }
    }
}
