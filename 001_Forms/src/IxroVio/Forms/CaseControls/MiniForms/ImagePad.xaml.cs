/*
 * Shows one image tile inside a CaseNewFlow parent; its Tag holds an AddInfoItem. Clicking the
 * check area toggles selection, which is mirrored in the static CaseNewFlow.addInfos list shared
 * by every pad. The context menu acts on that shared selection: it either removes the items from
 * the parent's env and raises a delete event, or writes each selected image to a JPEG file the
 * user picks. Mouse clicks on the tile are passed up to the parent, which is found by
 * ControlHelper.GetParrentObj.
 */
using IxroVio.Data;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for ImagePad.xaml
    /// </summary>
    public partial class ImagePad: UserControl
    {
        /// <summary>
        /// True while this pad is selected; EstGal is visible while it is true. Only
        /// EstssCheckChange changes it.
        /// </summary>
        public bool selected;
        public ImagePad()
        {
            InitializeComponent();
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Passes the click to the ancestor found under "CaseNewFlow". If there is no such
            // ancestor, the click is ignored.
            var par = ControlHelper.GetParrentObj(this, "CaseNewFlow");
            if(par != null && par is CaseNewFlow)
            {
                (par as CaseNewFlow).ImageClick(this, e);
            }
        }

        /// <summary>
        /// The first click shows EstGal and adds the Tag item to the shared list; the next click
        /// hides it and removes the item. A Tag that is not an AddInfoItem changes only the
        /// visuals.
        /// </summary>
        private void EstssCheckChange(object sender, MouseButtonEventArgs e)
        {
            if(selected == false)
            {
                EstGal.Visibility = System.Windows.Visibility.Visible;
                selected = true;
                if (this.Tag is AddInfoItem)
                {
                    AddInfoItem item = (AddInfoItem)this.Tag;
                    CaseNewFlow.addInfos.Add(item);
                }
            }
            else
            {
                EstGal.Visibility = System.Windows.Visibility.Hidden;
                selected = false;
                if (this.Tag is AddInfoItem)
                {
                    AddInfoItem item = (AddInfoItem)this.Tag;
                    CaseNewFlow.addInfos.Remove(item);
                }
            }
        }

        public void RemoveImage(CaseNewFlow _b)
        {
            // Raises DeleteSelectedImage through WFEventManager with the parent flow as argument.
            // The event's handler does the removal.
            EvenManager.WFEventManager.Event(this, EvenManager.Events.DeleteSelectedImage, _b);
        }
        public void SaveImage()
        {
            try
            {
                var par = ControlHelper.GetParrentObj(this, "CaseNewFlow");
                if (par is CaseNewFlow)
                {
                    CaseNewFlow cs = (CaseNewFlow)par;
                    // Shows one save dialog per selected item, in list order. Cancelling a dialog
                    // skips the write for that item, but the item is still passed to
                    // UnselectedImages.
                    foreach (AddInfoItem info in CaseNewFlow.addInfos)
                    {
                        System.Windows.Forms.SaveFileDialog sf = new System.Windows.Forms.SaveFileDialog
                        {
                            Filter = "JPG Files (*.jpg)|*.jpg",
                            FileName = info.file
                        };
                        // Uses this pad directly when it holds the item. Otherwise it searches the
                        // parent's visual tree, and if no pad is found, no dialog is shown.
                        ImagePad pad = Equals(this.Tag, info) ? this : FindPad(cs, info);
                        if (pad != null && sf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            var encoder = new JpegBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(pad.IMG.Source as BitmapSource));
                            // FileMode.Create overwrites an existing file with the same name.
                            using (var fileStream = new System.IO.FileStream(sf.FileName, System.IO.FileMode.Create))
                            {
                                encoder.Save(fileStream);
                            }
                        }
                        cs.UnselectedImages(info);
                    }
                }
                // Clears the shared selection, even when no CaseNewFlow parent was found. An
                // exception skips this line and is discarded, leaving the remaining items
                // selected.
                CaseNewFlow.addInfos.Clear();
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Depth-first search, children before siblings, that returns the first descendant pad
        /// whose Tag equals tag. root itself is not checked, and null means no match.
        /// </summary>
        private static ImagePad FindPad(DependencyObject root, object tag)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                ImagePad pad = child as ImagePad;
                if (pad != null && Equals(pad.Tag, tag))
                {
                    return pad;
                }
                ImagePad found = FindPad(child, tag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is MenuItem)
                {
                    MenuItem mn = (MenuItem)sender;
                    AddInfoItem item = (AddInfoItem)this.Tag;
                    // The clicked pad's item is added only when nothing else is selected. With
                    // other images already selected, the menu action applies to them and this item
                    // is not added.
                    if (CaseNewFlow.addInfos.Count == 0 && !CaseNewFlow.addInfos.Contains(item))
                    {
                        CaseNewFlow.addInfos.Add(item);
                    }
                    int k = 0;
                    // The menu item's Tag chooses the action: 1 removes, 2 saves. A Tag that does
                    // not parse becomes 0 and does nothing.
                    int.TryParse(mn.Tag.ToString(), out k);
                    switch (k)
                    {
                        case 1:
                            var par = ControlHelper.GetParrentObj(this, "CaseNewFlow");
                            if (par is CaseNewFlow)
                            {
                                CaseNewFlow cs = (CaseNewFlow)par;
                                // Removes every selected item from the parent's env.add_info
                                // before the delete event is raised.
                                foreach (AddInfoItem info in CaseNewFlow.addInfos)
                                {
                                    cs.env.add_info.Remove(info);
                                }
                                RemoveImage(cs);
                            }
                            break;
                        case 2:
                            SaveImage();
                            break;
                    }
                }
            }
            catch(Exception) { }
        }
    }
}
