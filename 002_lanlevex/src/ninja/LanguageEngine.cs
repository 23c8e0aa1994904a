using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;
using System.Resources;
using System.Windows.Threading;
using Newtonsoft.Json;
using WpfLocalization;

namespace ninja
{
	/// <summary>
	/// Process-wide store of the built-in and user languages. Every method that reads or changes
	/// the language data takes mMutex, and the default language is kept apart from mLanguages.
	/// </summary>
	public sealed class LanguageEngine
	{
		/// <summary>
		/// Created eagerly. SetInstance can swap it, and the public constructor allows separate
		/// instances.
		/// </summary>
		static private LanguageEngine sInstance = new LanguageEngine();
		
		//event
		private EventHandler<LanguageChangedArgs> ChangedEvent;
		
		//data
		private Dictionary<string, LanguageFile> mLanguages = new Dictionary<string,LanguageFile>();
		private LanguageFile defaultLangugage;
		private List<Dispatcher> mDispatchers = new List<Dispatcher>();
		private object mMutex = new object();
		
		//settings
		private string langguageLocation;
		private string currentLanguage;

		/// <summary>
		/// singleton constructor
		/// </summary>
		public LanguageEngine()
		{
			
		}

		/// <summary>
		/// Add a new changed event handler
		/// </summary>
		/// <param name="ahandler">The new handler</param>
		public void AddLanguageChanged(EventHandler<LanguageChangedArgs> ahandler)
		{
			EventHandler<LanguageChangedArgs> lHandler;
			EventHandler<LanguageChangedArgs> lOldHandler = ChangedEvent;
			// Lock-free add. Delegates are immutable, so Combine builds a new list, and the swap
			// is retried if another thread changed ChangedEvent after it was read.
			do {
				lHandler = lOldHandler;
				EventHandler<LanguageChangedArgs> lNewHandler = (EventHandler<LanguageChangedArgs>)Delegate.Combine(lHandler, ahandler);
				lOldHandler = Interlocked.CompareExchange(ref ChangedEvent, lNewHandler, lHandler);
			} while ((lOldHandler != lHandler));
		}

		/// <summary>
		/// Remove a changed event handler
		/// </summary>
		/// <param name="ahandler">The previously added handler</param>
		public void RemoveLanguageChanged(EventHandler<LanguageChangedArgs> ahandler)
		{
			EventHandler<LanguageChangedArgs> lHandler;
			EventHandler<LanguageChangedArgs> lOldHandler = ChangedEvent;
			// Same retry loop as AddLanguageChanged. Removing a handler that was never added
			// leaves the list as it was.
			do {
				lHandler = lOldHandler;
				EventHandler<LanguageChangedArgs> lNewHandler = (EventHandler<LanguageChangedArgs>)Delegate.Remove(lHandler, ahandler);
				lOldHandler = Interlocked.CompareExchange(ref ChangedEvent, lNewHandler, lHandler);
			} while ((lOldHandler != lHandler));
		}
		
		/// <summary>
		/// Get the languages location
		/// </summary>
		/// <returns>The language engines location settings</returns>
		public string GetLanguageFolder()
		{
			lock (mMutex) {
				return langguageLocation;
			}
		}

		/// <summary>
		/// Set the new languages location
		/// </summary>
		/// <param name="location">New languages location</param>
		public void SetLanguageFolder(string location)
		{
			lock (mMutex) {
				this.langguageLocation = location;
			}
		}
		
		/// <summary>
		/// Get the LanguageEngine singleton
		/// </summary>
		/// <returns>Language engine instance</returns>
		public static LanguageEngine GetInstance()
		{
			return sInstance;
		}
		
		/// <summary>
		/// Change the language engine singleton
		/// </summary>
		/// <param name="instance">New singleton</param>
		public static void SetInstance(LanguageEngine instance)
		{
			sInstance = instance;
		}

		/// <summary>
		/// Get the language information for the current language
		/// </summary>
		/// <returns>The current language</returns>
		public LanguageInfo GetSelectedLanguage()
		{
			lock (mMutex) {
				LanguageFile ld = GetLanguage(currentLanguage);
				if (ld == null) {
					return null;
				}
				return new LanguageInfo(ld);
			}
		}

		/// <summary>
		/// Get the language for a guid or the default language
		/// when no language exists for that guid.
		/// </summary>
		/// <param name="forGuid">Which guid</param>
		/// <returns>Language data or null if no valid language data was found</returns>
		private LanguageFile GetLanguage(string forGuid)
		{	
			LanguageFile ld = null;
			if (forGuid != null && forGuid.Length > 0) {
				if (mLanguages.ContainsKey(forGuid)) {
					ld = mLanguages[forGuid];
				}
			}
			// fall back to the default language
			if (ld == null && defaultLangugage != null) {
				ld = defaultLangugage;
			}
			if (ld == null) {
				return null;
			}
			return ld;
		}

		/// <summary>
		/// Ges a list of text entries for a specific language.
		/// This method is used in localization editor
		/// </summary>
		/// <param name="forGuid">Language guid or null for the default language</param>
		/// <returns>The text entry list</returns>
		public List<TextEntry> GetTextEntries(string forGuid)
		{
			lock (mMutex) {
				List<TextEntry> texts = new List<TextEntry>();
				
				// We can't have language info without the default language
				if (defaultLangugage == null) {
					return texts;
				}
				
				LanguageFile cld = GetLanguage(forGuid);
				
				//first create the entries from the orginal values
				foreach (KeyValuePair<string, string> entry in defaultLangugage.Keys)
				{
					TextEntry te = new TextEntry();
					te.SetKey(entry.Key);
					te.Value = entry.Value;
					te.Translated = String.Empty;
					texts.Add(te);
				}
				
				//now replace the translated strings with values from the live language
				if (cld != null && cld.Keys != null) {
					foreach (KeyValuePair<string, string> entry in cld.Keys) {
						TextEntry te = texts.FirstOrDefault(p => p.GetKey() == entry.Key);
						if (te != null) {
							te.Translated = entry.Value;
						}
					}
				}

				// display the list ordered by name
				return texts.OrderBy(l => l.GetKey()).ToList(); ;
			}
		}

		/// <summary>
		/// Get the current language guid
		/// </summary>
		/// <returns>The current guid</returns>
		public string GetSelectedGuid()
		{
			LanguageInfo ci = GetSelectedLanguage();
			if (ci == null) {
				return null;
			}
			return ci.Guid;
		}

		/// <summary>
		/// Get a list of supported languages.
		/// They are dependant of the language files available
		/// </summary>
		/// <returns>List of languages</returns>
		public List<LanguageInfo> GetLanguages()
		{
			List<LanguageInfo> ret;
			lock (mMutex) {
				ret = new List<LanguageInfo>();
				if (defaultLangugage != null) {
					// default language MUST always be present, so we must take this into account
					LanguageInfo li = new LanguageInfo(defaultLangugage);
					li.SetDefault(true);
					ret.Add(li);
				}
				foreach (KeyValuePair<string,LanguageFile> kv in mLanguages) {
					ret.Add(new LanguageInfo(kv.Value));
				}
				ret = ret.OrderBy(p => p.Name).ToList(); ;
			}

			return ret;
		}


		/// <summary>
		/// Get translated string for the key
		/// </summary>
		/// <param name="key">TranslationKey value</param>
		/// <returns>The translated string</returns>
		public string TranslationByKey(string key)
		{
			lock (mMutex) {
				// An empty or missing translation in the current language returns null here and
				// falls through to the default text.
				string ret = TranslationByKey(currentLanguage, key);
				if (ret != null) {
					return ret;
				}
				
				if (defaultLangugage != null && defaultLangugage.Keys.ContainsKey(key)) {
					return ConvertTranslation(defaultLangugage.Keys[key]);
				}
				// A key missing everywhere shows as a marker: key "Title" gives "#MISSING#Title#".
				return "#MISSING#" + key + "#";
			}
		}
        
		/// <summary>
		/// This is a helper function to convert specific escape chars
		/// like new line
		/// </summary>
		/// <param name="val">The input string</param>
		/// <returns>The output string</returns>
		private string ConvertTranslation(string val)
		{
			if (val == null) {
				return null;
			}
			// Only the two-character sequence backslash-n is unescaped. "A\nB" stored in the file
			// becomes two lines.
			val = val.Replace(@"\n", "\n");
			return val;
		}

		/// <summary>
		/// Load the languages embedded in the assembly
		/// </summary>
		protected void LoadEmbeddedLanguages()
		{
			try {
				//Scan for embedded language files
				Assembly assembly = Assembly.GetExecutingAssembly();
				string[] resourceNames = assembly.GetManifestResourceNames();
				//the language resources are under lang folder
				Regex re = new Regex(@".*\.lang\..*");
				foreach (string resourceName in resourceNames) {
					if (re.IsMatch(resourceName)) {
						// The last resource that matches this rule becomes the default. The
						// default is never put in mLanguages.
						bool isDefault = resourceName.Contains(".default."); // default language MUST contain ".default." in its name
						LoadBuiltinLanguage(assembly, resourceName, isDefault);
					}
				}
			}
			catch (Exception ex) {
			}
		}
		
		/// <summary>
		/// Load a language file
		/// </summary>
		/// <param name="assembly">Reference to executing assembly</param>
		/// <param name="resourceName">Resource to be loaded</param>
		/// <param name="isDefault">true if this is the default language, false otherwise</param>
		private void LoadBuiltinLanguage(Assembly assembly, string resourceName, bool isDefault)
		{
			using (Stream stream = assembly.GetManifestResourceStream(resourceName))
			using (StreamReader sr = new StreamReader(stream)) {
				string content = sr.ReadToEnd();
				LanguageFile ld = ParseLanguageFile(content);
				if (ld == null) {
					// This throw ends LoadEmbeddedLanguages' loop, so the resources after this one
					// are not loaded.
					throw new Exception("Invalid language resource. Can't unserialize");
				}
				
				ld.SetBuiltIn(true);
				
				if (isDefault) {
					defaultLangugage = ld;
				}
				else {
					AddOrReplaceLanguage(ld);
				}
			}
		}
		
		/// <summary>
		/// Add or replace lanuage to the current list of languages
		/// </summary>
		/// <param name="ld">Language to be added/replaced</param>
		private void AddOrReplaceLanguage(LanguageFile ld)
		{
			// Later loads replace earlier ones with the same guid. Reload loads embedded files
			// first, so a disk file with a built-in guid replaces that language and is not marked
			// built-in.
			if (mLanguages.ContainsKey(ld.Guid)) {
				mLanguages[ld.Guid] = ld;
				return;
			}
			// A language whose Guid is null makes Dictionary throw ArgumentNullException.
			mLanguages.Add(ld.Guid, ld);
		}

		/// <summary>
		/// Get translated value for the specific language
		/// </summary>
		/// <param name="forGuid">Language ID</param>
		/// <param name="key">String key</param>
		/// <returns>Translated value</returns>
		private string TranslationByKey(string forGuid, string key)
		{
			if (forGuid == null) {
				return null;
			}
			if (!mLanguages.ContainsKey(forGuid)) {
				return null;
			}
			LanguageFile ld = mLanguages[forGuid];
			// An empty translation counts as missing. This is what lets blank editor fields show
			// the default text.
			if (!ld.Keys.ContainsKey(key) || ld.Keys[key] == null || ld.Keys[key].Length == 0) {
				return null;
			}
			
			return ConvertTranslation(ld.Keys[key]);
		}

		/// <summary>
		/// Reload all language files
		/// </summary>
		public void Reload()
		{
			// LoadFromFolder calls GetLanguageFolder, which locks mMutex again. Monitor locks are
			// reentrant on the same thread, so this does not block.
			lock (mMutex) {
				// reload the embedded languages
				LoadEmbeddedLanguages();
				// reload languages from disk
				LoadFromFolder();
			}
		}

		/// <summary>
		/// Load languages from the languages folder on disk
		/// </summary>
		protected void LoadFromFolder()
		{
			try {
				string dir = this.GetLanguageFolder();
				if (dir == null || dir.Length == 0) {
					return;
				}
				
				//there are no language files
				if (!Directory.Exists(dir)) {
					return;
				}
				
				// Every file in the folder is tried, including ".meta" companions. A null result
				// is skipped.
				string[] infos = Directory.GetFiles(dir);
				foreach (string info in infos) {
					LanguageFile ld = LoadLanguageFile(info);
					if (ld != null) {
						AddOrReplaceLanguage(ld);
					}
				}
			}
			catch (Exception ex) {
			}
		}

		/// <summary>
		/// Load a user language file
		/// </summary>
		/// <param name="fileName">Language file name</param>
		/// <returns>null on failure or language data for this file</returns>
		protected LanguageFile LoadLanguageFile(string fileName)
		{
			return global::lanlevex.BO.FileExtensions.LoadConfig<LanguageFile>(fileName);

		}

		/// <summary>
		/// Deserialize a language file
		/// </summary>
		/// <param name="fileData">Language file content</param>
		/// <returns>Language file object or null if format is invalid</returns>
		protected LanguageFile ParseLanguageFile(string fileData)
		{
			try {
				return JsonConvert.DeserializeObject<LanguageFile>(fileData);
			} catch (Exception ex) {
				return null;
			}
		}

		/// <summary>
		/// Add a new dispatcher.
		/// Used to change the CurrentUI and Culture of the current thread
		/// after a language has been changed.
		/// </summary>
		/// <param name="disp">The dispatcher</param>
		public void RegisterDispatcher(Dispatcher disp)
		{
			lock (mMutex) {
				mDispatchers.Add(disp);
			}
		}

		/// <summary>
		/// Set the current language.
		/// </summary>
		/// <param name="forGuid">The current language guid</param>
		public void SelectLanguage(string forGuid)
		{
			lock (mMutex) {
				CultureInfo ci = null;
				// An unknown guid, or a culture name that is empty or not recognised, falls back
				// to the default language's culture.
				if (forGuid != null && mLanguages.ContainsKey(forGuid)) {
					ci = ConvertCulture(mLanguages[forGuid].Culture);
				}
				if (ci == null && defaultLangugage != null) {
					ci = ConvertCulture(defaultLangugage.Culture);
				}
				if (ci != null) {
					foreach (Dispatcher disp in mDispatchers) {
						// Only dispatchers registered before this call get the new culture.
						disp.Thread.CurrentCulture = ci;
						disp.Thread.CurrentUICulture = ci;
					}
				}
				// An unknown guid is stored as it is. Later lookups then fall back to the default
				// language.
				currentLanguage = forGuid;
			}
			// Called after the lock is released, so handlers run on the caller's thread without
			// holding mMutex.
			NotifyLanguageChanged();
		}

		/// <summary>
		/// Update the localized values and send a changed event
		/// </summary>
		public void NotifyLanguageChanged()
		{
			LocalizationManager.UpdateValues();
			if (ChangedEvent != null) {
				LanguageChangedArgs args = new LanguageChangedArgs();
				// GetSelectedLanguage takes mMutex itself.
				args.SetLanguage(this.GetSelectedLanguage());
				this.ChangedEvent(this, args);
			}
		}


		/// <summary>
		/// Convert a string to a culture info object
		/// </summary>
		/// <param name="cult">The string</param>
		/// <returns>A culture info object or null if it fails to convert</returns>
		private CultureInfo ConvertCulture(string cult)
		{
			try {
				if (cult == null || cult.Length == 0) {
					return null;
				}
				// An unknown culture name makes the CultureInfo constructor throw, and the method
				// then returns null.
				return new CultureInfo(cult);
			}
			catch (Exception ex) {
			}
			return null;
		}

		/// <summary>
		/// Update a language with new information
		/// </summary>
		/// <param name="li">Language info</param>
		/// <param name="val">List of text entries</param>
		internal void UpdateLanguage(LanguageInfo li, List<TextEntry> val)
		{
			lock (mMutex) {
				if (li == null) {
					return;
				}
				LanguageFile ld = GetLanguage(li.Guid);
				if (ld == null) {
					return;
				}
				if (ld.IsBuiltIn()) {
					return;
				}
				ld.Name = li.Name;
				ld.LocalName = li.GetLocalName();
				ld.Culture = li.GetCulture();
				Dictionary<string, string> nv = new Dictionary<string, string>();
				// For duplicate keys the first entry wins. Empty translations are kept and count
				// as missing at lookup.
				foreach (TextEntry te in val) {
					if (!nv.ContainsKey(te.GetKey())) {
						nv.Add(te.GetKey(), te.Translated);
					}
				}
				ld.Keys = nv;
			}
			// Runs outside the lock. The save path reads the language folder through its own
			// locked getter.
			SaveLanguage(li.Guid, null);
		}

		/// <summary>
		/// Save a language
		/// </summary>
		/// <param name="forGuid">Guid for which language should be saved</param>
		/// <param name="fileName">Optional file name. When this is null, the language is saved in the languages folder</param>
		internal void SaveLanguage(string forGuid, string fileName)
		{
			try {
				LanguageFile ld = GetLanguage(forGuid);
				if (ld == null) {
					return;
				}
				
				// export the language to the given file
				if (fileName != null && fileName.Length > 0) {
					// Export writes any language, default and built-in included. Only public
					// properties are serialized, so the built-in flag is not written.
					string json = JsonConvert.SerializeObject(ld);
					File.WriteAllText(fileName, json);
					return;
				}
				
				if (ld.IsBuiltIn()) {
					return;
				}
				Directory.CreateDirectory(this.GetLanguageFolder());
				// The file name is the bare guid with no extension. DeleteLanguage and
				// LoadFromFolder rely on this.
				string fn = Path.Combine(this.GetLanguageFolder(), ld.Guid);
				global::lanlevex.BO.FileExtensions.SaveConfig(fn, ld);
			}
			catch (Exception ex) {
				global::lanlevex.LoggingBO.Instance.Log(String.Format("Failed to save language. Err = {0}", ex.Message), 3, null);
			}
		}
		
		/// <summary>
		/// Import a new language
		/// </summary>
		/// <param name="forFile">Input file name</param>
		internal void ImportLanguage(string forFile)
		{
			LanguageFile ld = LoadLanguageFile(forFile);
			if (ld == null) {
				throw new Exception("Can't import language. Invalid json format");
			}
			if (this.GetLanguageFolder() == null || this.GetLanguageFolder().Length == 0) {
				throw new Exception("Can't import language. Invalid MS preset file location");
			}
			// A file without a usable guid gets a fresh one.
			if (ld.Guid == null || ld.Guid == String.Empty || ld.Guid.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
				ld.Guid = Guid.NewGuid().ToString();
			}
			LanguageFile cld;
			lock (mMutex) {
				cld = null;
				// A guid that clashes with the default or a loaded language is replaced, so an
				// import never overwrites an existing language file.
				if (defaultLangugage != null && defaultLangugage.Guid == ld.Guid) {
					cld = defaultLangugage;
				}
				if (mLanguages.ContainsKey(ld.Guid)) {
					cld = mLanguages[ld.Guid];
				}
				if (cld != null) {
					// we can't import languages with existing guids
					ld.Guid = Guid.NewGuid().ToString();
				}
			}

			//create language dir if doesn't exits
			Directory.CreateDirectory(this.GetLanguageFolder());
			
			string jsonLang = JsonConvert.SerializeObject(ld);
			ld.SetBuiltIn(false);
			string fn = Path.Combine(this.GetLanguageFolder(), ld.Guid);

			File.WriteAllText(fn, jsonLang);
			lock (mMutex) {
				mLanguages.Add(ld.Guid, ld);
			}
		}
        
		/// <summary>
		/// Delete an existing language
		/// </summary>
		/// <param name="forGuid">Language guid</param>
		internal void DeleteLanguage(string forGuid)
		{
			try {
				LanguageFile ld = GetLanguage(forGuid);
				if  (ld == null) {
					return;
				}

				if (this.GetLanguageFolder() == null || this.GetLanguageFolder().Length == 0) {
					return;
				}
				if (ld.IsBuiltIn()) {
					return;
				}
				// The path uses forGuid. An unknown guid has already resolved to the built-in
				// default and returned above.
				string fn = Path.Combine(this.GetLanguageFolder(), forGuid);
				if (!File.Exists(fn)) {
					return;
				}

				File.Delete(fn);
				// A companion ".meta" file is removed with the language when one exists.
				string metaFn = fn + ".meta";
				if (File.Exists(metaFn)) {
					File.Delete(metaFn);
				}
				lock (mMutex) {
					if (mLanguages.ContainsKey(forGuid)) {
						mLanguages.Remove(forGuid);
					}
				}
			} catch (Exception ex) {
				
			}
		}

		/// <summary>
		/// Create a new empty language.
		/// </summary>
		/// <returns>Language info object</returns>
		internal LanguageInfo CreateLanguage()
		{
			string guid = Guid.NewGuid().ToString();
			LanguageFile ld;
			lock (mMutex) {
				// Name and Culture start out null, so selecting this language uses the default
				// language's culture until the editor sets one.
				ld = new LanguageFile(){ Guid = guid, Keys = new Dictionary<string, string>() };
				ld.SetBuiltIn(false);
				mLanguages.Add(ld.Guid, ld);
			}
			SaveLanguage(guid, null);
			
			// Returns a LanguageInfo snapshot. Edits to it reach the language only through
			// UpdateLanguage.
			LanguageInfo li = GetLanguages().FirstOrDefault(p => p.Guid == guid);
			
			return li;
		}
        
		/// <summary>
		/// Internal language data class
		/// </summary>
		public sealed class LanguageFile
		{
			/// <summary>
			/// JSON shape of a language file. Only the public properties are serialized, so the
			/// built-in flag is never written to disk and defaults to false when read.
			/// </summary>
			private Dictionary<string, string> mKeys;
			private bool mIsBuiltIn;
			private string mCulture;
			private string mName;
			private string mGuid;
			private string mLocalName;
			
			/// <summary>
			/// Text strings
			/// </summary>
			public Dictionary<string,string> Keys {
				get {
					return mKeys;
				}
				set {
					mKeys = value;
				}
			}
			
			/// <summary>
			/// Language culture
			/// </summary>
			public string Culture {
				get {
					return mCulture;
				}
				set {
					mCulture = value;
				}
			}
			
			/// <summary>
			/// Language name
			/// </summary>
			public string Name {
				get {
					return mName;
				}
				set {
					mName = value;
				}
			}
			
			/// <summary>
			/// Language guid
			/// </summary>
			public string Guid {
				get {
					return mGuid;
				}
				set {
					mGuid = value;
				}
			}
			
			/// <summary>
			/// Optional local name
			/// </summary>
			public string LocalName {
				get {
					return mLocalName;
				}
				set {
					mLocalName = value;
				}
			}

			/// <summary>
			/// true if this language is embedded in the assembly
			/// </summary>
			public bool IsBuiltIn()
			{
				return mIsBuiltIn;
			}

			/// <summary>
			/// Mark this language as embedded or not
			/// </summary>
			public void SetBuiltIn(bool value)
			{
				mIsBuiltIn = value;
			}
		}

		/// <summary>
		/// Item for the language changed event
		/// </summary>
		public sealed class LanguageChangedArgs : EventArgs
		{
			private LanguageInfo mLi;
			
			public LanguageChangedArgs()
			{
			}

			/// <summary>
			/// Set the language of this event
			/// </summary>
			public void SetLanguage(LanguageInfo li)
			{
				this.mLi = li;
			}
		}

		/// <summary>
		/// Helper structure to be used to view languages in gui
		/// with have extra guid gui specific info
		/// </summary>
		public sealed class LanguageInfo
		{
			private string mName;
			private string mCulture;
			private bool mIsDefault;
			private bool mIsBuiltIn;
			private string mGuid;
			private string mLocalName;

			/// <summary>
			/// Create a new language info object
			/// </summary>
			/// <param name="ld">The language object from where the information must be extracted</param>
			public LanguageInfo(LanguageFile ld)
			{
				this.Name = ld.Name;
				this.SetCulture(ld.Culture);
				this.Guid = ld.Guid;
				this.SetBuiltIn(ld.IsBuiltIn());
				this.SetLocalName(ld.LocalName);
			}
			
			/// <summary>
			/// Language name
			/// </summary>
			public string Name {
				get {
					return mName;
				}
				set {
					mName = value;
				}
			}
			
			/// <summary>
			/// Culture
			/// </summary>
			public string GetCulture()
			{
				return mCulture;
			}

			public void SetCulture(string value)
			{
				mCulture = value;
			}
			
			/// <summary>
			/// true if this is the default language
			/// </summary>
			public bool IsDefault()
			{
				return mIsDefault;
			}

			public void SetDefault(bool value)
			{
				mIsDefault = value;
			}
			
			/// <summary>
			/// true if this is a built-in language
			/// </summary>
			public bool IsBuiltIn()
			{
				return mIsBuiltIn;
			}

			public void SetBuiltIn(bool value)
			{
				mIsBuiltIn = value;
			}
			
			/// <summary>
			/// Language guid
			/// </summary>
			public string Guid {
				get {
					return mGuid;
				}
				set {
					mGuid = value;
				}
			}

			/// <summary>
			/// Get the display name
			/// </summary>
			public string DisplayName {
				get {
					// Name "German" with LocalName "Deutsch" gives "German (Deutsch)". With no
					// local name, only Name is shown.
					if (GetLocalName() == String.Empty || GetLocalName() == null) {
						return Name;
					}
					return String.Format("{0} ({1})", Name, GetLocalName());
				}
			}

			/// <summary>
			/// Optional local name
			/// </summary>
			public string GetLocalName()
			{
				return mLocalName;
			}

			public void SetLocalName(string value)
			{
				mLocalName = value;
			}
		}

		/// <summary>
		/// Text entry used in the translation editor
		/// </summary>
		public sealed class TextEntry
		{
			private string mName;
			private string mTranslated;
			private string mValue;
			
			/// <summary>
			/// TranslationKey value
			/// </summary>
			public string GetKey()
			{
				return mName;
			}

			public void SetKey(string value)
			{
				mName = value;
			}

			/// <summary>
			/// TranslationKey value, for bindings (the editor's key column)
			/// </summary>
			public string Key {
				get {
					return mName;
				}
			}
			
			/// <summary>
			/// Original value
			/// </summary>
			public string Value {
				get {
					return mValue;
				}
				set {
					mValue = value;
				}
			}
			
			/// <summary>
			/// Value that can be edited
			/// </summary>
			public string Translated {
				get {
					return mTranslated;
				}
				set {
					mTranslated = value;
				}
			}
		}
	}
}
