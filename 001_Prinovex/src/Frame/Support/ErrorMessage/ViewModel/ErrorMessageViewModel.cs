/*
 * Holds the bindable state of an error message view: the error code, support code and details
 * text, plus the toggle glyph, toggle state and details visibility. Each setter returns early on
 * an equal value and otherwise stores it and raises a change notification under the property's
 * name, so bindings refresh only on real changes. The two commands are settable slots for the view
 * to bind to.
 */
using Core.ViewModel;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;

namespace Prinovex.Frame.Support.ErrorMessage.ViewModel
{
	public class ErrorMessageViewModel : ViewModelBase
	{
		public ICommand RunOKCommand { get; set; }
		public ICommand DetailsToggleCommand { get; set; }
		#region プロパティ
		string _error_code_text = "";
		public string ErrorCodeText
		{
			get { return _error_code_text; }
			set
			{
				if ( _error_code_text == value ) return;
				_error_code_text = value;
				RaisePropertyChanged( "ErrorCodeText" );
			}
		}
		/// <summary>
		/// The toggle starts as a full-width plus sign, unchecked, with the details collapsed.
		/// </summary>
		string _toggle_content = "＋";
		public string ToggleContent
		{
			get { return _toggle_content; }
			set
			{
				if ( _toggle_content == value ) return;
				_toggle_content = value;
				RaisePropertyChanged( "ToggleContent" );
			}
		}
		bool _toggle_checked = false;
		public bool ToggleChecked
		{
			get { return _toggle_checked; }
			set
			{
				if ( _toggle_checked == value ) return;
				_toggle_checked = value;
				RaisePropertyChanged( "ToggleChecked" );
			}
		}
		/// <summary>
		/// The notified name must stay spelled exactly as the property, DatailesVisible, or
		/// bindings to it will not refresh; the same holds for DatailsText.
		/// </summary>
		Visibility _datailes_visible = Visibility.Collapsed;
		public Visibility DatailesVisible
		{
			get { return _datailes_visible; }
			set
			{
				if ( _datailes_visible == value ) return;
				_datailes_visible = value;
				RaisePropertyChanged( "DatailesVisible" );
			}
		}
		string _support_code_text = "";
		public string SupportCodeText
		{
			get { return _support_code_text; }
			set
			{
				if ( _support_code_text == value ) return;
				_support_code_text = value;
				RaisePropertyChanged( "SupportCodeText" );
			}
		}
		string _datails_text = "";
		public string DatailsText
		{
			get { return _datails_text; }
			set
			{
				if ( _datails_text == value ) return;
				_datails_text = value;
				RaisePropertyChanged( "DatailsText" );
			}
		}
        #endregion
	}
}
