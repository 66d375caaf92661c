/*
 * Keeps two text elements from the XAML, NameLabel and ItemLabel, in step with three dependency
 * properties. Each property's change callback copies the current value into its element, so a
 * value set from code or a binding shows up on screen. TextFontSize sets the size of both elements
 * at once.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    /// <summary>
    /// NamedLabel.xaml の相互作用ロジック
    /// </summary>
    public partial class NamedLabel : UserControl
    {
        /// <summary>
        /// 項目名
        /// </summary>
        public static readonly DependencyProperty
             NameTextProperty = DependencyProperty.Register("NameText", typeof(string), typeof(NamedLabel),
                new FrameworkPropertyMetadata("項目名：", onChangedName));
        /// <summary>
        /// The getter appends a full-width colon to the stored string, so a stored "Width" reads
        /// back and displays as "Width："; the stored value itself has no suffix.
        /// </summary>
        public string NameText { get => (string)GetValue(NameTextProperty) + "："; set => SetValue(NameTextProperty, value); }    
        private static void onChangedName(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Reads NameText through the getter rather than args.NewValue so that the colon suffix
            // reaches the label. WPF skips this callback for the default value, so the label keeps
            // what InitializeComponent gave it until NameText first changes.
            var self = obj as NamedLabel;
            if (self != null)
            {
                self.NameLabel.Text = self.NameText;
            }
        }

        /// <summary>
        /// 名前 と 項目 の　ラベル の サイズ
        /// </summary>
        public static readonly DependencyProperty
             TextFontSizeProperty = DependencyProperty.Register("TextFontSize", typeof(int), typeof(NamedLabel),
                new FrameworkPropertyMetadata(14, onChangedTextFontSize));
        public int TextFontSize { get => (int)GetValue(TextFontSizeProperty); set => SetValue(TextFontSizeProperty, value); }
        private static void onChangedTextFontSize(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var self = obj as NamedLabel;
            if (self != null)
            {
                // The int widens to double for FontSize; both elements are set from the same
                // value, so they keep one shared size.
                self.NameLabel.FontSize = self.TextFontSize;
                self.ItemLabel.FontSize = self.TextFontSize;
            }
        }

        /// <summary>
        /// 項目
        /// </summary>
        public static readonly DependencyProperty
              ItemTextProperty = DependencyProperty.Register("ItemText", typeof(string), typeof(NamedLabel),
                 new FrameworkPropertyMetadata("内容", onChangedItem));
        public string ItemText { get => (string)GetValue(ItemTextProperty); set => SetValue(ItemTextProperty, value); }
        private static void onChangedItem(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Like the other callbacks, this runs only on an actual change and is not called for
            // the default "内容".
            var self = obj as NamedLabel;
            if (self != null)
            {
                self.ItemLabel.Text = self.ItemText;
            }
        }


        /// <summary>
        /// InitializeComponent creates NameLabel and ItemLabel, which the change callbacks write
        /// into.
        /// </summary>
        public NamedLabel()
        {
            InitializeComponent();
        }
    }
}
