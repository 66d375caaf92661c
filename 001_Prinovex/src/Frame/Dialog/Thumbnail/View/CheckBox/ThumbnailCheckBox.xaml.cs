/*
 * Code-behind for a check box control that forwards three XAML-wired events (border mouse-down,
 * checked and unchecked) to caller-assigned Action properties, each handed to MethodEx.execute
 * without arguments.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SydeNex;

namespace Prinovex.Frame.Dialog.Thumbnail.View.CheckBox
{
    /// <summary>
    /// ThumbnailCheckBox.xaml の相互作用ロジック
    /// </summary>
    public partial class ThumbnailCheckBox
    {



        /// <summary>
        /// Read when the event fires, not at construction, so an owner may assign or replace these
        /// actions at any time.
        /// </summary>
        public Action Border_MouseLeftButtonDown { get; set; }
        public Action Checkbox_Checked { get; set; }
        public Action Checkbox_Unchecked { get; set; }



        public ThumbnailCheckBox()
        {
            InitializeComponent();
        }



        private void border_MouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            MethodEx.execute(Border_MouseLeftButtonDown);
        }
        private void checkbox_Checked(object sender, RoutedEventArgs args)
        {
            MethodEx.execute(Checkbox_Checked);
        }
        private void checkbox_Unchecked(object sender, RoutedEventArgs args)
        {
            MethodEx.execute(Checkbox_Unchecked);
        }
    }
}
