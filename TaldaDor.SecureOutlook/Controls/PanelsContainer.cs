using System.Collections.Generic;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
    /// <summary>
    /// Shows one view at a time, out of the views added in order, above a confirm button.
    /// </summary>
    public partial class PanelsContainer : UserControl
    {
        private List<LoginControl> _views = new List<LoginControl>();
        private int _currentView = -1;

        public PanelsContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Index of the visible view, in the order the views were added.
        /// </summary>
        public int CurrentView
        {
            get { return _currentView; }
            set { setCurrentView(value); }
        }

        public Button ConfirmButton
        {
            get { return btnConfirm; }
        }

        public LoginControl GetCurrentControl()
        {
            return (_currentView >= 0 && _currentView < _views.Count) ? _views[_currentView] : null;
        }

        public T GetCurrentControl<T>() where T : LoginControl
        {
            return (T)GetCurrentControl();
        }

        protected void resetViews()
        {
            pnlViews.Controls.Clear();
            foreach (LoginControl view in _views)
            {
                view.Dispose();
            }
            _views.Clear();
            _currentView = -1;
        }

        protected void addView(LoginControl view)
        {
            view.Dock = DockStyle.Fill;
            view.Visible = false;
            _views.Add(view);
            pnlViews.Controls.Add(view);
        }

        private void setCurrentView(int index)
        {
            for (int i = 0; i < _views.Count; i++)
            {
                _views[i].Visible = (i == index);
            }
            _currentView = index;
            // A view shows up cleared; the button too, which a view without a confirm action hides again.
            GetCurrentControl()?.Reset();
            btnConfirm.Show();
        }
    }
}
