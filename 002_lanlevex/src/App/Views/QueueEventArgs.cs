using System;
using System.Text;
using ant.download.api;
using ninja;

namespace App.Views {
  public sealed partial class QueueSelector {

    /// <summary>
    /// Guid is the combobox selected value, so for the default entry it holds the default item's
    /// Guid rather than a queue's.
    /// </summary>
    public sealed class QueueEventArgs : EventArgs {
      private string guid;
      private AntQueueInfo entry;
      public string Guid {
        get {
          return guid;
        }
        set {
          guid = value;
        }
      }

      /// <summary>
      /// Gets or sets the selected queue entry. Will be null if
      /// nothing or the default entry is selected.
      /// </summary>
      public AntQueueInfo Entry {
        get {
          return entry;
        }
        set {
          entry = value;
        }
      }
    }

    /// <summary>
    /// This class is mainly a wrapper on top of AntQueueInfo.
    /// It allows us to create a combo box that can either have a default entry
    /// or an entry that reflects a queue.
    /// </summary>
    public sealed partial class QueueItem {
      private bool isDefault;
      private AntQueueInfo entry;

      public string Name {
        get {
          // Translated on every read, so rebinding after a language change shows the new text. A
          // non-default item needs Entry set before Name is read.
          if (IsDefault())
            return LanguageEngine.GetInstance().Translate(StringTable.GetString(-1412732914));
          else
            return Entry.Name;
        }
      }

      /// <summary>
      /// Gets the guid underlying this, "QueueItem".
      /// </summary>
      public string Guid {
        get {
          // The default entry has a fixed Guid, which lets PopulateQueue reselect it by value.
          if (IsDefault())
            return StringTable.GetString(-1412746918);
          else if (Entry == null)
            return String.Empty;
          else
            return Entry.Guid;
        }
      }

      public AntQueueInfo Entry {
        get {
          return entry;
        }
        set {
          entry = value;
        }
      }

    }
  }
}
