/*
 * Forwards the control's mouse-down and right-button-down handlers to delegates that the owner
 * assigns, so the owner decides what a click does.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prinovex.Frame.Support.Rect.View
{
    /// <summary>
    /// CreateRect.xaml の相互作用ロジック
    /// </summary>
    public partial class CreateRect : UserControl
    {
        public CreateRect()
        {
            InitializeComponent();
        }

        public Action<object, MouseEventArgs> mouseDown { get; set; }
        private void MouseDown(object sender, MouseEventArgs e)
        {
            // Called without a null check, so mouseDown needs to be assigned before the control
            // can be clicked.
            mouseDown(sender, e);
        }

        public Action<object, MouseEventArgs> mouseRightButtonDown { get; set; }
        private void MouseRightButtonDown(object sender, MouseEventArgs e)
        {
            // The same holds for mouseRightButtonDown.
            mouseRightButtonDown(sender, e);
        }
    }
}
