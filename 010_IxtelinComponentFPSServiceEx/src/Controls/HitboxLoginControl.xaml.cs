/*
 * Logs into Hitbox with a user name and password. Save builds a HitboxLoginParameter, asks the
 * Hitbox streaming wrapper for a token, and raises LoginSuccess with the token text or shows the
 * failure tip. Cancel raises Cancel.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Ixtelin.Evnelia.Model.FPS;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Component.FPSServiceEx.Controls
{
    /// <summary>
    /// HitboxLoginControl.xaml 的交互逻辑
    /// </summary>
    public partial class HitboxLoginControl : UserControl
    {
        public event EventHandler Cancel;
        public event EventHandler<string> LoginSuccess;


        public HitboxLoginControl()
        {
            InitializeComponent();
        }

        private void RaiseLoginSuccess(string parameter)
        {
            LoginSuccess?.Invoke(this, parameter);
        }

        private void RaiseCancel()
        {
            Cancel?.Invoke(this, new EventArgs());
        }


        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Hides any earlier failure message before the new attempt.
            tips.Visibility = Visibility.Collapsed;
            var btn = sender as Button;
            // Disabled while the token request is in flight so repeated clicks do not send
            // parallel logins.
            btn.IsEnabled = false;
            var userName = txtUserName.Text;
            var password = txtPassword.Password;
            var parameter = new HitboxLoginParameter { login = userName, pass = password };
            // The as-cast yields null when the registered wrapper is not a HitboxWrapper, and the
            // method then returns at once.
            var wrapper = FPSService.Instance.GetStreamingWrapper(StreamingPlatform.Hitbox) as HitboxWrapper;
            if (wrapper == null)
                return;
            var token = await wrapper.GetToken(parameter);
            // A null or empty Result is treated as a failed login.
            if (!string.IsNullOrEmpty(token.Result))
                RaiseLoginSuccess(token.Result);
            else
                tips.Visibility = Visibility.Visible;
            btn.IsEnabled = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            RaiseCancel();
        }
    }
}
