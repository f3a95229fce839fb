/*
 * Builds the list of statuses a work item can be moved to. It creates one CustomLableIcon per
 * CStatus, hands each the work item and the name of its current status, and exposes the set as
 * ObvPersItem for binding. Setting SearchText rebuilds the full list from the stored statuses. It
 * then drops every icon whose label text does not contain the search text, ignoring case, and
 * raises one change notification for ObvPersItem.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls.mForms.UserControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace IxroVio.Forms.Controls.ControlsVM
{
    public class MoveToVM : ModelBase
    {
        long _env_id1;
        List<CStatus> CStatus1 = new List<CStatus>();
        WFItem env1 = new WFItem();
        string _serachtext;
        /// <summary>
        /// Order matters: curStat must be resolved before GetStatuses runs, because every icon
        /// built there receives curStat.
        /// </summary>
        public MoveToVM(List<CStatus> cStatus, WFItem env)
        {
            env1 = env;
            _env_id1 = env.Envelope_id;
            CStatus1 = cStatus;
            Model = env.GetYMMLong();
            curStat = GetCurStatus(cStatus, env.Status);
            _obvPersItem = GetStatuses(cStatus);
        }
        public string Name { get; set; }
        public string Model { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// GetStatuses results and SearchText write to this backing store directly, bypassing the
        /// public setter, so SearchText raises the notification itself.
        /// </summary>
        private ObservableCollection<CustomLableIcon> _obvPersItem { get; set; }
        public ObservableCollection<CustomLableIcon> ObvPersItem
        {
            get { return _obvPersItem; }
            set
            {
                _obvPersItem = value;
                this.OnPropertyChanged("ObvPersItem");
            }
        }

        /// <summary>
        /// Builds a fresh collection on each call, so filtering in SearchText never alters a list
        /// that was handed out earlier.
        /// </summary>
        private ObservableCollection<CustomLableIcon> GetStatuses(List<CStatus> cStatus)
        {
            ObservableCollection<CustomLableIcon> tempdown = new ObservableCollection<CustomLableIcon>();
            foreach (CStatus stat in cStatus)
            {

                CustomLableIcon c = new CustomLableIcon(stat.Name, stat.id, env1, curStat);
                c.Margin = new Thickness()
                {
                    Left = 5,
                    Top = 5,
                    Right = 5,
                    Bottom = 5
                };
                tempdown.Add(c);
            }
            return tempdown;
        }

        public string SearchText
        {
            get
            {
                return _serachtext;
            }
            set
            {
                _serachtext = value;
                this.OnPropertyChanged("SearchText");

                // Always restarts from the full list, so narrowing and widening a search behave
                // alike; a null search text leaves the full list.
                _obvPersItem = GetStatuses(CStatus1);
                int count = _obvPersItem.Count;
                if (_serachtext != null)
                {
                    ObservableCollection<CustomLableIcon> _sourse = new ObservableCollection<CustomLableIcon>();
                    for (int i = 0; i < count; i++)
                    {

                        // Matches are gathered first and removed afterwards, since count was fixed
                        // before the loop and removing inside it would shift indexes. Example:
                        // search "pa" keeps "Paint" and "Parts" and removes "Estimate".
                        if (!ChkWord(_obvPersItem[i].Name.Content.ToString(), _serachtext))
                        {

                            _sourse.Add(_obvPersItem[i]);
                        }
                    }
                    foreach (var item in _sourse)
                    {
                        _obvPersItem.Remove(item);
                    }

                }
                // An empty string matches every label in ChkWord, so this rebuild gives the same
                // full set.
                if (_serachtext == "")
                {
                    _obvPersItem = GetStatuses(CStatus1);
                }

                this.OnPropertyChanged("ObvPersItem");
            }
        }

        /// <summary>
        /// When no status has the given id, FirstOrDefault yields null and reading Name throws; the
        /// catch turns that into an empty string.
        /// </summary>
        private string GetCurStatus(List<CStatus>cStatuses, long id)
        {
            try
            {
                return cStatuses.FirstOrDefault(x => x.id == id).Name;
            }
            catch(Exception ex)
            {
                return "";
            }
        }

        string curStat = "";

        /// <summary>
        /// Case-insensitive substring test of f2 within f1, false if either is null. Example:
        /// ("Body Shop", "SHOP") gives true.
        /// </summary>
        public bool ChkWord(string f1, string f2)
        {

            if (f1 != null & f2 != null)
            {
                if (f1.ToLower().Contains(f2.ToLower()))
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
    }
}
