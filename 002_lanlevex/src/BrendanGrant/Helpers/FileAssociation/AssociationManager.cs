using System;
using System.Collections.Generic;
using System.Linq;

namespace BrendanGrant.Helpers.FileAssociation {
	/// <summary>
	/// Class used to simplify the association process between this
	/// Application and a given file extension
	/// </summary>

	class AssociationManager {
		/// <summary>
		/// Check to see if this file type is associated
		/// </summary>
		/// <param name="progId">ProgID we expect it to be assigned to</param>
		/// <param name="extensions">Extensions to test in [.xxx] format</param>
		/// <returns>Array of unassociated extensions</returns>
		public string[] CheckAssociation(string progId, params string[] extensions) {
			// An extension counts as unassociated when its entry is missing or points to another
			// ProgID; an empty list yields an empty array.
			List<string> unassociated = new List<string>();
			foreach (string extension in extensions) {
				ShellVerb fai = new ShellVerb(extension);
				if (!fai.Exists() || fai.Description != progId) {
					unassociated.Add(extension);
				}
			}
			return unassociated.ToArray();
		}


		/// <summary>
		/// Associates this application with the specified extensions
		/// </summary>
		/// <param name="progId">ProgID to give the application</param>
		/// <param name="executablePath">Path to the executable for this application</param>
		/// <param name="extensions">Extensions this app should handle</param>
		public void Associate(string progId, string executablePath, params string[] extensions) {
			foreach (string extension in extensions) {
				ShellVerb fai = new ShellVerb(extension);
				// The ProgID (the key's default value) is set whether or not the key existed, so existing
				// entries are also repointed.
				if (!fai.Exists()) {
					fai.Create();
				}
				fai.Description = progId;
			}

			// The program entry is created only once, but an open verb using executablePath is
			// added on every call.
			ShellVerb pai = new ShellVerb(progId);
			if (!pai.Exists()) {
				pai.Create();
			}
			pai.WriteHandler(new HandlerEntry("open", executablePath));
		}


		/// <summary>
		/// Associates this application with the specified extensions
		/// </summary>
		/// <param name="progId">ProgID to give the application</param>
		/// <param name="extensions">Extensions this app should handle</param>
		public void Associate(string progId, params string[] extensions) {
			foreach (string extension in extensions) {
				ShellVerb fai = new ShellVerb(extension);
				if (!fai.Exists()) {
					fai.Create();
				}
				fai.Description = progId;
			}
		}


	}
}
