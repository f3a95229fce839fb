using System;
using System.Linq;

namespace IxroVio.Data
{
    /// <summary>
    /// The warehouse screen's cache work: saved/deleted parts and store materials, store places, the RO list's last date
    /// </summary>
    public partial class DefaultData
    {
        // the RO list's last end date chosen
        public DateTime ROListLastDate = DateTime.Today;

        /// <summary>
        /// The lowest price found on the web for the estimate line this part is for (its db_ref, else its OEM
        /// number, in the part's case); 0 when none was found
        /// </summary>
        public double GetFoundPrice(WHPart part)
        {
            if (part == null || part.envelope_id == 0)
                return 0;
            var lines = GetDetails(part.envelope_id);
            var line = lines.FirstOrDefault(d => part.db_ref != 0 && d.db_reference == part.db_ref)
                ?? lines.FirstOrDefault(d => !string.IsNullOrEmpty(part.oem_number) && (d.oem_number ?? "").Trim().ToUpper() == part.oem_number.Trim().ToUpper());
            return line == null ? 0 : line.GetFoundCost();
        }

        /// <summary>
        /// A part saved on the server: the cached one takes its values, a new one is added
        /// </summary>
        public void SavePart(WHPart part)
        {
            if (part.id == 0)
                return;
            int idx = parts_list.FindIndex(i => i.id == part.id);
            if (idx < 0)
                parts_list.Add(part);
            else
                parts_list[idx] = part;
        }

        /// <summary>
        /// Takes a store material (deleted on the server) out of the cache
        /// </summary>
        public void DelWhParts(WHMaterialItem item)
        {
            wh_materials.RemoveAll(i => i.id == item.id);
        }

        /// <summary>
        /// A store place saved on the server: the cached one takes its values, a new one is added
        /// </summary>
        public void SaveStorePlace(EstStorePlace place)
        {
            int idx = StorePlaces.FindIndex(i => i.id == place.id);
            if (idx < 0)
                StorePlaces.Add(place);
            else
                StorePlaces[idx] = place;
        }
    }
}
