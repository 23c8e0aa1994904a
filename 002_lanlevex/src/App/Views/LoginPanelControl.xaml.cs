using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ant.download.api;

/// <summary>
/// The stored site logins of the login window: a list by domain with Add, Edit, Remove and Close;
/// the window opens the editor or removes the login.
/// </summary>
public partial class LoginPanelControl : UserControl
{
    public class LoginRequestedArgs : EventArgs
    {
        public AntLoginManager.AntLoginDetails Login { get; set; }
    }

    public event EventHandler<EventArgs> AddRequested;
    public event EventHandler<LoginRequestedArgs> EditRequested;
    public event EventHandler<LoginRequestedArgs> RemoveRequested;
    public event EventHandler<EventArgs> CloseRequested;

    public LoginPanelControl()
    {
        InitializeComponent();
        UpdateButtons();
    }

    /// <summary>Reads the logins again from the login store.</summary>
    public void Reload()
    {
        Logins.ItemsSource = Singleton<AntLoginManager>.GetInstance().GetLogins().OrderBy(l => l.Domain).ToList();
        UpdateButtons();
    }

    AntLoginManager.AntLoginDetails Selected
    {
        get { return Logins.SelectedItem as AntLoginManager.AntLoginDetails; }
    }

    void UpdateButtons()
    {
        EditButton.IsEnabled = RemoveButton.IsEnabled = Selected != null;
    }

    private void Logins_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        UpdateButtons();
    }

    private void Add_Click(object sender, RoutedEventArgs e)
    {
        if (AddRequested != null)
            AddRequested(this, EventArgs.Empty);
    }

    private void Edit_Click(object sender, RoutedEventArgs e)
    {
        if (Selected != null && EditRequested != null)
            EditRequested(this, new LoginRequestedArgs { Login = Selected });
    }

    private void Remove_Click(object sender, RoutedEventArgs e)
    {
        if (Selected != null && RemoveRequested != null)
            RemoveRequested(this, new LoginRequestedArgs { Login = Selected });
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        if (CloseRequested != null)
            CloseRequested(this, EventArgs.Empty);
    }
}
