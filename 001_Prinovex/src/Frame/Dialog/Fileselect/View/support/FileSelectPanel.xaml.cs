/*
 * Provides a reusable path picker: a label, a watermarked text box, and file and folder buttons.
 * Each dependency property pushes its new value straight into the matching inner control through a
 * change callback. ControlID becomes the CommandParameter of both buttons, so one command can tell
 * which panel was clicked. A file dropped on the panel writes its path into the inner box, and
 * every change to that box, whether typed or dropped, runs OnChangedPath and sets the box's
 * opacity.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using SydeNex;

namespace Prinovex.Frame.Launcher.View.Support.FileSelect.support {
    /// <summary>
    /// FileSelectPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FileSelectPanel : UserControl {

        /// <summary>
        /// The default is an empty string, and the callback copies each new value to both buttons
        /// unchanged, null included.
        /// </summary>
        public static readonly DependencyProperty ControlIDProperty =
            DependencyProperty.Register("ControlID", typeof(string), typeof(FileSelectPanel), new FrameworkPropertyMetadata("",
                new PropertyChangedCallback((s, e) => {
                    // The as-cast and null test skip the update when the sender is not a
                    // FileSelectPanel, and every callback below uses the same guard.
                    var o = s as FileSelectPanel;
                    if(o != null) {
                        o.FileSelectButton.CommandParameter = (string)e.NewValue;
                        o.FolderSelectButton.CommandParameter = (string)e.NewValue;
                    }
                })));
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(FileSelectPanel), new FrameworkPropertyMetadata("",
                new PropertyChangedCallback((s, e) => {
                    var o = s as FileSelectPanel;
                    if(o != null) {
                        o.LabelBlock.Text = (string)e.NewValue;
                    }
                })));
        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.Register("WatermarkText", typeof(string), typeof(FileSelectPanel), new FrameworkPropertyMetadata("",
                new PropertyChangedCallback((s, e) => {
                    var o = s as FileSelectPanel;
                    if(o != null) {
                        o.WatermarkTextBlock.Text = (string)e.NewValue;
                    }
                })));
        /// <summary>
        /// Values flow one way, from this property into the inner box; this code never writes text
        /// typed or dropped into the box back to Text.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(FileSelectPanel), new FrameworkPropertyMetadata("",
                new PropertyChangedCallback((s, e) => {
                    var o = s as FileSelectPanel;
                    if(o != null) {
                        o.TextBlock.Text = (string)e.NewValue;
                    }
                })));
        /// <summary>
        /// Both enable flags default to true, so the file and folder buttons start enabled until
        /// something sets them false.
        /// </summary>
        public static readonly DependencyProperty IsEnabledFileProperty =
            DependencyProperty.Register("IsEnabledFile", typeof(bool), typeof(FileSelectPanel), new FrameworkPropertyMetadata(true,
                new PropertyChangedCallback((s, e) => {
                    var o = s as FileSelectPanel;
                    if(o != null) {
                        o.FileSelectButton.IsEnabled = (bool)e.NewValue;
                    }
                })));
        public static readonly DependencyProperty IsEnabledDirectoryProperty =
            DependencyProperty.Register("IsEnabledDirectory", typeof(bool), typeof(FileSelectPanel), new FrameworkPropertyMetadata(true,
                new PropertyChangedCallback((s, e) => {
                    var o = s as FileSelectPanel;
                    if(o != null) {
                        o.FolderSelectButton.IsEnabled = (bool)e.NewValue;
                    }
                })));
        public Action OnChangedPath { get; set; }
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public FileSelectPanel() {
            InitializeComponent();
            // The subscription comes after InitializeComponent because the named TextBlock box
            // exists only once the XAML has loaded; the handler passes OnChangedPath to
            // MethodEx.execute rather than invoking it directly.
            this.TextBlock.TextChanged += (s, e) => { MethodEx.execute(OnChangedPath); };
        }

        private void onDragOver(object sender, DragEventArgs args) {
            DragDropEffects effect = DragDropEffects.None;
            // Only a file-drop payload, with format conversion allowed, gets the Copy effect and
            // any other drag shows None; marking the event handled stops it from travelling
            // further along the route.
            if(args.Data.GetDataPresent(DataFormats.FileDrop, true)) {
                effect = DragDropEffects.Copy;
            }
            args.Effects = effect;
            args.Handled = true;
        }

        private void onDrop(object sender, System.Windows.DragEventArgs args) {
            var files = args.Data.GetData(DataFormats.FileDrop) as string[];
            // When several files are dropped only the first path is kept, so dropping a.txt and
            // b.txt leaves a.txt in the box, and a missing or empty list changes nothing.
            if(files != null && files.Length > 0) {
                this.TextBlock.Text = files[0];
                // Putting the caret at the end and scrolling to the right edge of its character
                // rectangle keeps the tail of a long path, usually the file name, in view.
                this.TextBlock.CaretIndex = this.TextBlock.Text.Length;
                var rect = this.TextBlock.GetRectFromCharacterIndex(this.TextBlock.CaretIndex);
                this.TextBlock.ScrollToHorizontalOffset(rect.Right);
            }
        }

        private void onChangedText(object sender, TextChangedEventArgs args) {
            // The box is drawn at half opacity when empty() reports its text empty, and fully
            // opaque otherwise.
            this.TextBlock.Opacity = this.TextBlock.Text.empty() ? 0.5 : 1;
        }

        public string ControlID {
            get { return (string)GetValue(ControlIDProperty); }
            set { SetValue(ControlIDProperty, value); }
        }

        public string Label {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public string WatermarkText {
            get { return (string)GetValue(WatermarkTextProperty); }
            set { SetValue(WatermarkTextProperty, value); }
        }

        public string Text {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsEnabledFile {
            get { return (bool)GetValue(IsEnabledFileProperty); }
            set { SetValue(IsEnabledFileProperty, value); }
        }

        public bool IsEnabledDirectory {
            get { return (bool)GetValue(IsEnabledDirectoryProperty); }
            set { SetValue(IsEnabledDirectoryProperty, value); }
        }
    }
}
