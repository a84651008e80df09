/*
 * Gives typed access to the program's configuration through one shared, synchronized
 * ApplicationSettingsBase instance exposed as Default. Each property reads or writes the indexer
 * under its own name. User-scoped values (window geometry, hotkey choice, last word) reach disk
 * only when Save is called, which MainWindow does in SavePosition. The web service address is
 * application-scoped and has no setter, so it is read-only at runtime.
 */
namespace UBClient.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so its members can be used from several threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Application-scoped and getter-only; changing it means editing the application
        /// configuration, since Save does not write it.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://api.urbandictionary.com/soap")]
        public string UBClient_com_urbandictionary_api_UrbanSearch {
            get {
                return ((string)(this["UBClient_com_urbandictionary_api_UrbanSearch"]));
            }
        }
        
        /// <summary>
        /// A default of 0 for left and top puts the window at the screen's top-left corner until a
        /// position is saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double MainWindowLeft {
            get {
                return ((double)(this["MainWindowLeft"]));
            }
            set {
                this["MainWindowLeft"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double MainWindowTop {
            get {
                return ((double)(this["MainWindowTop"]));
            }
            set {
                this["MainWindowTop"] = value;
            }
        }
        
        /// <summary>
        /// 296 by 388 is the size used before any size is saved; LoadPosition ignores values of
        /// zero or less.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("296")]
        public double MainWindowWidth {
            get {
                return ((double)(this["MainWindowWidth"]));
            }
            set {
                this["MainWindowWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("388")]
        public double MainWindowHeight {
            get {
                return ((double)(this["MainWindowHeight"]));
            }
            set {
                this["MainWindowHeight"] = value;
            }
        }
        
        /// <summary>
        /// True selects the two-step gesture: Ctrl+C first, then the hotkey combination.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool HotKeyCtrlC {
            get {
                return ((bool)(this["HotKeyCtrlC"]));
            }
            set {
                this["HotKeyCtrlC"] = value;
            }
        }
        
        /// <summary>
        /// 0 is Key.None, which GetHotKeys replaces with Key.C.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int HotKeyKey {
            get {
                return ((int)(this["HotKeyKey"]));
            }
            set {
                this["HotKeyKey"] = value;
            }
        }
        
        /// <summary>
        /// 2 is ModifierKeys.Control; a stored 0, which is None, is also mapped to Control.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int HotKeyModifier {
            get {
                return ((int)(this["HotKeyModifier"]));
            }
            set {
                this["HotKeyModifier"] = value;
            }
        }
        
        /// <summary>
        /// Empty by default, so the first activation starts no lookup; Translate stores each
        /// nonempty word here.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastWord {
            get {
                return ((string)(this["LastWord"]));
            }
            set {
                this["LastWord"] = value;
            }
        }
    }
}
