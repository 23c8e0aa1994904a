/*
 * Keeps a singleton loop that, on each pass, reads the current URL from the clipboard into
 * ClipboardUrl so that other threads can read it. The value is guarded by a lock that comes from
 * ThreadBase, because it is not declared in this class. Whether the loop keeps running is decided
 * by the result of the base OnThreadLoop.
 */
namespace lanlevex.BO {
	using System;
	using ant.download;
	using ant.download.api;
    using ant.download.BO.enums;
    using lanlevex.BO;
    using ninja;
	using System.Runtime.Serialization.Json;
	using System.Windows;
	using System.Windows.Media.Animation;


	public class AntUIElementsThread : ThreadBase {
		
        #region Properties

        /// <summary>
        /// The last copied url to clipboard
        /// </summary>
		public String ClipboardUrl {
			get {
				lock(this._lock) {
					return this._clipboardUrl;
				}
			}
			set {
				lock(this._lock) {
					this._clipboardUrl = value;
				}
			}
		}

        /// <summary>
        /// Instance of this singleton class
        /// </summary>
        public static AntUIElementsThread Instance {
			get {
				return _instance;
			}
		}

        #endregion Properties

		private String _clipboardUrl = String.Empty;
		
		public AntUIElementsThread() {

		}

        protected override bool OnThreadLoop() {

			this.ClipboardUrl = global::easy.vpn.BO.Misc.GetClipboardUrl();

			


			return base.OnThreadLoop();
        }

		private static AntUIElementsThread _instance = new AntUIElementsThread();
	}
}
