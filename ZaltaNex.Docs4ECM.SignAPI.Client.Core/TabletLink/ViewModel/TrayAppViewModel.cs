/*
 * Implements the tray app view model as plain settable properties. The constructor supplies a new
 * MainWindowUC as the content control and a fixed title.
 */
using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.UC;
using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ApplicationServices.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ViewModel
{
    public class TrayAppViewModel : ITrayAppViewModel
    {
        public UserControl UserControl { get; set; }
        public string Icon { get; set; }
        public string Version { get; set; }
        public string Title { get; set; }
        public Dictionary<string, string> LocalizationDictionary { get; set; }

        /// <summary>
        /// Icon, Version and LocalizationDictionary stay null until a caller assigns them.
        /// </summary>
        public TrayAppViewModel()
        {
            UserControl = new MainWindowUC();
            Title = "TabletLinkTrayApp";
        }
    }
}
