/*
 * Code-behind for a progress window that loads its XAML layout and, when closed, runs a callback
 * supplied through ClosedAction.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Dialog.Progress.View
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml
    /// </summary>
    public partial class ProgressView : Window
    {
        public ProgressView()
        {
            InitializeComponent();
        }
        private void onClosed(object sender, EventArgs e)
        {
            // ClosedAction must be assigned before the window closes, because it is invoked here
            // without a null check.
            this.ClosedAction();
        }
        public Action ClosedAction { get; set; }
    }
}
