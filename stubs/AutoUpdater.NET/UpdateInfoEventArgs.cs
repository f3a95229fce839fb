// Stand-in for AutoUpdater.NET's UpdateInfoEventArgs: what an update check found, the newest version
// and where to get it. The stand-in checks no update server: it only carries the values it is given.
using System;

namespace AutoUpdaterDotNET
{
    public class UpdateInfoEventArgs : EventArgs
    {
        public Version CurrentVersion { get; set; }

        public string DownloadURL { get; set; }

        public string ChangelogURL { get; set; }

        public bool Mandatory { get; set; }
    }
}
