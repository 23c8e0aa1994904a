using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ant.download;
using ant.download.api;
using ant.download.BO.enums;
using lanlevex.api;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ninja;

namespace easy.vpn.BO
{
    /// <summary>
    /// The Misc member that looks up the media behind a page address (WPF progress dialog).
    /// </summary>
    public static partial class Misc
    {
        /// <summary>What loadUrl found: the media entries, and whether nothing more needs telling the user
        /// (the search was cancelled).</summary>
        public sealed class UrlLoadResult
        {
            private readonly bool handled;

            public UrlLoadResult(List<AntMediaEntry> media, bool handled)
            {
                Media = media;
                this.handled = handled;
            }

            public List<AntMediaEntry> Media { get; private set; }

            public bool isHandled()
            {
                return handled;
            }
        }

        /// <summary>
        /// Looks up the media behind a page address off the UI thread (a cancellable progress dialog over a
        /// MetroWindow owner) and hands the result to onDone on the owner's thread.
        /// </summary>
        public static void loadUrl(string url, bool flatList, string firstArgument, string secondArgument, Func<UrlLoadResult, bool> onDone, Window owner)
        {
            LanguageEngine lang = LanguageEngine.GetInstance();
            MetroWindow metro = owner as MetroWindow;
            Task<ProgressDialogController> progress = metro != null
                ? metro.ShowProgressAsync(lang.TranslationByKey("Misc_PleaseWait"), lang.TranslationByKey("AddDownload_Checking"), false)
                : Task.FromResult<ProgressDialogController>(null);
            progress.ContinueWith(p =>
            {
                ProgressDialogController controller = p.Result;
                if (controller != null)
                {
                    controller.SetCancelText(lang.TranslationByKey("Button_Cancel"));
                    controller.SetCancelable(true);
                }
                List<AntMediaEntry> media = AntMediaResolver.ResolveSafe(url, flatList, firstArgument, secondArgument,
                    delegate(object s, AntMediaResolver.AntMediaResolverCallbackArgs args) { args.SetCancelled(controller != null && controller.IsCanceled); });
                bool cancelled = controller != null && controller.IsCanceled;
                if (controller != null)
                    controller.CloseAsync();
                UrlLoadResult result = new UrlLoadResult(cancelled ? new List<AntMediaEntry>() : media, cancelled);
                owner.Dispatcher.BeginInvoke(new Action(() => onDone(result)));
            });
        }
    }
}
