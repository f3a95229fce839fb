/*
 * Extracts part lines from an OCR response for a parts invoice by using word positions. Load fills
 * List with one PIWord per text annotation. GetParts then finds the PART NUMBER header and takes
 * the words below it as part numbers. It calls GetNAL to locate the NET, LIST, AMOUNT and
 * DESCRIPTION headers, and for each part number it picks the words in the same row under those
 * headers. Load must run before any lookup, and GetNAL must run before GetPartRow, because
 * GetPartRow reads the header fields that GetNAL sets. PIPart turns the picked texts into numbers,
 * and PIWord supplies the geometry tests.
 */
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    public class PartInvoicePars
    {
        public JToken json { get; set; }
        public List<PIPart> Parts;

        public List<PIWord> List = new List<PIWord>();
        /// <summary>
        /// GetNAL sets this when it finds at least one of the NET, LIST or AMOUNT headers. GetParts
        /// returns an empty list while it is false.
        /// </summary>
        public bool NALFounded = false;

        public PartInvoicePars(JToken _json)
        {
            json = _json;
        }

        /// <summary>
        /// Header words located by GetNAL. GetPartRow uses each non-null header as the column to
        /// search for its value.
        /// </summary>
        public PIWord NET = null;
        public PIWord LIST = null;
        public PIWord AMOUNT = null;
        public PIWord DESC = null;

        /// <summary>
        /// Reads responses[0].textAnnotations. Any exception makes it return false, but the words
        /// added before the exception stay in List. Nothing is awaited, so the method completes
        /// synchronously.
        /// </summary>
        public async Task<bool> Load()
        {
            try
            {
                foreach (var item in json["responses"][0]["textAnnotations"])
                {
                    PIWord p = new PIWord(item);
                    List.Add(p);
                }
                return true;
            }
            catch { }
            return false;
        }

        public void GetNAL()
        {
            // Matching is exact after trimming, so lower-case words or joined forms such as NET:
            // are not found. The first match in annotation order wins.
            var net = List.FirstOrDefault(i => i.Text.Trim() == "NET");
            var list = List.FirstOrDefault(i => i.Text.Trim() == "LIST");
            var amount = List.FirstOrDefault(i => i.Text.Trim() == "AMOUNT");
            var desc = List.FirstOrDefault(i => i.Text.Trim() == "DESCRIPTION");
            // DESC is set even when no price header exists, but in that case NALFounded stays
            // false.
            DESC = desc;
            if (net != null || list != null || amount != null)
            {
                NET = net;
                LIST = list;
                AMOUNT = amount;
            }
            if (net != null || list != null || amount != null)
            {
                NALFounded = true;
            }
        }

        public PIWord GetPartNumLabel()
        {
            // The header is two separate words. A NUMBER word near any PART word completes it, and
            // the combined box spans from PART's left corners to NUMBER's right corners.
            var prt = List.Where(i => i.Text.Trim() == "PART").ToList();
            foreach (var p in prt)
            {
                var num = List.FirstOrDefault(i => i.IsNear(p) && i.Text.Trim() == "NUMBER");
                if (num != null)
                {
                    return new PIWord()
                    {
                        Text = "PART NUMBER",
                        LeftTop = p.LeftTop,
                        LeftBot = p.LeftBot,
                        RightTop = num.RightTop,
                        RightBot = num.RightBot,
                    };
                }
            }
            return null;
        }

        public PIWord GetInvNo()
        {
            var yrn = List.FirstOrDefault(i => i.Text.Trim() == "YOUR");
            if (yrn != null)
            {
                // Looks for the first word whose top-left corner is below YOUR, less than three
                // YOUR heights lower, and within YOUR's horizontal span. Example: YOUR at (100,
                // 50) with height 10 and width 40 accepts a word at (110, 70). It rejects a word
                // at (110, 85) or at (145, 70).
                var num = List.FirstOrDefault(i => i.LeftTop.Y > yrn.LeftTop.Y && i.LeftTop.Y < yrn.LeftTop.Y + yrn.GetHight(3) && i.LeftTop.X >= yrn.LeftTop.X && i.LeftTop.X < yrn.LeftTop.X + yrn.GetWidth(1));
                if (num != null) return num;
            }
            return null;
        }

        public List<PIPart> GetParts()
        {
            List<PIPart> Parts = new List<PIPart>();
            // Part numbers are collected before GetNAL runs, but rows are matched only after
            // GetNAL has set the header fields.
            var prs = GetPartsNUM();
            GetNAL();
            if (NALFounded)
            {
                foreach (var p in prs)
                {
                    var prt = GetPartRow(p);
                    if (prt != null) Parts.Add(prt);
                }
            }
            return Parts;
        }

        public List<PIWord> GetPartsNUM()
        {
            var pn = GetPartNumLabel();
            if (pn != null)
            {
                // Takes every word whose center lies strictly between the header's left and right
                // X and whose top is below the header's top. Any other text in that column is
                // therefore also tried as a part number. GetPartRow then drops entries that have
                // no positive price.
                return List.Where(i => i.IsInColumn(pn.LeftTop.X, pn.RightTop.X) && i.LeftTop.Y > pn.LeftTop.Y).ToList();
            }
            return new List<PIWord>();
        }

        public PIPart GetPartRow(PIWord p)
        {
            PIWord L_NET = null;
            PIWord L_LIST = null;
            PIWord L_amount = null;
            string L_desc = "";
            if (NET != null)
            {
                // A value belongs to the row when its center Y lies strictly between the part
                // number's top and bottom. It belongs to the column when its center X lies within
                // the header widened by one header width on each side. Example: NET spanning X 400
                // to 440 accepts centers from 361 to 479.
                L_NET = List.FirstOrDefault(i => i.IsInRow(p.LeftTop.Y, p.LeftBot.Y) && i.IsInColumn(NET.LeftTop.X - NET.GetWidth(1), NET.RightTop.X + NET.GetWidth(1)));
            }
            if (LIST != null)
            {
                L_LIST = List.FirstOrDefault(i => i.IsInRow(p.LeftTop.Y, p.LeftBot.Y) && i.IsInColumn(LIST.LeftTop.X - LIST.GetWidth(1), LIST.RightTop.X + LIST.GetWidth(1)));
            }
            if (AMOUNT != null)
            {
                L_amount = List.FirstOrDefault(i => i.IsInRow(p.LeftTop.Y, p.LeftBot.Y) && i.IsInColumn(AMOUNT.LeftTop.X - AMOUNT.GetWidth(1), AMOUNT.RightTop.X + AMOUNT.GetWidth(1)));
            }
            if (DESC != null)
            {
                // The description column uses the header's exact span without widening. Only the
                // first word found is kept, so a description of several words is reduced to one
                // word.
                var d = List.FirstOrDefault(i => i.IsInRow(p.LeftTop.Y, p.LeftBot.Y) && i.IsInColumn(DESC.LeftTop.X, DESC.RightTop.X));
                L_desc = d != null ? d.Text : "";
            }

            if (L_NET != null || L_LIST != null || L_amount != null)
            {
                PIPart prt = new PIPart()
                {
                    OEM = p.Text,
                    _net = L_NET != null ? L_NET.Text : "",
                    _list = L_LIST != null ? L_LIST.Text : "",
                    _amnt = L_amount != null ? L_amount.Text : "",
                    Desc = L_desc
                };
                // A row is rejected when all its value texts parse to zero or less, or fail to
                // parse at all.
                if (prt.Amnt > 0 || prt.List > 0 || prt.Net > 0)
                {
                    return prt;
                }
            }


            return null;

        }
    }
    public class PIPart
    {
        public string OEM { get; set; }
        public string Desc { get; set; }
        public string _list { get; set; }
        public string _net { get; set; }
        public string _amnt { get; set; }

        /// <summary>
        /// Parses with the current culture first. If that fails, it retries with dots replaced by
        /// commas, and it returns 0 when both attempts fail. Net and Amnt follow the same steps.
        /// </summary>
        public double List
        {
            get
            {
                double d;
                if (!double.TryParse(_list, out d))
                {
                    double z;
                    double.TryParse(_list.Replace(".", ","), out z);
                    return z;
                }
                return d;
            }
        }
        public double Net
        {
            get
            {
                double d;
                if (!double.TryParse(_net, out d))
                {
                    double z;
                    double.TryParse(_net.Replace(".", ","), out z);
                    return z;
                }
                return d;
            }
        }
        public double Amnt
        {
            get
            {
                double d;
                if (!double.TryParse(_amnt, out d))
                {
                    double z;
                    double.TryParse(_amnt.Replace(".", ","), out z);
                    return z;
                }
                return d;
            }
        }
    }

    public class PIWord
    {
        public PIWordType PIWType { get; set; }
        public string Text { get; set; }
        public WPoint LeftTop { get; set; }
        public WPoint RightTop { get; set; }
        public WPoint LeftBot { get; set; }
        public WPoint RightBot { get; set; }

        public PIWord() { }
        public PIWord(JToken json)
        {
            // An annotation that carries a locale key is marked FullText, and every other
            // annotation is marked Word.
            PIWType = PIWordType.Word;
            if (json["locale"] != null)
            {
                PIWType = PIWordType.FullText;
            }
            Text = (string)json["description"];
            var bp = json["boundingPoly"]["vertices"].Value<JArray>();
            int i = 0;
            // Vertices are assigned by position: the first to LeftTop, the second to RightTop, the
            // third to LeftBot and the fourth to RightBot. Any further vertices are ignored, and
            // corners with no vertex stay null.
            foreach (var j in bp)
            {
                var x = (int)j["x"].Value<int>();
                var y = (int)j["y"].Value<int>();
                if (i == 0)
                    LeftTop = new WPoint(x, y);
                if (i == 1)
                    RightTop = new WPoint(x, y);
                if (i == 2)
                    LeftBot = new WPoint(x, y);
                if (i == 3)
                    RightBot = new WPoint(x, y);
                i++;
            }
        }

        /// <summary>
        /// Two words are near when their centers differ by less than the sum of their widths
        /// horizontally and less than the sum of their heights vertically. Example: two words 40
        /// wide and 10 high, with centers 60 apart in X and 5 apart in Y, are near, because 60 &lt;
        /// 80 and 5 &lt; 20.
        /// </summary>
        public bool IsNear(PIWord p)
        {
            var pc = p.GetCenter();
            var tc = GetCenter();
            int fm = 0;
            int fh = 0;

            fm = GetWidth() + p.GetWidth();
            fh = GetHight() + p.GetHight();


            var df = Math.Abs(pc.X - tc.X);
            var dh = Math.Abs(pc.Y - tc.Y);

            if (df < fm && dh < fh) return true;

            return false;
        }

        public bool IsInColumn(int x1, int x2)
        {
            var pc = GetCenter();
            if (pc.X > x1 && pc.X < x2) return true;
            return false;
        }

        public bool IsInRow(int y1, int y2)
        {
            var pc = GetCenter();
            if (pc.Y > y1 && pc.Y < y2) return true;
            return false;
        }

        /// <summary>
        /// Uses integer halves of the box. LeftTop (10, 20), RightTop (50, 20) and LeftBot Y 40
        /// give hg 10, cY 30 and w 20, so the center is (30, 30). Odd sizes put the center half a
        /// pixel toward the bottom and right edges.
        /// </summary>
        public WPoint GetCenter()
        {
            int hg = (LeftBot.Y - LeftTop.Y) / 2;
            int cY = LeftBot.Y - hg;

            int w = (RightTop.X - LeftTop.X) / 2;
            return new WPoint(RightTop.X - w, cY);
        }

        /// <summary>
        /// Moves the right edge out by v widths while LeftTop and LeftBot stay put. For example, a
        /// word 40 wide becomes 80 wide with v = 1.
        /// </summary>
        public void SetX(int v)
        {
            int w = RightTop.X - LeftTop.X;
            w = w * v;
            RightTop.X = RightTop.X + w;
            RightBot.X = RightBot.X + w;
        }

        /// <summary>
        /// When LeftTop sits lower than RightTop, the height is measured from RightTop to LeftBot;
        /// otherwise it is measured from LeftTop to RightBot. z scales the result, and GetInvNo
        /// passes 3.
        /// </summary>
        public int GetHight(int z = 1)
        {
            int h = 0;
            if (LeftTop.Y > RightTop.Y)
            {
                h = LeftBot.Y - RightTop.Y;
            }
            else
            {
                h = RightBot.Y - LeftTop.Y;
            }

            return h * z;
        }

        public int GetWidth(int z = 1)
        {
            return (RightTop.X - LeftTop.X) * z;
        }
    }
}
