/*
 * Relays the user's choices in the zoom, loupe and misalignment-correction combo boxes to
 * callbacks that the owning code assigns. Each selection handler reads the box's SelectedIndex and
 * hands it, with the matching Action property, to MethodEx.execute. The zoom box also passes its
 * typed text when Return is pressed. Handlers are attached in the constructor, so the callbacks
 * can be set or replaced at any time afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;
using SydeNex;

namespace Prinovex.Frame.Main.View
{
    /// <summary>
    /// MainWindowDisplayTool.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindowDisplayTool : UserControl
    {
        public MainWindowDisplayTool()
        {
            // The named combo boxes exist only after this call, so the subscriptions below must
            // come after it.
            InitializeComponent();

            ImageZoomComboBox.SelectionChanged += ImageZoomComboBoxSelectionChanged;
            ImageZoomComboBox.PreviewKeyDown += ImageZoomComboBoxPreviewKeyDown;
            LoupeComboBox.SelectionChanged += LoupeComboBoxSelectionChanged;
            MisalignmentCorrectionLevelComboBox.SelectionChanged += MisalignmentCorrectionLevelComboBoxSelectionChanged;
        }

        public Action<int> ImageZoomComboBox_SelectionChanged { get; set; }
        public Action<string> ImageZoomComboBox_PreviewKeyDown { get; set; }
        public Action<int> LoupeComboBox_SelectionChanged { get; set; }
        public Action<bool> StampComboBox_SelectionChanged { get; set; }
        public Action<int> MisalignmentCorrectionLevelComboBox_SelectionChanged { get; set; }
        
        private void ImageZoomComboBoxSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // SelectedIndex is -1 when the selection is cleared, and that value is passed on
            // unchanged.
            var index = ImageZoomComboBox.SelectedIndex;
            MethodEx.execute(ImageZoomComboBox_SelectionChanged, index);
        }
        private void ImageZoomComboBoxPreviewKeyDown(object sender, KeyEventArgs args)
        {
            // Only Return is handled, and the event is not marked handled, so the combo box still
            // processes every key itself.
            if (args.Key == Key.Return)
            {
                // If sender is not a ComboBox, the key press is ignored.
                var comboBox = sender as ComboBox;
                if (comboBox != null)
                {
                    // Text holds whatever the user typed, which need not match any list entry, for
                    // example a custom zoom value.
                    string text = comboBox.Text;
                    MethodEx.execute(ImageZoomComboBox_PreviewKeyDown, text);
                }
            }
        }
        private void LoupeComboBoxSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            var index = LoupeComboBox.SelectedIndex;
            MethodEx.execute(LoupeComboBox_SelectionChanged, index);
        }
        private void MisalignmentCorrectionLevelComboBoxSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            var index = MisalignmentCorrectionLevelComboBox.SelectedIndex;
            MethodEx.execute(MisalignmentCorrectionLevelComboBox_SelectionChanged, index);
        }
    }
}
