// Stand-in for AForge.Video.DirectShow's device enumeration: FilterInfoCollection lists the capture
// devices of a DirectShow category (FilterCategory), each as a FilterInfo with its moniker string.
// The stand-in reaches no DirectShow device, so every category lists no device.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        /// <summary>CLSID_VideoInputDeviceCategory.</summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        internal FilterInfo(string monikerString)
        {
            MonikerString = monikerString;
        }

        public string MonikerString { get; }
    }

    public class FilterInfoCollection : ReadOnlyCollection<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
            : base(new List<FilterInfo>())
        {
        }
    }
}
