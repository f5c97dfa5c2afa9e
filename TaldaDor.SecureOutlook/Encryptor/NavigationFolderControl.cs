/*
 * Shows a navigation path as one unwrapped row of FolderControl entries in a FlowLayoutPanel, the
 * last entry being the current folder. AddFolder appends an entry, RemoveFolder drops the last,
 * and clicking an entry discards every entry after it and raises SelectedFolder with the clicked
 * folder's reference. Paths are rebuilt on demand by joining RootPath with each entry's name. When
 * the panel lays out and the entries are wider than it, the last one or two are resized and
 * earlier ones are hidden from the end backwards. Every panel child is cast to FolderControl.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Encryptor
{
    /// <summary>
    /// The NavigationFolderControl class representing a navigable folder structure.
    /// </summary>
    public class NavigationFolderControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;

        #region "Constructors"

        /// <summary>
        /// Constructor
        /// </summary>
        public NavigationFolderControl()
        {
            InitializeComponent();
            // With an empty root, paths start with a separator, e.g. folders A and B give "\A\B".
            RootPath = "";
        }

        #endregion
        #region "Properties"

        /// <summary>
        /// The base path from where the navigation must start.
        /// </summary>
        public string RootPath { get; set; }

        /// <summary>
        /// Gets the full path of the current folder.
        /// </summary>
        public string CurrentFolderPath
        {
            // Without arguments the path ends at the last entry, so it is the current folder's
            // path; it is RootPath alone when no entries exist.
            get { return calculateFullPath(); }
        }

        /// <summary>
        /// Gets the database reference of the current folder.
        /// </summary>
        public FolderItemReference CurrentFolderReference
        {
            get
            {
                // Null when no folder has been added.
                FolderControl lastFolderControl = getCurrentFolderControl();
                if (lastFolderControl != null)
                {
                    return lastFolderControl.FolderReference;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the name of the current folder.
        /// </summary>
        public string CurrentFolderName
        {
            get
            {
                FolderControl lastFolderControl = getCurrentFolderControl();
                if (lastFolderControl != null)
                {
                    return lastFolderControl.FolderName;
                }
                return null;
            }
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// Adds a new folder to the navigation tree.
        /// </summary>
        /// <param name="folderName">Folder name.</param>
        /// <param name="folderReference">Database reference to this folder.</param>
        public void AddFolder(string folderName, FolderItemReference folderReference)
        {
            FolderControl _folderControl = new FolderControl();
            _folderControl.FolderName = folderName;
            _folderControl.Font = this.Font;
            // The path is computed before the entry joins the panel, so the new name appears once
            // at the end; adding first would repeat it.
            _folderControl.FolderPath = calculateFullPath(folderName);
            _folderControl.FolderReference = folderReference;
            _folderControl.AutoSize = false;
            _folderControl.Height = flowLayoutPanel.Height;
            _folderControl.Margin = new Padding(0);
            // FolderControl raises Click when its name label is clicked, which reaches
            // onFolderClick with the entry as sender.
            _folderControl.Click += onFolderClick;
            flowLayoutPanel.Controls.Add(_folderControl);
        }

        /// <summary>
        /// Obtains a reference to the folder preceding the current one.
        /// </summary>
        public FolderItemReference GetPreviousFolderReference()
        {
            // With fewer than two entries there is no previous folder and null is returned.
            if (flowLayoutPanel.Controls.Count >= 2)
            {
                return ((FolderControl)flowLayoutPanel.Controls[flowLayoutPanel.Controls.Count - 2]).FolderReference;
            }
            return null;
        }

        /// <summary>
        /// Removes the last folder added to the navigation tree.
        /// </summary>
        public void RemoveFolder()
        {
            // The first entry is never removed by this method; the removed entry is also disposed.
            if (flowLayoutPanel.Controls.Count >= 2)
            {
                Control removed = flowLayoutPanel.Controls[flowLayoutPanel.Controls.Count - 1];
                flowLayoutPanel.Controls.RemoveAt(flowLayoutPanel.Controls.Count - 1);
                removed.Dispose();
            }
        }

        #endregion

        #region "Private Methods"

        private FolderControl getCurrentFolderControl()
        {
            FolderControl lastFolderControl = null;
            if (flowLayoutPanel.Controls.Count > 0)
            {
                lastFolderControl = (FolderControl)flowLayoutPanel.Controls[flowLayoutPanel.Controls.Count - 1];
            }
            return lastFolderControl;
        }

        /// <summary>
        /// Appends a backslash and each entry's name to the root (rootPath if given, else
        /// RootPath), then lastFolder if given; e.g. root "C:", entries "A" and "B" and lastFolder
        /// "C" yield "C:\A\B\C".
        /// </summary>
        private string calculateFullPath(string lastFolder = null, string rootPath = null)
        {
            string folderPath = rootPath == null ? RootPath : rootPath;
            for (int i = 0; i < flowLayoutPanel.Controls.Count; i++)
            {
                FolderControl _control = (FolderControl)flowLayoutPanel.Controls[i];
                folderPath += "\\" + _control.FolderName;
            }
            if (lastFolder != null)
            {
                folderPath += "\\" + lastFolder;
            }
            return folderPath;
        }

        private void onFolderClick(object sender, EventArgs e)
        {
            FolderControl _control = (FolderControl)sender;
            // Trimming happens before the event is raised, so handlers already see the clicked
            // folder as current.
            removeControlsAfter(_control);
            raiseFolderClick(_control.FolderReference);
        }

        private void removeControlsAfter(Control targetControl)
        {
            // If the control is not in the panel its index is -1 and nothing is removed. Each
            // removal shifts later children down, so the loop keeps removing at the same index
            // until the count reaches it; layout is suspended so the panel lays out once at the
            // end.
            int targetControlIndex = flowLayoutPanel.Controls.IndexOf(targetControl);
            flowLayoutPanel.SuspendLayout();
            if (targetControlIndex != -1)
            {
                targetControlIndex++;
                while (targetControlIndex < flowLayoutPanel.Controls.Count)
                {
                    Control removed = flowLayoutPanel.Controls[targetControlIndex];
                    flowLayoutPanel.Controls.RemoveAt(targetControlIndex);
                    removed.Dispose();
                }
            }
            flowLayoutPanel.ResumeLayout();
        }

        private void flowLayoutPanel1_Layout(object sender, LayoutEventArgs e)
        {
            flowLayoutPanel.SuspendLayout();
            if (getTotalsControlsWidth(0) > flowLayoutPanel.Width)
            {
                // Reached only when the summed width exceeds the panel, which needs at least one
                // entry, so the last entry can be indexed.
                int usedSpace = resizeLastFoldersControls();
                // usedSpace already counts the last two folders (the last one only, with one or two
                // entries), so the others start before them.
                if (flowLayoutPanel.Controls.Count > 2)
                {
                    showHideAnotherControls(flowLayoutPanel.Controls.Count - 3, usedSpace);
                }
                else
                {
                    // With two entries the last already fills the panel, so the walk from index 0
                    // hides the first; with one entry the start is -1 and nothing is walked.
                    showHideAnotherControls(flowLayoutPanel.Controls.Count - 2, usedSpace);
                }
            }
            else
            {
                // When all entries fit, any hidden by an earlier layout are shown again.
                showAllControls();
            }
            flowLayoutPanel.ResumeLayout();
        }

        void showHideAnotherControls(int startIndex, int usedSpace)
        {
            // Walks toward the first entry; each is shown if the space used before it is under the
            // panel width, even if it then runs past the edge. Hidden widths are still added and
            // usedSpace only grows, so once one entry is hidden all earlier ones are too. E.g.
            // panel 449, usedSpace 300, widths 100 then 80: both shown, ending at 480.
            for (int i = startIndex; i >= 0; i--)
            {
                if (usedSpace < flowLayoutPanel.Width)
                {
                    flowLayoutPanel.Controls[i].Show();
                }
                else
                {
                    flowLayoutPanel.Controls[i].Hide();
                }
                usedSpace += flowLayoutPanel.Controls[i].Width;
            }
        }

        private int resizeLastFoldersControls()
        {
            int usedSpace = 0;
            int lastControlIndex = flowLayoutPanel.Controls.Count - 1;
            FolderControl lastFolderControl = (FolderControl)flowLayoutPanel.Controls[lastControlIndex];

            // With three or more entries, if the last two together are wider than the panel they
            // split it two thirds and one third, e.g. 449 gives 299 and 149; otherwise both return
            // to their natural widths.
            if (flowLayoutPanel.Controls.Count > 2)
            {
                FolderControl preLastFolderControl = (FolderControl)flowLayoutPanel.Controls[lastControlIndex - 1];
                int totalWidth = flowLayoutPanel.Width;
                if (getTotalsControlsWidth(lastControlIndex - 1) > totalWidth)
                {
                    int firstItemWidth = (int)(totalWidth * (2.0f / 3.0f));
                    int secondItemWidth = (int)(totalWidth * (1.0f / 3.0f));

                    lastFolderControl.Width = firstItemWidth;
                    preLastFolderControl.Width = secondItemWidth;
                    usedSpace = totalWidth;
                }
                else
                {
                    lastFolderControl.AdjustControlSize();
                    preLastFolderControl.AdjustControlSize();
                    usedSpace = lastFolderControl.Width + preLastFolderControl.Width;
                }
            }
            else
            {
                // With one or two entries the last entry is stretched to the full panel width, and
                // that width is returned.
                lastFolderControl.AdjustControlSize();
                usedSpace = lastFolderControl.Width = flowLayoutPanel.Width;
            }

            return usedSpace;
        }
        /// <summary>
        /// Sums widths from startIndex to the end, hidden entries included.
        /// </summary>
        private int getTotalsControlsWidth(int startIndex)
        {
            int totalWidth = 0;
            for (int i = startIndex; i < flowLayoutPanel.Controls.Count; i++)
            {
                totalWidth += flowLayoutPanel.Controls[i].Width;
            }
            return totalWidth;
        }

        private void showAllControls()
        {
            foreach (Control control in flowLayoutPanel.Controls)
            {
                control.Show();
            }
        }

        #endregion

        #region "Folder Click Event"

        /// <summary>
        /// The folder click event.
        /// </summary>
        public event EventHandler<FolderItemReference> SelectedFolder;
        private void raiseFolderClick(FolderItemReference folderReference)
        {
            if (SelectedFolder != null)
            {
                SelectedFolder(this, folderReference);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(449, 42);
            this.flowLayoutPanel.TabIndex = 0;
            this.flowLayoutPanel.WrapContents = false;
            this.flowLayoutPanel.Layout += new System.Windows.Forms.LayoutEventHandler(this.flowLayoutPanel1_Layout);
            // 
            // NavigationFolderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel);
            this.Name = "NavigationFolderControl";
            this.Size = new System.Drawing.Size(449, 42);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
