/*
 * Lists the login screen modes and the window operations a login dialog offers, including a close
 * action and its screen position.
 */
using System;
using System.Drawing;

namespace TaldaDor.SecureOutlook
{
    public enum LoginViewType
    {
        NormalLogin = 0,
        ChangePassword = 1,
        StrongAuth = 2,
        Logout = 3
    }

    public interface ILoginDialog
    {
        void ShowOnTop();
        void Hide();
        void Close();

        void BringToFront();

        void SetCloseAction(Action action);

        Point Location
        {
            get;
            set;
        }
    }
}
