using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ApplicationServices.Interfaces
{
    public interface ITrayAppViewModel
    {
        UserControl UserControl { get; set; }

        /// <summary>
        /// Application icon.
        /// </summary>
        string Icon { get; set; }

        /// <summary>
        /// Version display in the window.
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// Main window title.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Translation lookup for the tray window; it may be null until assigned.
        /// </summary>
        Dictionary<string, string> LocalizationDictionary { get; set; }
    }
}
