/*
 * A plain form for a custom RTMP target. Save raises LoginSuccess with the RTMP URL, stream key
 * and share URL from the three text boxes, and Cancel raises Cancel.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Component.FPSServiceEx.Controls
{
    /// <summary>
    /// CustomRTMPControl.xaml 的交互逻辑
    /// </summary>
    public partial class CustomRTMPControl : UserControl
    {
        public event EventHandler Cancel;
        public event EventHandler<CustomRTMPParameter> LoginSuccess;

        public CustomRTMPControl()
        {
            InitializeComponent();
        }

        private void RaiseLoginSuccess(CustomRTMPParameter parameter)
        {
            LoginSuccess?.Invoke(this, parameter);
        }

        private void RaiseCancel()
        {
            Cancel?.Invoke(this, new EventArgs());
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Values go out exactly as typed, with no validation, and an untouched box yields an
            // empty string.
            RaiseLoginSuccess(new CustomRTMPParameter { RtmpURL=txtRTMP.Text, ShareURL=txtShare.Text,StreamKey=txtKey.Text });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            RaiseCancel();
        }
    }
}
