using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace IxroVio.Forms.ListControls
{
    /// <summary>
    /// The case list's filters: the search pad's Filters button (clickBTButton 4) opens FilterList under the pad,
    /// each filter it sets or takes off shows only the cases that pass all filters (FilterHelper.CheckFList), its
    /// Excel button exports the cases shown, and the pad's "Clear filters" takes them all off
    /// </summary>
    public partial class ListPage
    {
        private FilterList filters;
        private readonly List<FilterData> fList = new List<FilterData>();

        private void AddFilters()
        {
            filters = new FilterList();
            filters.mGrid.Height = 0;
            // the icon filters have no art: a blank placeholder, named by its tooltip
            foreach (var icon in filters.IconsPanel.Children.OfType<Image>())
            {
                icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/no_image.png"));
                icon.Width = icon.Height = 24;
            }
            filters.setFilterData += SetFilterData;
            SEARCH.NewBTESTMenu.Children.Add(filters);
            SEARCH.clickBTButton += FiltersButton;
            SEARCH.clearFiltersAct += ClearFilters;
        }

        private void FiltersButton(int type)
        {
            filters.mGrid.Height = type == 4 ? double.NaN : 0;
        }

        private void SetFilterData(bool set, FilterData data)
        {
            if (data.type == FilterType.Excel)
            {
                ToExcel();
                return;
            }
            // one filter of a kind (of an icon for the icon filters): a new one takes the place of the old
            fList.RemoveAll(f => f.type == data.type && (f.type != FilterType.ICONS || Equals(f.val, data.val)));
            if (set)
                fList.Add(data);
            SEARCH.clsFilterBtn.Visibility = fList.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            ApplyFilters();
        }

        private void ClearFilters(object sender)
        {
            filters.ClearFilters();
            fList.Clear();
            ApplyFilters();
        }

        private void ApplyFilters()
        {
            bool icons = fList.Any(f => f.type == FilterType.ICONS);
            foreach (var lt in workFlow.Children.OfType<ListItem>())
            {
                bool shown = fList.Count == 0 || FilterHelper.CheckFList(fList, lt.env, icons ? Icons(lt.env) : new List<IconFilterType>());
                lt.Visibility = shown ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        // the icons that the case's card shows (ColItemData), as the icon filters name them
        private static List<IconFilterType> Icons(WFItem env)
        {
            var c = new ColItemData(env);
            var list = new List<IconFilterType>();
            var flags = new (bool on, IconFilterType type)[]
            {
                (c.NIcoDBP, IconFilterType.NOTPAID), (c.NIcoPIS, IconFilterType.PARTS_ISSUE), (c.NIcoM, IconFilterType.CUSTOMER_MSG),
                (c.NIcoI, IconFilterType.INVOICES_ADDED), (c.NIcoS, IconFilterType.SUP_ADDED), (c.NIcoO, IconFilterType.CUSTOMER_FILES),
                (c.NIcoPM, IconFilterType.COST_PAINT), (c.NIcoIPDD, IconFilterType.PPD), (c.NIcoOFF, IconFilterType.OFFERS),
                (c.NIcoNTRTRN, IconFilterType.NOT_RETURNED_INV), (c.NIcoNOLBR, IconFilterType.NO_LABOR), (c.NIcoPCG, IconFilterType.STORED_PART),
            };
            foreach (var f in flags)
            {
                if (f.on)
                    list.Add(f.type);
            }
            return list;
        }

        // the cases shown in the list into a workbook (through Excel)
        private async void ToExcel()
        {
            try
            {
                var cases = workFlow.Children.OfType<ListItem>().Where(l => l.Visibility == Visibility.Visible).Select(l => l.env).ToList();
                Microsoft.Office.Interop.Excel.Application APP = await Task.Run(() => new Microsoft.Office.Interop.Excel.Application());
                Workbook WB = await Task.Run(() => APP.Workbooks.Add(1));
                Worksheet WS = await Task.Run(() => (Worksheet)WB.Worksheets.Add());
                WS.Name = "List";
                string[] heads = { "RO", "Vehicle", "VIN", "Claim", "Insurance", "STATUS", "Create date" };
                for (int i = 1; i <= heads.Length; i++)
                {
                    WS.Cells[i][1].EntireRow.Font.Bold = true;
                    WS.Columns[i].ColumnWidth = 25;
                    WS.Cells[i][1] = heads[i - 1];
                }
                int row = 2;
                foreach (var w in cases)
                {
                    WS.Cells[1][row] = w.env_no;
                    WS.Cells[2][row] = w.GetYMMShort();
                    WS.Cells[3][row] = w.Vin;
                    WS.Cells[4][row] = w.claim;
                    WS.Cells[5][row] = DefaultData.Instance.GetInsName(w.insurance_id);
                    WS.Cells[6][row] = StatusConfig.Instance.GetNameStatus(w.Status, out string status) ? status : "";
                    WS.Cells[7][row] = w.create_date.ToString("MM/dd/yyyy");
                    row++;
                }
                APP.Visible = true;
                APP.UserControl = true;
            }
            catch (Exception exception)
            {
                WMessageBox.Show("Excel Error \r\n" + exception.Message, true, false, false);
            }
        }
    }
}
