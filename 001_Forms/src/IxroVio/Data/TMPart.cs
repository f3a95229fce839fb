/*
 * Holds one part record as strings that all default to empty, never null unless set. Several
 * values appear twice, once in snake_case and once in camelCase.
 */
namespace IxroVio.Data
{
    public class TMPart
    {
        public string inv_id { get; set; } = "";
        public string measure_type { get; set; } = "";
        public string db_ref { get; set; } = "";
        public string oem { get; set; } = "";
        public string description { get; set; } = "";
        public string qty { get; set; } = "";

        /// <summary>
        /// These camelCase properties are separate from the snake_case ones above and are not kept
        /// in sync with them.
        /// </summary>
        public string dbRef { get; set; } = "";
        public string measureType { get; set; } = "";
        public string invId { get; set; } = "";
        public string inv { get; set; } = "";
        public string source { get; set; } = "";
    }
}
