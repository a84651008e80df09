namespace UBClient
{
	using System;
	using System.Windows;
	using System.Windows.Input;

	/// <summary>
	/// Interaction logic for OptionsDialog.xaml
	/// </summary>

	public partial class OptionsDialog : Window
	{
		public OptionsDialog()
		{
			this.InitializeComponent();
			// Only single modifiers are offered, so a stored 0 (None) or a combination matches no
			// item and leaves SelectedItem null.
			cbModifier.ItemsSource = new ModifierKeys[] { ModifierKeys.Control, ModifierKeys.Alt, ModifierKeys.Shift, ModifierKeys.Windows };
			cbKey.ItemsSource = Enum.GetValues(typeof(Key));
			cbCtrlC.IsChecked = Properties.Settings.Default.HotKeyCtrlC;
			cbModifier.SelectedItem = (ModifierKeys)Properties.Settings.Default.HotKeyModifier;
			cbKey.SelectedItem = (Key)Properties.Settings.Default.HotKeyKey;
			// The same defaults as MainWindow.GetHotKeys
			if (cbModifier.SelectedItem == null) cbModifier.SelectedItem = ModifierKeys.Control;
			if (cbKey.SelectedItem == null || (Key)cbKey.SelectedItem == Key.None) cbKey.SelectedItem = Key.C;
		}

		private void bOK_Click(object sender, RoutedEventArgs e)
		{
			Properties.Settings.Default.HotKeyCtrlC = cbCtrlC.IsChecked == true;
			// Both casts rely on the constructor having always set a selection.
			Properties.Settings.Default.HotKeyModifier = (int)(ModifierKeys)cbModifier.SelectedItem;
			Properties.Settings.Default.HotKeyKey = (int)(Key)cbKey.SelectedItem;
			Properties.Settings.Default.Save();
			this.DialogResult = true;
		}
	}
}
