/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.UC
{
  public partial class MainWindowUC : UserControl
  {
    public MainWindowUC()
    {
      InitializeComponent();
    }
  }
}
