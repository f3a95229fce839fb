/*
 * Classifies estimate line codes as part or labor by substring, maps operation codes to display
 * names and turns a comma-separated list of storage-place ids into a readable path. All three
 * methods are static and stateless; GetStoredPlace is the only one that reads outside data,
 * looking names up through DefaultData.GetStorePlaceName. The code tests are case-sensitive
 * substring checks, so a code anywhere inside the text counts, while GetOperation upper-cases and
 * trims its input before matching.
 */
using IxroVio.Data;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Windows;

namespace IxroVio.Helpers
{
    public class PartHelper
    {
        /// <summary>
        /// True when p contains any of the listed part codes anywhere in the text,
        /// case-sensitively; a null p throws on Contains.
        /// </summary>
        public static bool CheckIsPart(string p)
        {
            if (p.Contains("PAN") || p.Contains("PAA") || p.Contains("PAE") || p.Contains("PAG") || p.Contains("PAL") || p.Contains("PAO") || p.Contains("PAM"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The plain "LA" test also matches every longer code listed before it, so the result is
        /// true exactly when p contains "LA", for example "LAB1" or "PLATE".
        /// </summary>
        public static bool CheckIsLabor(string p)
        {
            if (p.Contains("LAB") || p.Contains("LAR") || p.Contains("LAM") || p.Contains("LAG") || p.Contains("LAF") || p.Contains("LA"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string for null or any unlisted code; otherwise matching ignores case
        /// and surrounding spaces, so " op11" gives "Remove/Replace".
        /// </summary>
        public static string GetOperation(string op)
        {
            string to = "";
            if(op == null)
            {
                return to;
            }
            switch (op.ToUpper().Trim())
            {
                case "OP0":
                    {
                        to = "Blank";
                    }
                    break;
                case "OP1":
                    {
                        to = "Refinish/Repair";
                    }
                    break;
                case "OP2":
                    {
                        to = "Remove/Install";
                    }
                    break;
                case "OP3":
                    {
                        to = "Additional Repair";
                    }
                    break;
                case "OP4":
                    {
                        to = "Alignment";
                    }
                    break;
                case "OP5":
                    {
                        to = "Overhaul";
                    }
                    break;
                case "OP6":
                    {
                        to = "Refinish";
                    }
                    break;
                case "OP7":
                    {
                        to = "Inspect";
                    }
                    break;
                case "OP8":
                    {
                        to = "Check/Adjust";
                    }
                    break;
                case "OP9":
                    {
                        to = "Repair";
                    }
                    break;
                case "OP10":
                    {
                        to = "Repair, Partial";
                    }
                    break;
                case "OP11":
                    {
                        to = "Remove/Replace";
                    }
                    break;
                case "OP12":
                    {
                        to = "Remove/Replace, Partial";
                    }
                    break;
                case "OP13":
                    {
                        to = "Additional Costs";
                    }
                    break;
                case "OP14":
                    {
                        to = "Additional Operations";
                    }
                    break;
                case "OP15":
                    {
                        to = "Blend";
                    }
                    break;
                case "OP16":
                    {
                        to = "Sublet";
                    }
                    break;
                case "OP17":
                    {
                        to = "Related Prior Damage";
                    }
                    break;
                case "OP18":
                    {
                        to = "Appearance Allowance";
                    }
                    break;
                case "OP19":
                    {
                        to = "Unrelated Prior Damage";
                    }
                    break;
                case "OP20":
                    {
                        to = "Remove and Reinstall";
                    }
                    break;
                case "OP21":
                    {
                        to = "Remove and Repair";
                    }
                    break;
                case "OP22":
                    {
                        to = "Repair First, else Replace";
                    }
                    break;
                case "OP23":
                    {
                        to = "Redo";
                    }
                    break;
                default:
                    break;
            }

            return to;
        }

        /// <summary>
        /// Builds a path such as "name(3)-&gt;name(5)" from "3,5", looking up each positive id with
        /// DefaultData.GetStorePlaceName; a null store throws on Split.
        /// </summary>
        public static string GetStoredPlace(string store)
        {
            string place = "";
            string[] s = store.Split(',');
            if (s.Length < 1) { return ""; }
            // A lone "0" means no stored place and yields an empty string instead of a blank name.
            if(s.Length == 1 && s[0] == "0") { return ""; }
            int j = 0;
            foreach(string i in s)
            {
                // j is always below s.Length inside the loop, so a separator is added before every
                // entry but the first.
                if(j != 0 && j != s.Length)
                {
                    place += "->";
                }
                int k = 0;
                int.TryParse(i, out k);
                // Zero, negative or unparseable entries add no name but keep their separator, so
                // "0,5" yields "->" followed by the name for 5.
                if(k > 0)
                {
                    place += DefaultData.GetStorePlaceName(k);
                }
                j++;
            }

            return place;
        }

    }
}
