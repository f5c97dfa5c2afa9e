using TaldaDor.SecureOutlook;

namespace TaldaDor.SecureOutlook.Encryptor
{
    partial class FileSelectorDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileSelectorDialog));
            this.fileListView = new System.Windows.Forms.DataGridView();
            this.composedNameDataGridViewTextBoxColumn = new TaldaDor.SecureOutlook.DataGridComposedNameColumn();
            this.NameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HasPersonalKey = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.TagId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TabId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ItemId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IsFolder = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dateDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ItemType = new TaldaDor.SecureOutlook.DataGridFileTypeDataColumn();
            this.sizeDataGridViewTextBoxColumn = new TaldaDor.SecureOutlook.DataGridFileSizeColumn();
            this.folderItemListModelBindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.folderItemListModelBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.btnUpperFolder = new System.Windows.Forms.Button();
            this.btnToggleSearch = new System.Windows.Forms.Button();
            this.navigationFolderControl1 = new NavigationFolderControl();
            this.viewContainer = new System.Windows.Forms.SplitContainer();
            this.btnSearch = new System.Windows.Forms.Button();
            this.txtSearchTerms = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.lblMessages = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.folderItemListModelBindingSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.folderItemListModelBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewContainer)).BeginInit();
            this.viewContainer.Panel1.SuspendLayout();
            this.viewContainer.Panel2.SuspendLayout();
            this.viewContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // fileListView
            // 
            this.fileListView.AllowUserToAddRows = false;
            this.fileListView.AllowUserToDeleteRows = false;
            this.fileListView.AllowUserToOrderColumns = true;
            this.fileListView.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            this.fileListView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.fileListView.AutoGenerateColumns = false;
            this.fileListView.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.fileListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.fileListView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.fileListView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.fileListView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.composedNameDataGridViewTextBoxColumn,
            this.NameColumn,
            this.HasPersonalKey,
            this.TagId,
            this.TabId,
            this.ItemId,
            this.IsFolder,
            this.dateDataGridViewTextBoxColumn,
            this.ItemType,
            this.sizeDataGridViewTextBoxColumn});
            this.fileListView.DataSource = this.folderItemListModelBindingSource1;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.fileListView.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.fileListView, "fileListView");
            this.fileListView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.fileListView.Name = "fileListView";
            this.fileListView.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.ControlLight;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.fileListView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.fileListView.RowHeadersVisible = false;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.White;
            this.fileListView.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.fileListView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.fileListView.ShowCellErrors = false;
            this.fileListView.ShowEditingIcon = false;
            this.fileListView.ShowRowErrors = false;
            this.fileListView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.onMouseDoubleClickCell);
            this.fileListView.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellMouseLeave);
            this.fileListView.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseMove);
            this.fileListView.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.onFolderListViewToolTipNeeded);
            this.fileListView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.onFolderListViewHeaderRowClick);
            this.fileListView.SelectionChanged += new System.EventHandler(this.onFolderListViewSelectionChanged);
            // 
            // composedNameDataGridViewTextBoxColumn
            // 
            this.composedNameDataGridViewTextBoxColumn.DataPropertyName = "ComposedName";
            dataGridViewCellStyle5.Padding = new System.Windows.Forms.Padding(16, 0, 0, 0);
            this.composedNameDataGridViewTextBoxColumn.DefaultCellStyle = dataGridViewCellStyle5;
            resources.ApplyResources(this.composedNameDataGridViewTextBoxColumn, "composedNameDataGridViewTextBoxColumn");
            this.composedNameDataGridViewTextBoxColumn.Name = "composedNameDataGridViewTextBoxColumn";
            this.composedNameDataGridViewTextBoxColumn.ReadOnly = true;
            this.composedNameDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.composedNameDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // NameColumn
            // 
            this.NameColumn.DataPropertyName = "Name";
            resources.ApplyResources(this.NameColumn, "NameColumn");
            this.NameColumn.Name = "NameColumn";
            this.NameColumn.ReadOnly = true;
            // 
            // HasPersonalKey
            // 
            this.HasPersonalKey.DataPropertyName = "HasPersonalKey";
            resources.ApplyResources(this.HasPersonalKey, "HasPersonalKey");
            this.HasPersonalKey.Name = "HasPersonalKey";
            this.HasPersonalKey.ReadOnly = true;
            // 
            // TagId
            // 
            this.TagId.DataPropertyName = "TagId";
            resources.ApplyResources(this.TagId, "TagId");
            this.TagId.Name = "TagId";
            this.TagId.ReadOnly = true;
            // 
            // TabId
            // 
            this.TabId.DataPropertyName = "TabId";
            resources.ApplyResources(this.TabId, "TabId");
            this.TabId.Name = "TabId";
            this.TabId.ReadOnly = true;
            // 
            // ItemId
            // 
            this.ItemId.DataPropertyName = "ItemId";
            resources.ApplyResources(this.ItemId, "ItemId");
            this.ItemId.Name = "ItemId";
            this.ItemId.ReadOnly = true;
            // 
            // IsFolder
            // 
            this.IsFolder.DataPropertyName = "IsFolder";
            resources.ApplyResources(this.IsFolder, "IsFolder");
            this.IsFolder.Name = "IsFolder";
            this.IsFolder.ReadOnly = true;
            // 
            // dateDataGridViewTextBoxColumn
            // 
            this.dateDataGridViewTextBoxColumn.DataPropertyName = "Date";
            resources.ApplyResources(this.dateDataGridViewTextBoxColumn, "dateDataGridViewTextBoxColumn");
            this.dateDataGridViewTextBoxColumn.Name = "dateDataGridViewTextBoxColumn";
            this.dateDataGridViewTextBoxColumn.ReadOnly = true;
            this.dateDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // ItemType
            // 
            this.ItemType.DataPropertyName = "ItemType";
            resources.ApplyResources(this.ItemType, "ItemType");
            this.ItemType.Name = "ItemType";
            this.ItemType.ReadOnly = true;
            this.ItemType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ItemType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // sizeDataGridViewTextBoxColumn
            // 
            this.sizeDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.sizeDataGridViewTextBoxColumn.DataPropertyName = "Size";
            resources.ApplyResources(this.sizeDataGridViewTextBoxColumn, "sizeDataGridViewTextBoxColumn");
            this.sizeDataGridViewTextBoxColumn.Name = "sizeDataGridViewTextBoxColumn";
            this.sizeDataGridViewTextBoxColumn.ReadOnly = true;
            this.sizeDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.sizeDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // folderItemListModelBindingSource1
            // 
            this.folderItemListModelBindingSource1.DataSource = typeof(TaldaDor.SecureOutlook.Encryptor.FolderItemListModel);
            // 
            // folderItemListModelBindingSource
            // 
            this.folderItemListModelBindingSource.DataSource = typeof(TaldaDor.SecureOutlook.Encryptor.FolderItemListModel);
            // 
            // btnUpperFolder
            // 
            this.btnUpperFolder.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.btnUpperFolder, "btnUpperFolder");
            this.btnUpperFolder.Image = global::TaldaDor.SecureOutlook.Properties.Resources.ArrowUp_small;
            this.btnUpperFolder.Name = "btnUpperFolder";
            this.btnUpperFolder.UseVisualStyleBackColor = true;
            this.btnUpperFolder.Click += new System.EventHandler(this.onPrevFolderClick);
            // 
            // btnToggleSearch
            // 
            this.btnToggleSearch.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.btnToggleSearch, "btnToggleSearch");
            this.btnToggleSearch.Image = global::TaldaDor.SecureOutlook.Properties.Resources.search_small;
            this.btnToggleSearch.Name = "btnToggleSearch";
            this.btnToggleSearch.UseVisualStyleBackColor = true;
            this.btnToggleSearch.Click += new System.EventHandler(this.onToggleSearchPanel);
            // 
            // navigationFolderControl1
            // 
            this.navigationFolderControl1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.navigationFolderControl1, "navigationFolderControl1");
            this.navigationFolderControl1.Name = "navigationFolderControl1";
            this.navigationFolderControl1.RootPath = "";
            this.navigationFolderControl1.SelectedFolder += new System.EventHandler<TaldaDor.SecureOutlook.Encryptor.FolderItemReference>(this.onSelectedFolder);
            // 
            // viewContainer
            // 
            resources.ApplyResources(this.viewContainer, "viewContainer");
            this.viewContainer.Name = "viewContainer";
            // 
            // viewContainer.Panel1
            // 
            this.viewContainer.Panel1.Controls.Add(this.btnSearch);
            this.viewContainer.Panel1.Controls.Add(this.txtSearchTerms);
            // 
            // viewContainer.Panel2
            // 
            this.viewContainer.Panel2.Controls.Add(this.fileListView);
            // 
            // btnSearch
            // 
            this.btnSearch.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(68)))), ((int)(((byte)(122)))));
            resources.ApplyResources(this.btnSearch, "btnSearch");
            this.btnSearch.ForeColor = System.Drawing.Color.White;
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.UseVisualStyleBackColor = false;
            this.btnSearch.Click += new System.EventHandler(this.onBtnSearchClick);
            // 
            // txtSearchTerms
            // 
            resources.ApplyResources(this.txtSearchTerms, "txtSearchTerms");
            this.txtSearchTerms.Name = "txtSearchTerms";
            this.txtSearchTerms.KeyUp += new System.Windows.Forms.KeyEventHandler(this.onSearchKeyUp);
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.White;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.FlatAppearance.BorderColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.ForeColor = System.Drawing.Color.DimGray;
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.onCancelClick);
            // 
            // btnOk
            // 
            this.btnOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(2)))), ((int)(((byte)(142)))), ((int)(((byte)(205)))));
            this.btnOk.FlatAppearance.BorderColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.ForeColor = System.Drawing.Color.White;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = false;
            this.btnOk.Click += new System.EventHandler(this.onConfirmClick);
            // 
            // lblMessages
            // 
            resources.ApplyResources(this.lblMessages, "lblMessages");
            this.lblMessages.Name = "lblMessages";
            // 
            // FileSelectorDialog
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.CancelButton = this.btnClose;
            this.Controls.Add(this.lblMessages);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.viewContainer);
            this.Controls.Add(this.navigationFolderControl1);
            this.Controls.Add(this.btnToggleSearch);
            this.Controls.Add(this.btnUpperFolder);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileSelectorDialog";
            this.Shown += new System.EventHandler(this.onFormShowed);
            ((System.ComponentModel.ISupportInitialize)(this.fileListView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.folderItemListModelBindingSource1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.folderItemListModelBindingSource)).EndInit();
            this.viewContainer.Panel1.ResumeLayout(false);
            this.viewContainer.Panel1.PerformLayout();
            this.viewContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.viewContainer)).EndInit();
            this.viewContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnUpperFolder;
        private System.Windows.Forms.Button btnToggleSearch;
        private NavigationFolderControl navigationFolderControl1;
        private System.Windows.Forms.SplitContainer viewContainer;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.TextBox txtSearchTerms;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.BindingSource folderItemListModelBindingSource;
        private System.Windows.Forms.Label lblMessages;
        private System.Windows.Forms.BindingSource folderItemListModelBindingSource1;
        private System.Windows.Forms.DataGridView fileListView;
        private DataGridComposedNameColumn composedNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn NameColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn HasPersonalKey;
        private System.Windows.Forms.DataGridViewTextBoxColumn TagId;
        private System.Windows.Forms.DataGridViewTextBoxColumn TabId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ItemId;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsFolder;
        private System.Windows.Forms.DataGridViewTextBoxColumn dateDataGridViewTextBoxColumn;
        private DataGridFileTypeDataColumn ItemType;
        private DataGridFileSizeColumn sizeDataGridViewTextBoxColumn;
    }
}
