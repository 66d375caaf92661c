/*
 * User control that forwards a left-button release on its check list, caught in the tunnelling
 * preview phase, to a caller-assigned action through MethodEx.execute.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SydeNex;

namespace Prinovex.Frame.Dialog.Thumbnail.View.Support.ListBox
{
    /// <summary>
    /// ListBoxView.xaml の相互作用ロジック
    /// </summary>
    public partial class ListBoxView : UserControl
    {
        /// <summary>
        /// Read at event time, so it can be assigned or swapped after construction.
        /// </summary>
        public Action CheckList_PreviewMouseLeftButtonUp { get; set; }



        public ListBoxView()
        {
            InitializeComponent();
        }



        private void checkList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            MethodEx.execute(CheckList_PreviewMouseLeftButtonUp);
        }
    }
}
