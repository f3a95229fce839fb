/*
 * Persists a list of integer bucket ids as JSON in the data folder. The shared instance reads that
 * file once on first access, and adding or removing an id rewrites the file straight away, but
 * only when the list actually changes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxroVio.Data
{
    public class WFBucketsSettings
    {
        private static WFBucketsSettings _ins;
        public static WFBucketsSettings INS
        {
            get
            {
                if (_ins == null)
                {
                    _ins = new WFBucketsSettings();
                    _ins.ReadFile();
                }
                return _ins;
            }
        }

        public List<int> NotShowingList = new List<int>();
        public WFBucketsSettings()
        {

        }
        /// <summary>
        /// A missing file leaves the list empty; a parse error or a null result is swallowed by the
        /// catch, keeping the current list.
        /// </summary>
        public void ReadFile()
        {
            try
            {
                string f_f = Path.Combine(DefaultData.Instance.cFolder, "BucketsSettings.bs");
                if (File.Exists(f_f))
                {
                    WFBucketsSettings wfB_buSe = JsonConvert.DeserializeObject<WFBucketsSettings>(File.ReadAllText(f_f));
                    NotShowingList = wfB_buSe.NotShowingList;
                }
            }
            catch
            {
            }
        }
        public void SaveFile()
        {
            // Has no catch, so a write failure reaches the caller of AddNotShowingBucket or
            // RemoveNotShowingBucket after the list has already changed.
            File.WriteAllText(Path.Combine(DefaultData.Instance.cFolder, "BucketsSettings.bs"), JsonConvert.SerializeObject(this));

        }

        public void AddNotShowingBucket(int b)
        {
            // Keeps ids unique: adding 5 twice stores it once and saves only on the first call.
            if (!NotShowingList.Contains(b))
            {
                NotShowingList.Add(b);
                SaveFile();
            }
        }
        public void RemoveNotShowingBucket(int b)
        {
            if (NotShowingList.Contains(b))
            {
                NotShowingList.Remove(b);
                SaveFile();
            }
        }
    }

}
