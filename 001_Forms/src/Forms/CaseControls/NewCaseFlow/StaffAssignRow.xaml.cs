/*
 * Shows one staff member's name and lists that member's labor totals as child rows. Constructors
 * set the name text and keep the person in Bt, building a new Persons when given only an id and
 * name.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using IxroVio.Data;

namespace IxroVio.Forms.CaseControls.NewCaseFlow;

public partial class StaffAssignRow : UserControl {
    public StaffAssignRow() {
        InitializeComponent();
    }

    public StaffAssignRow(int user_id, string name) {
        InitializeComponent();
        UserName.Text = name;
        Bt = new Persons {
            name = name, user_id = user_id
        };
    }

    public StaffAssignRow(Persons bt, WFItem env) {
        InitializeComponent();
        UserName.Text = bt.name;
        Bt = bt;
        Env = env;
    }

    /// <summary>
    /// Clears LaborsList first, so each call replaces the rows. It returns early when u has no
    /// entry. For each labor key it reads inner keys 0 and 2, and a missing one throws
    /// KeyNotFoundException. For example, 8.0 and 3.5 give a difference of 4.5.
    /// </summary>
    public string GetHRsFull(Dictionary<int, Dictionary<string, Dictionary<int, double>>> full_dict, int u) {
        var result = "";
        LaborsList.Children.Clear();
        if (!full_dict.ContainsKey(u)) {
            return "";
        }

        foreach (var key in full_dict[u]) {
            StaffAssignRowLaborItem element = new StaffAssignRowLaborItem(DefaultData.GetLaborTypeName(key.Key),
                key.Value[0],
                key.Value[2],
                key.Value[0] - key.Value[2]);
            LaborsList.Children.Add(element);
        }

        return result;
    }

    public Persons Bt { get; set; }
    public WFItem Env { get; set; }
}
