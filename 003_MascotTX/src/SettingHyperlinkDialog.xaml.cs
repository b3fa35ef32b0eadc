/*
 * A modal dialog that collects a hyperlink's display text and target, with the text prefilled by
 * the caller. OK copies both text boxes into HyperlinkResult and sets DialogResult true; Cancel
 * sets it false. NoteWindow reads HyperlinkResult only after ShowDialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Mascot_TX {
	/// <summary>
	/// Interaction logic for SettingHyperlinkDialog.xaml
	/// </summary>
	public partial class SettingHyperlinkDialog : Window, IDisposable {

		public HyperlinkData HyperlinkResult = new HyperlinkData();

		public SettingHyperlinkDialog(string defaultText) {
			InitializeComponent();
			TextBox_Text.Text = defaultText;
		}

		private void Button_Click(object sender, RoutedEventArgs e) {
			try {
				Button item = sender as Button;
				// Buttons are told apart by CommandParameter "OK" or "Cancel"; any other value
				// does nothing.
				if(item.CommandParameter.Equals("OK")) {
					HyperlinkResult.Text = TextBox_Text.Text;
					HyperlinkResult.Link = TextBox_Link.Text;
					this.DialogResult = true;
					this.Hide();
				} else if(item.CommandParameter.Equals("Cancel")) {
					this.DialogResult = false;
					this.Hide();
				}
			} catch(Exception er) {
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", er.ToString());
			}
		}

		public void Dispose() {
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Both fields start as empty strings rather than null.
		/// </summary>
		public class HyperlinkData {
			public string Text = "";
			public string Link = "";
		}
	}
}
