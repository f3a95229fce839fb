/*
 * Shows a window that lists staff in five groups and lets the user add one selected person to a
 * case. The constructor fills the groups and subscribes to the shared event manager. A
 * SelectedPerson event stores the chosen person in the persons field and clears highlighting from
 * every other entry. The add button then uses that stored person to add a plate to the column,
 * append the person to the case's BtEstList, queue a delayed change record, and possibly open the
 * labor assignment window before closing.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using IxroVio.Forms.Controls;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Логика взаимодействия для AddStaffForCase.xaml
    /// </summary>
    public partial class AddStaffForCase : Window
    {
        /// <summary>
        /// The case being edited; its Envelope_id picks the matching entries in
        /// DefaultData.Instance.items, and its det_list is replaced by SetAssignLabor.
        /// </summary>
        private Data.WFItem _env;
        /// <summary>
        /// The column whose btestPanel receives the new plate; it may be null, and then no plate is
        /// added.
        /// </summary>
        private Controls.ColItem _col;
        private EvenManager.WFEventManager _event;
        /// <summary>
        /// The person last chosen through a SelectedPerson event; it stays null until one arrives,
        /// and the add button does nothing until then.
        /// </summary>
        private Data.Persons persons;
        public AddStaffForCase(Data.WFItem env,Controls.ColItem col)
        {
            InitializeComponent();
            _event = EvenManager.WFEventManager.Instance;
            _col = col;
            // The event manager is a shared instance, so the handler is removed on Closed;
            // otherwise the instance would keep this window alive and keep calling ChangeSel on it
            // after it closes.
            _event.RiseAction += RiseEvent;
            Closed += (s, a) => _event.RiseAction -= RiseEvent;
            _env = env;
            this.DataContext = ViewModels.LanguageVM.INS;
            Generate();
          
        }
        /// <summary>
        /// Builds one PersonItem per person in each of five sources, each source feeding its own
        /// panel. Anyone marked not_employee or disabled is left out of every panel.
        /// </summary>
        private void Generate()
        {
            foreach(Data.Persons person in Data.DefaultData.Instance.bodytech)
            {
                if (!person.not_employee && !person.disabled)
                {
                    Controls.PersonItem person1 = new Controls.PersonItem(person,false);
                    // Each entry is flagged isCstmAssign, and it is created with false as its
                    // second argument.
                    person1.isCstmAssign = true;
                    this.stp_bdtch.Children.Add(person1);
                }
                
            }
            foreach (Data.Persons person in Data.DefaultData.Instance.estim)
            {
                if (!person.not_employee && !person.disabled)
                {
                    Controls.PersonItem person1 = new Controls.PersonItem(person,false);
                    person1.isCstmAssign = true;
                    stp_est.Children.Add(person1);
                }
                    
            }
            foreach (Data.Persons person in Data.DefaultData.Instance.painters)
            {
                if (!person.not_employee && !person.disabled)
                {
                    Controls.PersonItem person1 = new Controls.PersonItem(person,false);
                    person1.isCstmAssign = true;
                    stp_painters.Children.Add(person1);
                }
                    
            }
            foreach (Data.Persons person in Data.DefaultData.Instance.auditors)
            {
                if (!person.not_employee && !person.disabled)
                {
                    Controls.PersonItem person1 = new Controls.PersonItem(person,false);
                    person1.isCstmAssign = true;
                    stp_audit.Children.Add(person1);
                }
                    
            }
            foreach(Data.Persons person in Data.DefaultData.Instance.GetOtherUser())
            {
                if (!person.not_employee && !person.disabled)
                {
                    Controls.PersonItem person1 = new Controls.PersonItem(person,false);
                    person1.isCstmAssign = true;
                    stp_other.Children.Add(person1);
                }
            }

        }

        /// <summary>
        /// A left double-click on the title area switches between Normal and Maximized. Every left
        /// press then starts a window drag.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left
                                   && e.ClickCount == 2)
            {
                if(this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                }
            }

            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void CloseEvent()
        {
            this.Close();
        }

        public void MClose()
        {
            this.Close();
        }

        /// <summary>
        /// Caption buttons are Grids whose Tag holds a number: 1 closes, 2 toggles Maximized and
        /// Normal, and 3 toggles Minimized and Normal. A sender that is not a Grid, or a Tag that
        /// does not parse, leaves Index at 0, so nothing happens. Any exception, such as a null
        /// Tag, is caught and ignored.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int Index = 0;
                if (sender is Grid)
                {
                    int.TryParse((sender as Grid).Tag.ToString(), out int num);
                    Index = num;
                }
                switch (Index)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (this.WindowState == WindowState.Maximized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (this.WindowState == WindowState.Minimized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reacts only to SelectedPerson events and passes their data on to ChangeSel; every other
        /// event kind is ignored.
        /// </summary>
        private async void RiseEvent(object sender, EvenManager.Events ev, object data)
        {
            switch (ev)
            {
                case EvenManager.Events.SelectedPerson:
                    ChangeSel(data);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Clears the Filtered flag and resets the background on every entry in the panel except
        /// the one for p. This leaves only the chosen person highlighted.
        /// </summary>
        private void StpSel(Data.Persons p, StackPanel stp)
        {
            foreach(var item in stp.Children)
            {
                if(item is Controls.PersonItem)
                {
                    Controls.PersonItem person = (Controls.PersonItem)item;
                    if(person.person!= p)
                    {
                        if (person.Filtered)
                        {
                            person.Filtered = false;
                            person.brdName.Background = "#333333".ToBrush();     
                        }
                    }
                    
                }
            }
        }
        /// <summary>
        /// The reverse of StpSel: only the entry whose person is p loses its Filtered flag and
        /// highlight.
        /// </summary>
        private void StpUnSel(Data.Persons p, StackPanel stp)
        {
            foreach (var item in stp.Children)
            {
                if (item is Controls.PersonItem)
                {
                    Controls.PersonItem person = (Controls.PersonItem)item;
                    if (person.person == p)
                    {
                        if (person.Filtered)
                        {
                            person.Filtered = false;
                            person.brdName.Background = "#333333".ToBrush();
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Data that is not a Persons object is ignored, so the previous selection stays in place.
        /// </summary>
        public void ChangeSel(object p)
        {
            if (p is Data.Persons)
            {
                persons = (Data.Persons)p;
                StpSel(persons, stp_bdtch);
                StpSel(persons, stp_est);
                StpSel(persons, stp_painters);
                StpSel(persons, stp_audit);
                StpSel(persons, stp_other);
            }
        }

        private void AddselectedStaffs_Click(object sender, RoutedEventArgs e)
        {
            if(persons!=null && persons != null)
            {
                // If the shared data check returns false, only the labor window step runs. The
                // window then stays open and the plate and list are left unchanged.
                if (!Data.DefaultData.Instance.CheckPersonExist(_env.Envelope_id, persons))
                {
                    SetAssignLabor(persons);
                    return;
                }
                Controls.mForms.NewPlate plate = new Controls.mForms.NewPlate(persons.abbr,persons.color,persons,false);
                bool cancreate = false;
                // Searches the column for a plate with the same type and user_id. A match sets
                // cancreate to true and blocks a duplicate plate, so despite its name the flag
                // means "already present".
                if (_col != null)
                {
                    foreach (var itd in _col.btestPanel.Children)
                    {
                        if (itd is Controls.mForms.NewPlate)
                        {
                            if ((itd as Controls.mForms.NewPlate).person.type == persons.type)
                            {
                                if ((itd as Controls.mForms.NewPlate).person.user_id == persons.user_id)
                                {
                                    cancreate = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (!cancreate)
                {
                    if (_col != null)
                    {
                        // The add is queued on the dispatcher, so it runs after this handler
                        // returns, which is after Close has already been called below.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _col.btestPanel.Children.Add(plate);
                        }));
                    }    
                }
                // The steps run in this order: record the person on the case, offer labor
                // assignment, clear the person's highlight in all five panels, and then close.
                SetPerson(persons, _env.Envelope_id); 
                SetAssignLabor(persons);
                StpUnSel(persons, stp_bdtch);
                StpUnSel(persons, stp_est);
                StpUnSel(persons, stp_painters);
                StpUnSel(persons, stp_audit);
                StpUnSel(persons, stp_other);
                Close();
            }
           
        }

        /// <summary>
        /// Returns false as soon as the case with env_id already lists a person with the same
        /// user_id and type, and true otherwise. If no item has that Envelope_id, it also returns
        /// true.
        /// </summary>
        public bool CheckPersonExist(long env_id,Data.Persons p)
        {
            foreach(Data.WFItem wFItem in Data.DefaultData.Instance.items)
            {
                if (wFItem.Envelope_id == env_id)
                {
                    foreach (Data.Persons per in wFItem.BtEstList)
                    {
                        if(per.user_id==p.user_id && per.type == p.type)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Appends p to the BtEstList of every item whose Envelope_id equals env_id. For each match
        /// it raises SetPersonsForCase and queues an Assigenment change carrying the person's type
        /// and id.
        /// </summary>
        public void SetPerson(Data.Persons p, long env_id)
        {
            if (!CheckPersonExist(env_id, p)) { return; }
            // ind counts loop passes so that it matches the position of wFItem in items. For
            // example, a match on the third item writes to items[2].
            int ind = 0;
            foreach (Data.WFItem wFItem in Data.DefaultData.Instance.items)
            {
                if (wFItem.Envelope_id == env_id)
                {
                    Data.DefaultData.Instance.items[ind].BtEstList.Add(p);
                    // The event carries the persons field rather than the p parameter; the two are
                    // the same object when this is called from the add button.
                    EvenManager.WFEventManager.Event(this, EvenManager.Events.SetPersonsForCase, persons);
                    EvenManager.DelayManager.Instance.AddEvent(new Data.EventData.DelayChangeInfo() { PType = p.type, Env = wFItem, Pid = p.user_id, Type = Data.EventData.ChangeType.Assigenment });
                }
                ind++;
            }
        }
        /// <summary>
        /// Stops when the SetAssigLabor setting is off or the person's role is 8. Otherwise it
        /// loads the case's details on a worker thread, stores them in _env.det_list, and opens
        /// AssigneLaborWindow only if at least one detail came back.
        /// </summary>
        private async void SetAssignLabor(Data.Persons person)
        {
            if (!Data.WFSettings.Instance.SetAssigLabor) { return; }
            if (person.role == 8) { return; }
            _env.det_list = await Task.Run(() =>
            {
                return Data.DefaultData.Instance.GetDetails(_env.Envelope_id);
            });
            if (_env.det_list.Count == 0) { return; }
            Forms.CaseControls.MiniForms.AssigneLaborWindow wind = new MiniForms.AssigneLaborWindow(person, _env.det_list);
            wind.Show();
        }
    }
}
