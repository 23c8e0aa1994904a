namespace lanlevex
{
  using System;
  using ant.download.api;
  using System.Windows.Controls;
  using System.Collections.Generic;
  using System.Windows.Input;
  using ant.download.BO;
  using System.Windows;
  using lanlevex.BO;
  using global::ninja;
  using ant.download.BO.enums;

  /// <summary>
  /// Download list base.
  /// </summary>
  public class DownloadListBase : UserControl
  {
    #region commands
    /// <summary>
    /// The command open folder.
    /// </summary>
    public static RoutedCommand CommandOpenFolder = new RoutedCommand();

    /// <summary>
    /// The command execute file.
    /// </summary>
    public static RoutedCommand CommandExecuteFile = new RoutedCommand();

    /// <summary>
    /// The command pause download.
    /// </summary>
    public static RoutedCommand CommandPauseDownload = new RoutedCommand();

    /// <summary>
    /// The command resume download.
    /// </summary>
    public static RoutedCommand CommandResumeDownload = new RoutedCommand();

    /// <summary>
    /// The command edit download.
    /// </summary>
    public static RoutedCommand CommandEditDownload = new RoutedCommand();

    /// <summary>
    /// The command delete data.
    /// </summary>
    public static RoutedCommand CommandDeleteData = new RoutedCommand();

    /// <summary>
    /// The command refresh link.
    /// </summary>
    public static RoutedCommand CommandRefreshLink = new RoutedCommand();

    /// <summary>
    /// The command rerun media download.
    /// </summary>
    public static RoutedCommand CommandRerunMediaDownload = new RoutedCommand();

    /// <summary>
    /// The command view properties.
    /// </summary>
    public static RoutedCommand CommandViewProperties = new RoutedCommand();
    #endregion

    #region event handlers
    /// <summary>
    /// Occurs when sort order changed.
    /// </summary>
    public event EventHandler<EventArgs> SortOrderChanged;

    /// <summary>
    /// Occurs when run confirm box.
    /// </summary>
    public event EventHandler<RunConfirmEventArgs> RunConfirmBox;

    /// <summary>
    /// Occurs when edit download clicked.
    /// </summary>
    public event EventHandler<EditDownloadEventArgs> EditDownloadClicked;

    /// <summary>
    /// Occurs when delete clicked.
    /// </summary>
    public event EventHandler<DeleteDownloadEventArgs> DeleteClicked;

    /// <summary>
    /// Occurs when refresh link clicked.
    /// </summary>
    public event EventHandler<EditDownloadEventArgs> RefreshLinkClicked;

    /// <summary>
    /// Occurs when move queue clicked.
    /// </summary>
    public event EventHandler<MoveQueueEventArgs> MoveQueueClicked;
    #endregion

    /// <summary>
    /// Gets or sets the right click menu.
    /// </summary>
    /// <value>The right click menu.</value>
    protected ContextMenu RightClickMenu { get; set; }

    /// <summary>
    /// Raises the custom command.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void CanExecuteCustomCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      /* only when a single item is selected */
      e.CanExecute = this.Selected.Count == 1;
    }

    /// <summary>
    /// File execution is enabled only for exactly one selected download that has reached 100
    /// percent; any other selection count disables it.
    /// </summary>
    protected void CanExecuteFileCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      if (this.Selected.Count != 1)
      {
        e.CanExecute = false;
        return;
      }

      e.CanExecute = this.Selected[0].PercentComplete >= 100d;
    }

    /// <summary>
    /// Raise the double click function when click on row.
    /// </summary>
    /// <param name="guid">Selected row Guid.</param>
    protected void DoubleClickAction(string guid)
    {
      // The configured action is read on every double click, so a change in configuration applies
      // at once. Values not listed do nothing.
      switch (AntSingleton<AntConfigManager>.Instance.GetDoubleClickAction())
      {
        case DoubleClickActionEnum.ShowProperties:
          // ShowProperties reuses the edit event and does nothing when there are no subscribers.
          if (this.EditDownloadClicked != null)
            this.EditDownloadClicked(this, new EditDownloadEventArgs { Guid = guid });
          break;
        case DoubleClickActionEnum.OpenFolder:
          AntDownloadManager.Instance.OpenLocation(guid);
          break;
        case DoubleClickActionEnum.ExecuteFile:
          // Uses false as the second argument, the same as Menu_ExecFile_Click.
          AntDownloadManager.Instance.Execute(guid, false);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Raises the pause command.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void CanPauseDownloadCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = false;
      foreach (var download in this.Selected)
      {
        // Starts false, so an empty selection disables Pause. It is enabled if at least one
        // selected download is not paused.
        e.CanExecute |= !download.Paused;
      }
    }

    /// <summary>
    /// Raises the resume command.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void CanResumeDownloadCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = false;
      foreach (var download in this.Selected)
      {
        // Mirror of the pause check: enabled if at least one selected download is paused, and
        // disabled for an empty selection.
        e.CanExecute |= download.Paused;
      }
    }

    /// <summary>
    /// Raises the refresh link command.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void CanRefreshLinkCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      if (this.Selected.Count != 1)
      {
        e.CanExecute = false;
        return;
      }

      // Link refresh needs exactly one download that is neither currently downloading nor
      // complete.
      e.CanExecute = !this.Selected[0].IsDownloading && this.Selected[0].PercentComplete < 100d;
    }

    protected virtual void OnSelectedOrderChanged(List<string> guids)
    {
    }

    /// <summary>
    /// Raises the edit download command.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void CanEditDownloadCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      if (this.Selected.Count != 1)
      {
        e.CanExecute = false;
        return;
      }

      // Editing needs exactly one download that is not currently downloading.
      e.CanExecute = !this.Selected[0].IsDownloading;
    }

    /// <summary>
    /// Raises the rerun media command.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void CanRerunMediaCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      if (this.Selected.Count != 1)
      {
        e.CanExecute = false;
        return;
      }

      // Re-convert is enabled for one selected download whose ConvertTo differs from the empty
      // string.
      e.CanExecute = this.Selected[0].ConvertTo != string.Empty;
    }

    /// <summary>
    /// Raises the view properties command.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void CanViewPropertiesCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.Selected.Count == 1;
    }

    /// <summary>
    /// Init this instance.
    /// </summary>
    protected void BaseInit()
    {
      // These bindings supply only CanExecute checks, with no Executed handler attached here.
      // CommandDeleteData reuses the single-selection check of CommandOpenFolder.
      this.CommandBindings.Add(new CommandBinding(CommandOpenFolder, null, this.CanExecuteCustomCommand));
      this.CommandBindings.Add(new CommandBinding(CommandExecuteFile, null, this.CanExecuteFileCommand));
      this.CommandBindings.Add(new CommandBinding(CommandPauseDownload, null, this.CanPauseDownloadCommand));
      this.CommandBindings.Add(new CommandBinding(CommandResumeDownload, null, this.CanResumeDownloadCommand));
      this.CommandBindings.Add(new CommandBinding(CommandEditDownload, null, this.CanEditDownloadCommand));
      this.CommandBindings.Add(new CommandBinding(CommandRefreshLink, null, this.CanRefreshLinkCommand));
      this.CommandBindings.Add(new CommandBinding(CommandRerunMediaDownload, null, this.CanRerunMediaCommand));
      this.CommandBindings.Add(new CommandBinding(CommandViewProperties, null, this.CanViewPropertiesCommand));
      this.CommandBindings.Add(new CommandBinding(CommandDeleteData, null, this.CanExecuteCustomCommand));
    }

    protected void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }

    protected void ComboBox_DropDownOpened(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Move selected download to top of list.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_MoveTop_Click(object sender, RoutedEventArgs e)
    {
      var orders = new List<string>();

      // Walks the selection from last to first. If MoveTop puts each item at the head, earlier
      // selections end up above later ones: for A, B, C the calls go C, B, A, leaving A, B, C on
      // top. The orders list therefore holds the guids in reverse selection order.
      for (int i = this.Selected.Count - 1; i >= 0; i--)
      {
        orders.Add(this.Selected[i].Guid);
        AntDownloadManager.Instance.MoveTop(this.Selected[i].Guid);
      }

      if (this.SortOrderChanged != null)
      {
        // SortOrderChanged is always raised with null event args, so handlers must not read e.
        this.SortOrderChanged(this, null);
      }

      this.OnSelectedOrderChanged(orders);
    }

    /// <summary>
    /// Passing no guids only raises SortOrderChanged and skips OnSelectedOrderChanged.
    /// </summary>
    protected void RaiseSortOrderChanged(List<string> guids = null)
    {
      if (this.SortOrderChanged != null)
      {
        this.SortOrderChanged(this, null);
      }

      if (guids != null)
      {
        this.OnSelectedOrderChanged(guids);
      }
    }

    /// <summary>
    /// Move selected download to bottom of list.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_MoveBottom_Click(object sender, RoutedEventArgs e)
    {
      var orders = new List<string>();

      // Walks the selection in order, so for A, B, C the calls go A, B, C. If MoveBottom appends
      // each item at the end, C ends up last. Here orders keeps the selection order.
      foreach (var selected in this.Selected)
      {
        orders.Add(selected.Guid);
        AntDownloadManager.Instance.MoveBottom(selected.Guid);
      }

      if (this.SortOrderChanged != null)
      {
        this.SortOrderChanged(this, null);
      }

      this.OnSelectedOrderChanged(orders);
    }

    /// <summary>
    /// Opens containing folder for selected download.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_OpenLocation_Click(object sender, RoutedEventArgs e)
    {
      // Acts only when exactly one download is selected; otherwise the click is ignored.
      if (this.Selected.Count != 1)
        return;

      AntDownloadManager.Instance.OpenLocation(this.Selected[0].Guid);
    }

    /// <summary>
    /// Executes the downloaded file for selected download.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_ExecFile_Click(object sender, RoutedEventArgs e)
    {
      if (this.Selected.Count != 1)
        return;

      AntDownloadManager.Instance.Execute(this.Selected[0].Guid, false);
    }

    /// <summary>
    /// Re-runs convert for selected download.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_ReConvertDownload_Click(object sender, RoutedEventArgs e)
    {
      if (this.Selected.Count != 1)
        return;

      // The two localized parts are joined with a blank line between them. Declining leaves the
      // download untouched.
      var message = string.Format("{0}\n\n{1}", LanguageEngine.GetInstance().TranslationByKey("Menu_ConfirmRerunMedia1"), LanguageEngine.GetInstance().TranslationByKey("Menu_ConfirmRerunMedia2"));
      if (!this.RunConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), message))
        return;

      AntDownloadManager.Instance.RerunConvert(this.Selected[0].Guid);
    }

    /// <summary>
    /// Restarts download for selected item.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_RestartDownload_Click(object sender, RoutedEventArgs e)
    {
      if (this.Selected.Count == 0)
        return;

      // A single confirmation covers the whole selection; declining restarts none of the
      // downloads.
      if (!this.RunConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("Menu_ConfirmRestart")))
        return;

      foreach (var selected in this.Selected)
      {
        AntDownloadManager.Instance.Restart(selected.Guid);
      }
    }

    /// <summary>
    /// Refreshes link for download url.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_RefreshLink_Click(object sender, RoutedEventArgs e)
    {
      if (this.Selected.Count != 1)
        return;

      if (this.RefreshLinkClicked != null)
      {
        this.RefreshLinkClicked(this, new EditDownloadEventArgs { Guid = this.Selected[0].Guid });
      }
    }

    /// <summary>
    /// Edit the selected download.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_EditDownload_Click(object sender, RoutedEventArgs e)
    {
      if (this.Selected.Count != 1)
        return;

      if (this.EditDownloadClicked != null)
      {
        this.EditDownloadClicked(this, new EditDownloadEventArgs { Guid = this.Selected[0].Guid });
      }
    }

    /// <summary>
    /// Deletes selected download.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_DeleteDownload_Click(object sender, RoutedEventArgs e)
    {
      if (this.Selected.Count == 0)
        return;

      if (!this.RunConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("Menu_ConfirmDelete")))
        return;

      // Deletes one download at a time with false as the second argument, unlike the batch call in
      // Menu_DeleteDownloadData_Click, which passes true.
      foreach (var selected in this.Selected)
      {
        AntDownloadManager.Instance.Delete(selected.Guid, false);
      }

      if (this.SortOrderChanged != null)
        this.SortOrderChanged(this, null);
    }

    /// <summary>
    /// Deletes all completed downloads and downloaded files.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_DeleteAllDownloadData_Click(object sender, RoutedEventArgs e)
    {
      if (!this.RunConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("Menu_ConfirmDelete1")))
        return;

      // Passes true, where Menu_DeleteAllDownload_Click passes false; the confirmation text
      // differs to match.
      AntDownloadManager.Instance.DeleteAllCompleted(true);
      if (this.SortOrderChanged != null)
      {
        this.SortOrderChanged(this, null);
      }
    }

    /// <summary>
    /// Deletes all completed downloads (but not downloaded files).
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_DeleteAllDownload_Click(object sender, RoutedEventArgs e)
    {
      if (!this.RunConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("Menu_ConfirmDelete2")))
        return;

      AntDownloadManager.Instance.DeleteAllCompleted(false);
      if (this.SortOrderChanged != null)
      {
        this.SortOrderChanged(this, null);
      }
    }

    /// <summary>
    /// Deletes all downloads and downloaded files.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_DeleteAllDownloadsData_Click(object sender, RoutedEventArgs e)
    {
      if (!this.RunConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("Menu_ConfirmDelete3")))
        return;

      // Passes true, where Menu_DeleteAllDownloads_Click passes false.
      AntDownloadManager.Instance.DeleteAll(true);
      if (this.SortOrderChanged != null)
      {
        this.SortOrderChanged(this, null);
      }
    }

    /// <summary>
    /// Deletes all downloads (but not downloaded files).
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_DeleteAllDownloads_Click(object sender, RoutedEventArgs e)
    {
      if (!this.RunConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("Menu_ConfirmDelete4")))
        return;

      AntDownloadManager.Instance.DeleteAll(false);
      if (this.SortOrderChanged != null)
      {
        this.SortOrderChanged(this, null);
      }
    }

    /// <summary>
    /// Deletes data for selected item.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_DeleteDownloadData_Click(object sender, RoutedEventArgs e)
    {
      if (this.Selected.Count == 0)
        return;

      if (!this.RunConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("Menu_ConfirmDelete5")))
        return;

      // Collects the guids so that the whole selection is removed in one batch call.
      var selectedGuids = new List<string>();
      foreach (var selected in this.Selected)
      {
        selectedGuids.Add(selected.Guid);
      }

      AntDownloadManager.Instance.Delete(selectedGuids, true);
      if (this.SortOrderChanged != null)
      {
        this.SortOrderChanged(this, null);
      }
    }

    /// <summary>
    /// Handles the context menu click event.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void ContextMenu_Click(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Initiate delete all event.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_DeleteAll_Click(object sender, RoutedEventArgs e)
    {
      if (this.DeleteClicked != null)
      {
        // DownloadDetails is null for bulk types, so the handler must pick the downloads from Type
        // alone.
        this.DeleteClicked(this, new DeleteDownloadEventArgs { DownloadDetails = null, Type = DeleteDownloadEventArgs.DeleteType.All });
      }
    }

    /// <summary>
    /// Initiate delete completed event.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_DeleteCompleted_Click(object sender, RoutedEventArgs e)
    {
      if (this.DeleteClicked != null)
      {
        this.DeleteClicked(this, new DeleteDownloadEventArgs { DownloadDetails = null, Type = DeleteDownloadEventArgs.DeleteType.Completed });
      }
    }

    /// <summary>
    /// Languages the resolve callback.
    /// </summary>
    /// <param name="culture">Culture.</param>
    /// <param name="uiCulture">User interface culture.</param>
    /// <param name="parameter">Parameter.</param>
    /// <returns>The resolve callback.</returns>
    protected object LanguageResolveCallback(System.Globalization.CultureInfo culture, System.Globalization.CultureInfo uiCulture, object parameter)
    {
      // A parameter that is not a string is passed to the lookup as null.
      return LanguageEngine.GetInstance().TranslationByKey(parameter as string);
    }

    /// <summary>
    /// Quick delete the completed downloads.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Args</param>
    protected void Menu_ClearCompleted_Click(object sender, RoutedEventArgs e)
    {
      if (this.DeleteClicked != null)
      {
        // Same as Menu_DeleteCompleted_Click but with QuickClear set.
        this.DeleteClicked(this, new DeleteDownloadEventArgs { DownloadDetails = null, Type = DeleteDownloadEventArgs.DeleteType.Completed, QuickClear = true });
      }
    }

    /// <summary>
    /// Quick delete the selected downloads.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Args</param>
    protected void Menu_Clear_Click(object sender, RoutedEventArgs e)
    {
      this.ClearSelected();
    }

    /// <summary>
    /// Clears the selected.
    /// </summary>
    protected void ClearSelected()
    {
      if (this.DeleteClicked != null)
      {
        // ToArray takes a copy of the selection, so later changes to Selected do not alter what
        // the handler receives. No emptiness check is made here, so an empty array can be sent.
        this.DeleteClicked(this, new DeleteDownloadEventArgs { DownloadDetails = this.Selected.ToArray(), Type = DeleteDownloadEventArgs.DeleteType.Single, QuickClear = true });
      }
    }

    /// <summary>
    /// Initiate delete event.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_Delete_Click(object sender, RoutedEventArgs e)
    {
      /* should only be executable when something is selected */
      if (this.Selected.Count == 0)
        return;

      if (this.DeleteClicked != null)
      {
        // The empty-selection check above keeps this event from firing with an empty array.
        this.DeleteClicked(this, new DeleteDownloadEventArgs { DownloadDetails = this.Selected.ToArray(), Type = DeleteDownloadEventArgs.DeleteType.Single });
      }
    }

    /// <summary>
    /// Toggle pause for selected downloads.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_TogglePause(object sender, RoutedEventArgs e)
    {
      foreach (var selected in this.Selected)
      {
        // The second argument is null here, against true in Menu_Pause and false in Menu_Resume.
        // Each selected download is handled on its own.
        AntDownloadManager.Instance.TogglePause(selected.Guid, null);
      }
    }

    /// <summary>
    /// Pause selected downloads.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_Pause(object sender, RoutedEventArgs e)
    {
      foreach (var selected in this.Selected)
      {
        AntDownloadManager.Instance.TogglePause(selected.Guid, true);
      }
    }

    /// <summary>
    /// Resume selected downloads.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void Menu_Resume(object sender, RoutedEventArgs e)
    {
      foreach (var selected in this.Selected)
      {
        AntDownloadManager.Instance.TogglePause(selected.Guid, false);
      }
    }

    /// <summary>
    /// Show confirm box.
    /// </summary>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    public bool RunConfirm(string title, string message)
    {
      // The reply is read synchronously from ea.Result, so a subscriber must set Result before
      // returning. With no subscriber, the default Result of RunConfirmEventArgs is returned.
      var ea = new RunConfirmEventArgs { Title = title, Desc = message };
      if (this.RunConfirmBox != null)
        this.RunConfirmBox(this, ea);

      return ea.Result;
    }

    /// <summary>
    /// Catches and handles context menu open event.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event</param>
    protected void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
      // A menu opened from inside a ScrollViewer is marked handled, which suppresses it. There is
      // no return here, so the checks and menu rebuilding below still run.
      if (this.FindParent(e.OriginalSource as DependencyObject, typeof(ScrollViewer)))
      {
        e.Handled = true;
      }

      // With nothing selected the menu is suppressed and the dynamic entries are not rebuilt.
      if (this.Selected.Count == 0)
      {
        e.Handled = true;
        return;
      }

      if (this.RightClickMenu == null)
        return;

      // Dynamic submenus are found by their Name and rebuilt on every opening, so they reflect the
      // selection at that moment.
      foreach (var entry in this.RightClickMenu.Items)
      {
        var item = entry as MenuItem;
        if (item == null)
          continue;

        switch (item.Name)
        {
          case "MoveToQueueMenu":
            this.AddMoveToQueueEntries(item);
            break;
          case "LimitSpeedMenu":
            this.AddLimitSpeedEntries(item);
            break;
        }
      }
    }

    /// <summary>
    /// Adds limit speed entries.
    /// </summary>
    /// <param name="menuItem">Menu item.</param>
    protected void AddLimitSpeedEntries(MenuItem menuItem)
    {
      if (this.Selected.Count == 0)
        return;

      var download = AntDownloadManager.Instance.Get(this.Selected[0].Guid);
      if (download == null)
        return;

      // Starts from the first selected download's limit. Any selected download with a different
      // limit sets the value to -1. Example: limits 200 and 200 give 200; 200 and 500 give -1.
      var currentLimit = download.MaxDownloadRateKbps;
      var enabled = false;
      foreach (var s in this.Selected)
      {
        var d = AntDownloadManager.Instance.Get(s.Guid);
        if (currentLimit != d.MaxDownloadRateKbps)
        {
          currentLimit = -1;
        }

        // With several selected, the limit shows as enabled if any one of them has it enabled.
        enabled |= d.MaxDownloadRateEnabled;
      }

      // A single selection uses the first download's own values; only multiple selections use the
      // combined enabled flag and the combined limit.
      ContextMenuHelper.BuildMenu(
        menuItem.Items, this.Selected.Count > 1 ? enabled : download.MaxDownloadRateEnabled,
        this.Selected.Count > 1 ? currentLimit : download.MaxDownloadRateKbps,
        () =>
        {
          // One update object is shared by every selected download. Removing the limit means
          // Enabled false with Rate 0.
          var update = new AntDownloadManager.UpdateDownloadInfo
          {
            MaxDownloadRate = new AntMaxDownloadRate
            {
              Enabled = false,
              Rate = 0
            }
          };

          // Applies to the selection at the time the entry is clicked, not at the time the menu
          // was built.
          foreach (var d in this.Selected)
          {
            AntDownloadManager.Instance.UpdateDownload(d.Guid, update);
          }

          return true;
        },
        (limit) =>
        {
          // Setting a limit enables it with the chosen rate for every selected download.
          var update = new AntDownloadManager.UpdateDownloadInfo
          {
            MaxDownloadRate = new AntMaxDownloadRate
            {
              Enabled = true,
              Rate = limit
            }
          };
          foreach (var d in this.Selected)
          {
            AntDownloadManager.Instance.UpdateDownload(d.Guid, update);
          }

          return true;
        });
    }

    /// <summary>
    /// Adds move to queue entries.
    /// </summary>
    /// <param name="queuesMenuItem">Queues menu item.</param>
    protected void AddMoveToQueueEntries(MenuItem queuesMenuItem)
    {
      // Cleared first so that repeated openings do not append duplicate queue entries.
      queuesMenuItem.Items.Clear();
      var queues = AntDownloadManager.Instance.ListQueues();
      foreach (var queue in queues)
      {
        var item = new MenuItem();
        // A queue is ticked only when every selected download already belongs to it. A mixed
        // selection ticks none, and an empty selection starts unchecked.
        var enabled = this.Selected.Count > 0;
        foreach (var d in this.Selected)
        {
          enabled &= d.QueueGuid == queue.Guid;
        }

        item.IsChecked = enabled;

        item.Header = string.Format("{0}", queue.Name);
        // The queue guid travels in Tag and is read back from the clicked item.
        item.Tag = queue.Guid;
        item.Click += (s, a) =>
        {
          var self = s as MenuItem;
          if (self == null)
            return;
          if (this.MoveQueueClicked != null)
          {
            // One MoveQueueClicked event is raised per selected download, and nothing is raised
            // when there are no subscribers.
            foreach (var d in this.Selected)
            {
              this.MoveQueueClicked(this, new MoveQueueEventArgs(d) { QueueGuid = self.Tag as string });
            }
          }
        };

        queuesMenuItem.Items.Add(item);
      }
    }

    /// <summary>
    /// Finds the parent.
    /// </summary>
    /// <returns><c>true</c>, if parent type was found, <c>false</c> otherwise.</returns>
    /// <param name="element">Element.</param>
    /// <param name="type">Type.</param>
    protected bool FindParent(DependencyObject element, Type type)
    {
      // Matches the exact runtime type only, so a subclass of the type does not count. Recurses up
      // the logical tree, not the visual tree.
      if (element.GetType() == type)
        return true;

      var parent = LogicalTreeHelper.GetParent(element);
      if (parent == null)
        return false;

      return this.FindParent(parent, type);
    }

    /// <summary>
    /// The selected.
    /// </summary>
    protected List<DownloadListData> Selected = new List<DownloadListData>();
  }
}
