/*
 * One entry in an estimate comparison. It holds the estimate and work item it stands for, plus a
 * CompareItemType that starts as None. Its button asks DataReader to upload the saved estimate
 * file for the estimate's envelope.
 */
using System;
using IxroVio.Data;
using IxroVio.Data.EMS;
using IxroVio.ViewModels;
using IxroVio.Forms.Controls;

using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Логика взаимодействия для CompareEstimateItem.xaml
    /// </summary>
    public partial class CompareEstimateItem : UserControl
    {
        public CompareEstimate ems;
        public WFItem env;

        public CompareItemType Type;
        public CompareEstimateItem()
        {
            InitializeComponent();
            Type = CompareItemType.None;
        }

        private void Date_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

        private void Date_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens until ems is set and names a file. The message appears as soon as
            // the upload call returns.
            if (ems != null && !string.IsNullOrEmpty(ems.file_name))
            {
                DataReader.UploadSavedEstimates(ems.envelope_id, ems.file_name);
                WMessageBox.Show("Estimate will be loaded soon", false, false, true);
            }
        }
    }




   
}
