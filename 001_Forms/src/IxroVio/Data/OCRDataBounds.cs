/*
 * Splits an OCR result array into the full recognised text and per-word boxes. The first element
 * supplies FullText, and each later element becomes a WordBounds whose vertices become points.
 * Loading starts in the constructor, so the object is filled once it is constructed. WordBounds
 * can rescale its points by a factor.
 */
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;

namespace IxroVio.Data
{
    public class OCRDataBounds
    {

        public JToken json;
        public string FullText = "";
        public List<WordBounds> Words = new List<WordBounds>();

        public OCRDataBounds(JToken json)
        {
            this.json = json;
            Load();
        }

        /// <summary>
        /// With no await inside, this runs to completion before the constructor returns. An
        /// exception stops the loop but keeps the words already read.
        /// </summary>
        public async void Load()
        {
            try
            {
                var first = true;
                foreach (var item in json)
                {
                    if (first)
                    {
                        first = false;
                        FullText = JSONHelper.GetString(item["description"]);
                    }
                    else
                        Words.Add(new WordBounds(item));
                }
            }
            catch
            {
            }
        }
    }

    public class WordBounds
    {
        public object Polygon;
        public List<Point> Points = new List<Point>();
        public string Word = "";

        public WordBounds(JToken j)
        {
            Word = JSONHelper.GetString(j["description"]);
            try
            {
                var verex = j["boundingPoly"]["vertices"];

                foreach (var pnt in verex)
                {
                    var x = JSONHelper.GetInt(pnt["x"]);
                    var y = JSONHelper.GetInt(pnt["y"]);

                    Points.Add(new Point(x, y));
                }

            }
            catch
            {
            }

        }


        public void SetDelta(double d)
        {
            var o = new List<Point>();
            foreach (var p in Points)
            {
                Point np = new Point();
                // Math.Round uses banker's rounding, so 12.5 becomes 12. For the point (100, 50)
                // and d = 0.5 the result is (50, 25). If the rounded text does not parse as an
                // int, the original coordinate is kept.
                np.X = int.TryParse(Math.Round((p.X * d), 0).ToString(), out int zx) ? zx : p.X;
                np.Y = int.TryParse(Math.Round((p.Y * d), 0).ToString(), out int yz) ? yz : p.Y;
                o.Add(np);
            }
            Points = o;
        }
    }
}
