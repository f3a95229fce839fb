using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.ListControls;
using System.Windows.Media;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// A case's card in a list of cases: the board's card (ListItem) under the name the search, the merge
    /// and the call windows use. Picked (double click) in a merge list it asks to merge with this case
    /// (MergeWith), in a search it is the chosen case (ChooseCase with its envelope id, as AddPartInvoice reads it).
    /// </summary>
    public partial class ColItem : ListItem
    {
        public bool isMerging = false;
        public bool isSearching = false;

        public ColItem(WFItem item) : base(item)
        {
            IClick = Picked;
        }

        private void Picked(object sender, object data)
        {
            if (isMerging)
            {
                WFEventManager.Event(this, Events.MergeWith, env.Envelope_id);
            }
            if (isSearching)
            {
                WFEventManager.Event(this, Events.ChooseCase, env.Envelope_id);
            }
        }

        /// <summary>
        /// The owner's whole name, as the case has it
        /// </summary>
        public void SetFullName()
        {
            mOwnerName.Content = env.OwnerName;
        }

        /// <summary>
        /// Makes the card a step bigger (or smaller)
        /// </summary>
        public void HandleZoom(bool zoomIn)
        {
            double scale = (LayoutTransform as ScaleTransform)?.ScaleX ?? 1;
            scale = zoomIn ? scale * 1.1 : scale / 1.1;
            LayoutTransform = new ScaleTransform(scale, scale);
        }
    }
}
