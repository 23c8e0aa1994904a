/*
 * Shows the download manager's queues in a combo box, optionally preceded by a default entry, and
 * turns button clicks and selection changes into QueueEventArgs events carrying the selected guid
 * and queue entry. PopulateQueue rebuilds the items and restores a selection. It runs when the
 * control loads, and again through RefreshQueue whenever the app language changes.
 * OnQueueSelectionChanged keeps the edit and delete buttons and the stored selected guid in step
 * with the chosen item.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using ant.download.api;
using ant.util;
using ninja;

namespace App.Views {
  /// <summary>
  ///   Interaction logic for QueueSelector.xaml
  /// </summary>
  public sealed partial class QueueSelector : UserControl {
    /// <summary>
    /// Raised when the user has clicked the choose button.
    /// </summary>
    public event EventHandler<QueueEventArgs> Chosen;

    /// <summary>
    /// Raised when the user has requested to edit a queue.
    /// </summary>
    public event EventHandler<QueueEventArgs> Edit;

    /// <summary>
    /// Raised when the user has requested to delete a queue.
    /// </summary>
    public event EventHandler<QueueEventArgs> Delete;

    /// <summary>
    /// Raised when the combobox has changed it's selection.
    /// </summary>
    public event EventHandler<QueueEventArgs> SelectionChanged;

    /// <summary>
    /// Read only inside PopulateQueue, so a change shows on the next load or refresh.
    /// </summary>
    private bool showDefault = true;
    /// <summary>
    /// Gets or sets whether the combobox should contain a default entry.
    /// </summary>
    public bool ShowDefault {
      get {
        return showDefault;
      }
      set {
        showDefault = value;
      }
    }


    public QueueSelector() {
      InitializeComponent();
      this.Loaded += new RoutedEventHandler(OnLoaded);
      // Subscribes so the list is rebuilt whenever the app language changes.
      LanguageEngine.GetInstance().AddLanguageChanged(OnLanguageChanged);
    }

    /// <summary>
    /// Called when the app language has changed.
    /// </summary>
    private void OnLanguageChanged(object sender, LanguageEngine.LanguageChangedArgs e) {
      // Rebuilding makes the combo box read the default entry's translated Name again, while
      // RefreshQueue passes the current value so the selection survives.
      RefreshQueue();
    }

    void OnLoaded(object sender, RoutedEventArgs e) {
      PopulateQueue(String.Empty);
    }

    /// <summary>
    /// Set by OnQueueSelectionChanged to the selected item's Guid, or to null when nothing is
    /// selected.
    /// </summary>
    string selectedGuid;
    public string GetSelectedGuid() {
      return selectedGuid;
    }
    public void SetSelectedGuid(string value) {
      selectedGuid = value;
    }

    public bool IsDefaultSelected() {
      QueueItem selected = queueCombo.SelectedItem as QueueItem;

      if (selected == null)
        return false;
      return selected.IsDefault();
    }

    private void OnChooseClick(object sender, RoutedEventArgs e) {
      QueueItem item = queueCombo.SelectedItem as QueueItem;

      // When nobody subscribes, nothing is raised. Otherwise Entry is null if the selection is not
      // a QueueItem.
      if (Chosen == null)
        return;

      Chosen(this, new QueueEventArgs {
        Guid = queueCombo.SelectedValue as string,
        Entry = item == null ? null : item.Entry,
      });
    }


    public void RefreshQueue() {
      // Passes the current selected value, so the same queue stays selected after the items are
      // rebuilt.
      PopulateQueue(queueCombo.SelectedValue as string);
    }

    /// <summary>
    /// Populates the combobox with current queues.
    /// </summary>
    public void PopulateQueue(string initialValue) {
      List<AntQueueInfo> queues = AntDownloadManager.GetInstance().ListQueues();

      List<QueueItem> items = new List<QueueItem>();

      // The default item is added first, so index 0 is the default entry whenever ShowDefault is
      // true.
      if (this.ShowDefault) {
        QueueItem defaultItem = new QueueItem();
        defaultItem.SetDefault(true);
        items.Add(defaultItem);
      }

      foreach (AntQueueInfo queue in queues) {
        items.Add(new QueueItem { Entry = queue });
      }

      queueCombo.ItemsSource = items;
      // If no item matches initialValue, SelectedIndex stays -1 and the first item is selected
      // instead, for example the default entry when ShowDefault is true.
      queueCombo.SelectedValue = initialValue;
      if (queueCombo.SelectedIndex == -1)
        queueCombo.SelectedIndex = 0;
    }

    private void OnDeleteClick(object sender, RoutedEventArgs e) {
      QueueItem item = queueCombo.SelectedItem as QueueItem;

      if (Delete == null)
        return;

      Delete(this, new QueueEventArgs {
        Guid = queueCombo.SelectedValue as string,
        Entry = item == null ? null : item.Entry,
      });
    }

    private void OnEditClick(object sender, RoutedEventArgs e) {
      QueueItem item = queueCombo.SelectedItem as QueueItem;

      if (Edit == null)
        return;

      Edit(this, new QueueEventArgs {
        Guid = queueCombo.SelectedValue as string,
        Entry = item == null ? null : item.Entry,
      });
    }

    private void OnQueueSelectionChanged(object sender, SelectionChangedEventArgs e) {
      QueueItem item = queueCombo.SelectedItem as QueueItem;

      // A default or empty selection disables both buttons. An entry whose Guid is null can be
      // edited but not deleted. Any other entry allows both.
      if (item == null || item.IsDefault()) {
        deleteButton.IsEnabled = false;
        editButton.IsEnabled = false;
      } else if (item.Guid == null) {
        deleteButton.IsEnabled = false;
        editButton.IsEnabled = true;
      } else {
        editButton.IsEnabled = true;
        deleteButton.IsEnabled = true;
      }

      if (item == null) {
        SetSelectedGuid((string)null);
      } else {
        SetSelectedGuid(item.Guid);
      }

      // SelectionChanged is not raised when the selection is cleared, although the stored guid
      // still becomes null.
      if (item != null && SelectionChanged != null)
        SelectionChanged(this, new QueueEventArgs {
          Guid = item.Guid,
          Entry = item.Entry
        });

    }
    /// <summary>
    /// Translation callback for WpfLocalization.
    /// </summary>
    private object OnTranslate(System.Globalization.CultureInfo culture, System.Globalization.CultureInfo uiCulture, object parameter) {
      // The parameter is used as the translation key. A non-string parameter is passed on as null.
      return LanguageEngine.GetInstance().Translate(parameter as string);
    }
  }
}
