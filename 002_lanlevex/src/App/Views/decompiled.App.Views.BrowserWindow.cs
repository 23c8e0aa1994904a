/*
 * A MahApps Metro window whose content is set up only by InitializeComponent.
 */
using MahApps.Metro.Controls;

namespace App.Views {
  public sealed partial class BrowserWindow : MetroWindow {
    public BrowserWindow() {
      this.InitializeComponent();
    }
  }
}
