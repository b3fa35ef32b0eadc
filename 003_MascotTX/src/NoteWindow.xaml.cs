/*
 * A rich-text note editor built on the mainRTB RichTextBox. The constructor fills the font-size
 * combo with sizes, and each button click is routed by the button's Name to a colour,
 * strikethrough, hyperlink, save or load action on the current selection or the whole document.
 * Selection changes and combo changes sync with each other: moving the caret updates the combo to
 * match the text's size, and a pick from the open dropdown applies that size to the selection.
 * Each non-empty method catches its exceptions and logs them through Logger instead of letting
 * them propagate.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Windows.Interop;
using System.Windows.Navigation;

namespace Mascot_TX {
	/// <summary>
	/// Interaction logic for NoteWindow.xaml
	/// </summary>
	public partial class NoteWindow : Window {
		public NoteWindow() {
			InitializeComponent();
			try {
				// Adds 45 items, with double contents 8 through 52; MainRTB_SelectionChanged
				// compares these doubles with the selection's font size.
				for(double i = 8; i <= 52; ++i) {
					ComboBoxItem item = new ComboBoxItem();
					item.Content = i;
					FontSize_ComboBox.Items.Add(item);
				}
			} catch(Exception e) {
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
			}
		}

		private void MainRTB_TextChanged(object sender, TextChangedEventArgs e) {

		}

		private void Button_Click(object sender, RoutedEventArgs e) {
			try {
				// Dispatch is by the clicked button's x:Name, and a name not listed in the switch
				// does nothing.
				string type = ((Button)sender).Name;
				switch(type) {
				case "Red_Button":
					TextColor("#ce0000");
					break;
				case "Save_Button":
					{
						SaveFileDialog fileDialog = new SaveFileDialog();
						fileDialog.FileName = "DialogContent";
						fileDialog.DefaultExt = ".xaml";
						fileDialog.Filter = "Xaml (.xaml)|*.xaml";
						if(fileDialog.ShowDialog() == true) {
							SaveData(System.IO.Path.Combine(fileDialog.FileName));
						}
					}
					break;
				case "Load_Button":
					{
						OpenFileDialog openFileDialog = new OpenFileDialog();
						openFileDialog.FileName = "DialogContent";
						openFileDialog.DefaultExt = ".xaml";
						openFileDialog.Filter = "Xaml (.xaml)|*.xaml";
						if(openFileDialog.ShowDialog() == true) {
							LoadData(System.IO.Path.Combine(openFileDialog.FileName));
						}
					}
					break;
				case "StrikeOut_Button":
					StrikeOut();
					break;
				case "HyperLink_Button":
					HyperLink();
					break;

				}
			} catch(Exception er) {
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", er.ToString());
			}
		}

		private void MainRTB_Pasting(object sender, DataObjectPastingEventArgs e) {
			try {
				// Refuses pasted bitmap data by cancelling the paste when it would be applied as
				// "Bitmap"; other formats paste normally.
				if(e.FormatToApply == "Bitmap") {
					e.CancelCommand();
				}
			} catch(Exception er) {
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", er.ToString());
			}
		}

		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			try {
				// Only picks made while the dropdown is open change the text; when
				// MainRTB_SelectionChanged sets SelectedItem, the dropdown is closed, so the
				// selection is not rewritten.
				if((sender as ComboBox).IsDropDownOpen) {
					object selectedItem = ((ComboBoxItem)e.AddedItems[0]).Content;
					TextRange tr = new TextRange(mainRTB.Selection.Start, mainRTB.Selection.End);
					tr.ApplyPropertyValue(TextElement.FontSizeProperty, selectedItem);
				}
			} catch(Exception er) {
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", er.ToString());
			}
		}

		private void MainRTB_SelectionChanged(object sender, RoutedEventArgs e) {
			try {
				TextRange tRange = new TextRange(mainRTB.Selection.Start, mainRTB.Selection.End);
				object sizeProperty = tRange.GetPropertyValue(TextElement.FontSizeProperty);
				// UnsetValue means the selection mixes several font sizes, so the combo shows
				// nothing.
				if(sizeProperty == DependencyProperty.UnsetValue) {
					FontSize_ComboBox.SelectedItem = null;
				} else {
					ComboBoxItem item = null;
					foreach(ComboBoxItem cbItem in FontSize_ComboBox.Items) {
						double val = 0;
						// String contents are parsed so they can match too; e.g. a selection of
						// size 12 selects the item whose content is 12.0, while a size such as
						// 10.5 matches no item and leaves the combo's previous choice in place.
						if(cbItem.Content.GetType() == typeof(double)) {
							val = (double)cbItem.Content;
						} else if(cbItem.Content.GetType() == typeof(string)) {
							val = Double.Parse((string)cbItem.Content);
						}
						if(val == (double)sizeProperty) {
							item = cbItem;
						}
					}
					if(item != null) {
						FontSize_ComboBox.SelectedItem = item;
					}
				}
			} catch(Exception er) {
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", er.ToString());
			}
		}

		private void TextColor(string color) {
			try {
				BrushConverter bc = new BrushConverter();
				// BrushConverter turns the hex colour string into a Brush for the selection's
				// foreground.
				mainRTB.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, bc.ConvertFromString(color));
			} catch(Exception er) {
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", er.ToString());
			}
		}

		private void StrikeOut() {
			try {
				TextSelection selection = mainRTB.Selection;
				object textDeco = selection.GetPropertyValue(Inline.TextDecorationsProperty);
				TextDecorationCollection textDecos;
				// This toggles strikethrough: a selection already equal to
				// TextDecorations.Strikethrough gets an empty collection, which removes it. Mixed
				// (UnsetValue) or other decorations get strikethrough.
				if(textDeco != DependencyProperty.UnsetValue) {
					textDecos = (textDeco as TextDecorationCollection) == TextDecorations.Strikethrough ? new TextDecorationCollection() : TextDecorations.Strikethrough;
				} else {
					textDecos = TextDecorations.Strikethrough;
				}
				selection.ApplyPropertyValue(Inline.TextDecorationsProperty, textDecos);
			} catch(Exception er) {
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", er.ToString());
			}
		}

		private void HyperLink() {
			try {
				// The selected text seeds the dialog's text field.
				TextRange tr = new TextRange(mainRTB.Selection.Start, mainRTB.Selection.End);
				SettingHyperlinkDialog.HyperlinkData hyperlink = new SettingHyperlinkDialog.HyperlinkData();

				using(var tDialog = new SettingHyperlinkDialog(tr.Text)) {
					tDialog.Owner = this;
					if(tDialog.ShowDialog() == true) {
						hyperlink = tDialog.HyperlinkResult;
						if(!string.IsNullOrWhiteSpace(hyperlink.Link)) {
							// Uri throws for text that is not an absolute URI before the document is
							// changed, and the catch below logs it.
							Uri navigateUri = new Uri(hyperlink.Link);
							// Blank display text falls back to "Link"; assigning tr.Text replaces
							// the selected text before it is wrapped.
							if(string.IsNullOrWhiteSpace(hyperlink.Text)) {
								tr.Text = "Link";
							} else {
								tr.Text = hyperlink.Text;
							}
							// Wraps the replaced range in a Hyperlink inside the document.
							Hyperlink link = new Hyperlink(tr.Start, tr.End) {
								IsEnabled = true
							};
							// Clicking the link hands its URI to Process.Start to open it.
							link.RequestNavigate += delegate(object sender, RequestNavigateEventArgs args) {
								Process.Start(args.Uri.ToString());
							};
							link.NavigateUri = navigateUri;
						}
					}
				}
			} catch(Exception er) {
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", er.ToString());
			}
		}

		private void SaveData(string _fileName) {
			try {
				// The range spans the entire document, not just the selection, and is written as
				// XAML.
				TextRange tr = new TextRange(mainRTB.Document.ContentStart, mainRTB.Document.ContentEnd);
				FileStream fs = new FileStream(_fileName, FileMode.Create);
				tr.Save(fs, DataFormats.Xaml);
				fs.Close();
			} catch(Exception er) {
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", er.ToString());
			}
		}

		private void LoadData(string _fileName) {
			try {
				// A missing file leaves the document untouched; otherwise the whole content is
				// replaced by the loaded XAML.
				if(File.Exists(_fileName)) {
					TextRange tr = new TextRange(mainRTB.Document.ContentStart, mainRTB.Document.ContentEnd);
					using(FileStream fs = new FileStream(_fileName, FileMode.OpenOrCreate)) {
						tr.Load(fs, DataFormats.Xaml);
					}
				}
			} catch(Exception er) {
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", er.ToString());
			}
		}
	}
}
