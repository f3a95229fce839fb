using System.Windows.Controls;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// The pull-down list of one group of users (PersonItem) under the search pad; closed (height 0) until its button opens it
    /// </summary>
    public class NewBTEstList : UserControl
    {
        public Grid mGrid = new Grid { Height = 0 };
        public WrapPanel wList = new WrapPanel { Orientation = Orientation.Horizontal };

        public NewBTEstList()
        {
            mGrid.Children.Add(wList);
            Content = mGrid;
        }
    }
}
