/*
 * Runs a single-instance tray dictionary client. The window lives behind a notify icon, and a
 * global keyboard hook turns a copied word into a lookup. A web service proxy returns definitions
 * that are shown one at a time. Lookups go from Translate or RequestDefinition through the lazily
 * built proxy in CheckSearchService to the asynchronous completion handlers, which fill
 * _definitions and call UpdateDefintionControls to paint the current entry. _definitions and
 * _currentIndex are the shared paging state behind the Back and Next buttons. Closing only hides
 * the window; the process ends through the Exit menu, and window geometry and the last word
 * persist through the settings.
 */
namespace UBClient
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Diagnostics;
	using System.IO;
	using System.Windows.Markup;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;
	using System.Threading;
	using System.Windows.Input;
	using Valrator.Utils;
	using Valrator.Utils.AutoUpdate;
	using Valrator.WPF;

	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>

	public partial class MainWindow : Window
	{
		/// <summary>
		/// Key sent with every service call, and checked once by verify_key in CheckSearchService.
		/// </summary>
		private const string _key = "YOUR_API_KEY";

		KeyboardHook _hook;
		com.urbandictionary.api.UrbanSearch _search;
		NotifyIcon _notifyIcon;
		Mutex _mutex;
		System.Threading.Timer _autoUpdateTimer;
		/// <summary>
		/// Set after a first Ctrl+C while the Ctrl+C mode is on; the next hotkey press then reads
		/// the clipboard, and any other key clears it.
		/// </summary>
		bool _waitForKey = false;
		/// <summary>
		/// Cleared by the first activation or by a hotkey lookup, so OnActivated does not replace a
		/// clipboard word with the saved LastWord.
		/// </summary>
		bool _needInit = true;
		/// <summary>
		/// Set when key verification fails; from then on Translate and RequestDefinition return
		/// without calling the service.
		/// </summary>
		bool _invalidKey = false;
		/// <summary>
		/// When true the hotkey is a two-step gesture: Ctrl+C first, then the modifier and key
		/// combination.
		/// </summary>
		bool _hotKeyCtrlC = true;
		ModifierKeys _hotKeyModifier = ModifierKeys.Control;
		System.Windows.Input.Key _hotKeyKey = System.Windows.Input.Key.C;

		/// <summary>
		/// Results of the latest request, paged with _currentIndex; daily and random results are
		/// wrapped as one-element arrays.
		/// </summary>
		com.urbandictionary.api.Definition[] _definitions;
		int _currentIndex = 0;

		/// <summary>
		/// Outcome of CheckUpdate; the manual check shows a message only for NoData and
		/// CurrentVersion.
		/// </summary>
		enum UpdateResult
		{
			NoData,
			CurrentVersion,
			Updated,
			Declined
		}

		public MainWindow()
		{
			this.InitializeComponent();
			Init();
		}

		/// <summary>
		/// Reads the hotkey settings, falling back to Control and C when a stored value is None,
		/// and writes a readable label. With the defaults (Ctrl+C mode on, Control, C) the label is
		/// Ctrl+C+C; with Alt instead of Control it is Ctrl+C+Alt+C; with the mode off and Alt it
		/// is Alt+C.
		/// </summary>
		void GetHotKeys()
		{
			_hotKeyCtrlC = Properties.Settings.Default.HotKeyCtrlC;
			try
			{
				_hotKeyModifier = (ModifierKeys)(Properties.Settings.Default.HotKeyModifier);
				if (_hotKeyModifier == ModifierKeys.None) _hotKeyModifier = ModifierKeys.Control;
			}
			catch
			{
				_hotKeyModifier = ModifierKeys.Control;
			}
			try
			{
				_hotKeyKey = (System.Windows.Input.Key)(Properties.Settings.Default.HotKeyKey);
				if (_hotKeyKey == System.Windows.Input.Key.None) _hotKeyKey = Key.C;
			}
			catch
			{
				_hotKeyKey = System.Windows.Input.Key.C;
			}
			string hotKey = string.Empty;
			if (_hotKeyCtrlC)
			{
				hotKey = "Ctrl+C";
				if (_hotKeyModifier != System.Windows.Input.ModifierKeys.Control)
				{
					hotKey += "+" + _hotKeyModifier.ToString();
				}
			}
			else
			{
				hotKey = _hotKeyModifier.ToString();
			}
			hotKey += "+" + _hotKeyKey.ToString();
			tHotKey.Text = hotKey;
		}

		private void Init()
		{
			bool createNew;
			// The mutex name includes the user name, so one instance runs per user; createNew is
			// false when another process already owns it.
			_mutex = new Mutex(true, string.Format("UBClient_{0}", Environment.UserName), out createNew);
			if (!createNew)
			{
				// Nulled so OnClosed skips ReleaseMutex, which throws when called by a thread that
				// does not own the mutex.
				_mutex = null;
				System.Windows.Application.Current.Shutdown(1);
				return;
			}
			_notifyIcon = new System.Windows.Forms.NotifyIcon();
			_notifyIcon.Icon = new Icon(typeof(App), "NotifyIcon.ico");
			_notifyIcon.Text = "Urban Dictionary";
			_notifyIcon.Visible = true;
			System.Windows.Forms.ContextMenu menu = new System.Windows.Forms.ContextMenu();
			menu.MenuItems.Add("Open", this.open_Click);
			menu.MenuItems.Add("Word of the day", this.daily_Click);
			menu.MenuItems.Add("Random word", this.random_Click);
			menu.MenuItems.Add("Check for update", this.checkUpdate_Click);
			menu.MenuItems.Add("Options", this.options_Click);
			menu.MenuItems.Add("-");
			menu.MenuItems.Add("Exit", this.exit_Click);
			_notifyIcon.ContextMenu = menu;
			_notifyIcon.DoubleClick += new EventHandler(open_Click);
			_hook = new KeyboardHook();
			_hook.KeyUp += new KeyboardHook.HookEventHandler(_hook_KeyUp);
			LoadPosition();
			GetHotKeys();

			// Clearing the word leaves ttWord empty, so UpdateDefintionControls shows no Not found
			// message at startup.
			SetWord(null,null);
			UpdateDefintionControls();
			// First check after 20 minutes, then daily; the callback runs on a thread-pool thread
			// and is marshalled by AutoUpdate.
			_autoUpdateTimer = new System.Threading.Timer(AutoUpdate, null, TimeSpan.FromMinutes(20), TimeSpan.FromDays(1));
			tVersion.Text = string.Format("Version: {0}", System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).ProductVersion);
		}

		/// <summary>
		/// Width and height are applied only when positive, so a stored zero keeps the size from
		/// the XAML; left and top are always applied.
		/// </summary>
		private void LoadPosition()
		{
			this.Left = Properties.Settings.Default.MainWindowLeft;
			this.Top = Properties.Settings.Default.MainWindowTop;
			if (Properties.Settings.Default.MainWindowWidth > 0) this.Width = Properties.Settings.Default.MainWindowWidth;
			if (Properties.Settings.Default.MainWindowHeight > 0) this.Height = Properties.Settings.Default.MainWindowHeight;
		}

		/// <summary>
		/// Save writes every user setting, so this also persists LastWord and the hotkey choices.
		/// </summary>
		private void SavePosition()
		{
			Properties.Settings.Default.MainWindowLeft = this.Left;
			Properties.Settings.Default.MainWindowTop = this.Top;
			Properties.Settings.Default.MainWindowWidth = this.Width;
			Properties.Settings.Default.MainWindowHeight = this.Height;
			Properties.Settings.Default.Save();
		}

		/// <summary>
		/// Queued from the hook handler; fills the search box, brings the window forward and starts
		/// the lookup.
		/// </summary>
		private void DoTranslation(object value)
		{
			tbSearch.Text = value.ToString();
			ActivateWindow();
			Translate(value.ToString());
		}

		/// <summary>
		/// Checks key-up events against the configured hotkey. With the Ctrl+C mode on and
		/// Control+C as the hotkey, the first Ctrl+C matches the hotkey, but _waitForKey is false,
		/// so the second test only sets _waitForKey. The second Ctrl+C finds the flag set, queues
		/// the clipboard text and then clears the flag. Any other key in between clears the flag,
		/// so the sequence starts over.
		/// </summary>
		void _hook_KeyUp(object sender, HookEventArgs e)
		{
			try
			{
				bool hotkeyPressed = false;
				if (e.Modifiers == _hotKeyModifier && e.Key == _hotKeyKey)
				{
					if (_waitForKey || !_hotKeyCtrlC)
					{
						if (System.Windows.Clipboard.ContainsText())
						{
							// Keeps the first OnActivated from overwriting this lookup with the
							// saved last word.
							_needInit = false;
							string value = System.Windows.Clipboard.GetText();
							// Queued on the window's dispatcher so the text box and window are
							// updated there rather than inside the hook callback.
							this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new WaitCallback(DoTranslation), value);
						}
						hotkeyPressed = true;
					}
				}
				if (!hotkeyPressed && _hotKeyCtrlC && e.Modifiers == System.Windows.Input.ModifierKeys.Control &&
					e.Key == System.Windows.Input.Key.C && !_waitForKey)
				{
					_waitForKey = true;
				}
				else
				{
					_waitForKey = false;
				}
			}
			catch (Exception err)
			{
				Log.WriteException(err);
				throw;
			}
		}

		/// <summary>
		/// Creates the service proxy on first use, wires its three completion handlers once and
		/// verifies the key synchronously. It returns false only on that first call when
		/// verification fails. Later calls see a non-null proxy and return true, which is why
		/// callers also check _invalidKey.
		/// </summary>
		private bool CheckSearchService()
		{
			if (_search == null)
			{
				_search = new com.urbandictionary.api.UrbanSearch();
				_search.lookupCompleted += new UBClient.com.urbandictionary.api.lookupCompletedEventHandler(_search_lookupCompleted);
				_search.get_daily_definitionCompleted += new com.urbandictionary.api.get_daily_definitionCompletedEventHandler(_search_get_daily_definitionCompleted);
				_search.get_random_definitionCompleted += new com.urbandictionary.api.get_random_definitionCompletedEventHandler(_search_get_random_definitionCompleted);
				if (!_search.verify_key(_key))
				{
					_invalidKey = true;
					tDefinition.Document = ConvertToFlowDocument("Invalid key");
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// With a URI the word becomes the tWord hyperlink placed inside ttWord. Without one,
		/// setting ttWord.Text replaces its inlines, which also detaches the hyperlink, and the
		/// link target is cleared. A null value with no URI leaves ttWord empty.
		/// </summary>
		private void SetWord(string value, string uri)
		{
			tWord.Inlines.Clear();
			if (!string.IsNullOrEmpty(uri))
			{
				if (!string.IsNullOrEmpty(value)) tWord.Inlines.Add(value);
				tWord.NavigateUri = new Uri(uri);
				ttWord.Inlines.Clear();
				ttWord.Inlines.Add(tWord);
			}
			else
			{
				ttWord.Text = value;
				tWord.NavigateUri = null;
			}
		}

		/// <summary>
		/// Reading e.Result throws when the asynchronous call failed or was cancelled, so the catch
		/// shows that error instead. The single result becomes a one-entry list so the paging code
		/// works unchanged.
		/// </summary>
		void _search_get_random_definitionCompleted(object sender, com.urbandictionary.api.get_random_definitionCompletedEventArgs e)
		{
			try
			{
				tbSearch.Text = e.Result.word;
				SetWord(e.Result.word, e.Result.url);
				_definitions = new com.urbandictionary.api.Definition[] { e.Result };
				_currentIndex = 0;
				UpdateDefintionControls();
			}
			catch (Exception err)
			{
				tDefinition.Document = ConvertToFlowDocument(err.Message);
				Log.WriteException(err);
			}
			ActivateWindow();
		}

		/// <summary>
		/// Same flow as the random handler: one result at index 0, and the window is activated even
		/// when the call failed.
		/// </summary>
		void _search_get_daily_definitionCompleted(object sender, com.urbandictionary.api.get_daily_definitionCompletedEventArgs e)
		{
			try
			{
				tbSearch.Text = e.Result.word;
				SetWord(e.Result.word, e.Result.url);
				_definitions = new com.urbandictionary.api.Definition[] { e.Result };
				_currentIndex = 0;
				UpdateDefintionControls();
			}
			catch (Exception err)
			{
				tDefinition.Document = ConvertToFlowDocument(err.Message);
				Log.WriteException(err);
			}
			ActivateWindow();
		}

		/// <summary>
		/// Shows the word at once as plain text, clears the old result and starts an asynchronous
		/// lookup whose answer arrives in _search_lookupCompleted. LastWord is updated in memory
		/// here and written to disk when SavePosition calls Save.
		/// </summary>
		private void Translate(string value)
		{
			SetWord(value,null);
			// With a failed key the word stays visible but no request is made.
			if (_invalidKey) return;
			tExample.Document = null;
			tDefinition.Document = null;
			tAuthor.Text = string.Empty;
			try
			{
				if (CheckSearchService())
				{
					tDefinition.Document = ConvertToFlowDocument("Searching...");
					_search.lookupAsync(_key, value);
				}
				if (!string.IsNullOrEmpty(value)) Properties.Settings.Default.LastWord = value;
			}
			catch (Exception err)
			{
				tDefinition.Document = ConvertToFlowDocument(err.Message);
				Log.WriteException(err);
			}
		}

		/// <summary>
		/// An empty or null result makes UpdateDefintionControls show Not found, because Translate
		/// already set the word.
		/// </summary>
		void _search_lookupCompleted(object sender, UBClient.com.urbandictionary.api.lookupCompletedEventArgs e)
		{
			try
			{
				_definitions = e.Result;
				_currentIndex = 0;
				UpdateDefintionControls();
			}
			catch (Exception err)
			{
				tDefinition.Document = ConvertToFlowDocument(err.Message);
				Log.WriteException(err);
			}
			ActivateWindow();
		}

		/// <summary>
		/// Turns service text into a FlowDocument. Newlines become &lt;br&gt; so line breaks
		/// survive the HTML-to-XAML conversion, and the XAML is then parsed back into objects. Any
		/// failure in conversion or parsing falls back to one plain paragraph holding the text.
		/// </summary>
		private FlowDocument ConvertToFlowDocument(string html)
		{
			string xaml = string.Empty;
			try
			{
				html = html.Replace("&apos;", "'");
				html = html.Replace("\n", "<br>");
				xaml = HTMLConverter.HtmlToXamlConverter.ConvertHtmlToXaml(html, true);
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(xaml);
				FlowDocument flowDocument = System.Windows.Markup.XamlReader.Load(new MemoryStream(bytes)) as FlowDocument;
				return flowDocument;
			}
			catch
			{
				return new FlowDocument(new Paragraph(new Run(html)));
			}
		}

		/// <summary>
		/// Paints the entry at _currentIndex after clamping the index into range, and shows Back
		/// and Next only where a neighbouring entry exists. For three entries at index 2, Back is
		/// visible and Next is hidden. Next uses Hidden rather than Collapsed, so it keeps its
		/// layout space. With no entries it shows Not found only if a word is displayed, and both
		/// buttons collapse.
		/// </summary>
		private void UpdateDefintionControls()
		{
			if (_definitions != null && _definitions.Length > 0)
			{
				if (_currentIndex >= _definitions.Length) _currentIndex = _definitions.Length - 1;
				if (_currentIndex < 0) _currentIndex = 0;
				com.urbandictionary.api.Definition definition = _definitions[_currentIndex];
				SetWord(definition.word, definition.url);
				tDefinition.Document = ConvertToFlowDocument(definition.definition);
				tExample.Document = ConvertToFlowDocument(definition.example);
				tAuthor.Text = definition.author;
				if (_currentIndex > 0)
				{
					bBack.Visibility = Visibility.Visible;
				}
				else
				{
					bBack.Visibility = Visibility.Collapsed;
				}
				if (_currentIndex < _definitions.Length - 1)
				{
					bNext.Visibility = Visibility.Visible;
				}
				else
				{
					bNext.Visibility = Visibility.Hidden;
				}
			}
			else
			{
				if (string.IsNullOrEmpty(this.ttWord.Text))
				{
					tDefinition.Document = null;
				}
				else
				{
					tDefinition.Document = ConvertToFlowDocument("Not found");
				}
				tExample.Document = null;
				tAuthor.Text = string.Empty;
				bBack.Visibility = Visibility.Collapsed;
				bNext.Visibility = Visibility.Collapsed;
			}
			// Each new entry starts scrolled to the top.
			svDefinition.ScrollToHome();
			svExample.ScrollToHome();
		}

		/// <summary>
		/// Reached only when a close is not cancelled by OnClosing. It saves geometry and settings,
		/// releases the single-instance mutex and hides the tray icon so it does not linger.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			SavePosition();
			if (_mutex != null) _mutex.ReleaseMutex();
			if (_notifyIcon != null) _notifyIcon.Visible = false;
		}

		private void open_Click(object sender, EventArgs e)
		{
			ActivateWindow();
		}

		private void ActivateWindow()
		{
			Show();
			Activate();
		}

		/// <summary>
		/// Timer callback. The check may show a message box, so it is queued to the window's
		/// dispatcher rather than run on the timer thread.
		/// </summary>
		public void AutoUpdate(object state)
		{
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Func<UpdateResult>(this.CheckUpdate));
		}

		/// <summary>
		/// Compares the version published in the update feed with this program's product version.
		/// For example, an available 1.2.0 against an installed 1.1.5 compares greater, so the user
		/// is asked. An equal or older version gives CurrentVersion, and a missing version gives
		/// NoData.
		/// </summary>
		private UpdateResult CheckUpdate()
		{
			Updater updater = new Updater("http://updates.example/UBClientUpdate.xml", "UBClient");
			System.Version availableVersion = updater.Version;
			if (availableVersion != null)
			{
				System.Version currentVersion = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).ProductVersion);
				if (availableVersion.CompareTo(currentVersion)>0)
				{
					if (System.Windows.MessageBox.Show(string.Format("New version {0} is available. Download and install?", availableVersion), this.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
					{
						updater.DownloadAndInstall();
						return UpdateResult.Updated;
					}
					else
					{
						return UpdateResult.Declined;
					}
				}
				else
				{
					return UpdateResult.CurrentVersion;
				}
			}
			return UpdateResult.NoData;
		}

		private void daily_Click(object sender, EventArgs e)
		{
			// Wrapped in a lambda so RequestDefinition can create the proxy before _search is
			// dereferenced.
			RequestDefinition(() => _search.get_daily_definitionAsync(_key));
		}

		private void random_Click(object sender, EventArgs e)
		{
			RequestDefinition(() => _search.get_random_definitionAsync(_key));
		}

		/// <summary>
		/// Shared guard for the tray requests: skips them after a failed key check and shows any
		/// exception from proxy creation or the call.
		/// </summary>
		private void RequestDefinition(Action request)
		{
			if (_invalidKey) return;
			try
			{
				if (CheckSearchService()) request();
			}
			catch (Exception err)
			{
				tDefinition.Document = ConvertToFlowDocument(err.Message);
				Log.WriteException(err);
			}
		}

		private void options_Click(object sender, EventArgs e)
		{
			OptionsDialog dlg = new OptionsDialog();
			// Hotkeys are reread only when the dialog is accepted.
			if (dlg.ShowDialog() == true)
			{
				GetHotKeys();
			}
		}

		/// <summary>
		/// Updated and Declined need no message because the user already answered the prompt.
		/// </summary>
		private void checkUpdate_Click(object sender, EventArgs e)
		{
			UpdateResult result = CheckUpdate();
			switch (result)
			{
				case UpdateResult.NoData:
					System.Windows.MessageBox.Show("Update information is not available", this.Title);
					break;
				case UpdateResult.CurrentVersion:
					System.Windows.MessageBox.Show("You have the latest version.", this.Title);
					break;
				default:
					break;
			}
		}

		private void exit_Click(object sender, EventArgs e)
		{
			System.Windows.Application.Current.Shutdown();
		}

		/// <summary>
		/// Cancels each close and hides the window afterwards, so closing keeps the program in the
		/// tray. The hide is deferred to the dispatcher instead of running inside the closing
		/// handler.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			e.Cancel = true;
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(this.HideWindow));
		}

		/// <summary>
		/// The first activation loads the saved last word unless a hotkey lookup already cleared
		/// _needInit; every activation focuses the search box.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			if (_needInit)
			{
				_needInit = false;
				try
				{
					string lastValue = Properties.Settings.Default.LastWord;
					if (!string.IsNullOrEmpty(lastValue))
					{
						this.Translate(lastValue);
					}
				}
				catch (Exception err)
				{
					tDefinition.Document = ConvertToFlowDocument(err.Message);
				}
			}
			tbSearch.Focus();
		}

		private void HideWindow()
		{
			this.Hide();
		}

		private void bBack_Click(object sender, RoutedEventArgs e)
		{
			// Keeps the index from going below zero; UpdateDefintionControls then refreshes the
			// buttons.
			if (_currentIndex > 0)
			{
				_currentIndex--;
				UpdateDefintionControls();
			}
		}

		private void bNext_Click(object sender, RoutedEventArgs e)
		{
			// Advances only while a later entry exists, mirroring the visibility rule for bNext.
			if (_definitions != null && _definitions.Length > 0 && _currentIndex < (_definitions.Length - 1))
			{
				_currentIndex++;
				UpdateDefintionControls();
			}
		}

		private void bSearch_Click(object sender, RoutedEventArgs e)
		{
			TranslateSearchBox();
		}

		/// <summary>
		/// Blank or whitespace-only input starts no lookup.
		/// </summary>
		private void TranslateSearchBox()
		{
			string value = tbSearch.Text.Trim();
			if (!string.IsNullOrEmpty(value))
			{
				Translate(value);
			}
		}

		/// <summary>
		/// Opens the linked page with the system's default handler for the URI.
		/// </summary>
		private void tWord_Click(object sender, RoutedEventArgs e)
		{
			Hyperlink link = (Hyperlink)sender;
			if (link.NavigateUri != null && !string.IsNullOrEmpty(link.NavigateUri.AbsoluteUri))
			{
				Process.Start(link.NavigateUri.AbsoluteUri);
			}
		}
	}
}
