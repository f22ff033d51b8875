/*
 * Per-user settings kept by ApplicationSettingsBase: whether to open automatically, which editor
 * to open, and the last editor used. Default hands every caller one shared, synchronized instance.
 * Until values are saved, the getters return the attribute defaults: false and empty strings.
 * Setters change only the in-memory values until Save is called on the instance.
 */
using System.Configuration;

namespace GalvoZa.WellChildModule.KnowledgeBaseEditor
{
	
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.7.0.0")]
	internal sealed partial class UserSettings : global::System.Configuration.ApplicationSettingsBase {
		
		/// <summary>
		/// Synchronized wraps the instance so that access from several threads is serialized.
		/// </summary>
		private static UserSettings defaultInstance = ((UserSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new UserSettings())));
		
		public static UserSettings Default
		{
			get
			{
				return defaultInstance;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoOpen {
			get {
				// The cast succeeds because the provider converts the stored text, "False" by
				// default, to bool.
				return ((bool)(this["AutoOpen"]));
			}
			set {
				this["AutoOpen"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AutoEditor {
			get {
				// An empty string, not null, is returned until some editor name is stored.
				return ((string)(this["AutoEditor"]));
			}
			set {
				this["AutoEditor"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastEditor
        {
			get {
				// Returns an empty string when no last editor has been recorded.
				return ((string)(this["LastEditor"]));
			}
			set {
				this["LastEditor"] = value;
			}
		}
	}
}
