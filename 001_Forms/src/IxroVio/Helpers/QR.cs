/*
 * Renders a string as a QR code bitmap and builds a delimited text payload describing parts for
 * transmission. Each TMPart becomes a braced key=value record with fields separated by single
 * semicolons. Records are joined with double semicolons inside brackets, and the top-level fields
 * use == between key and value and triple semicolons between pairs.
 */
namespace IxroVio.Helpers
{
    using System.Collections.Generic;
    using System;
    using System.Drawing;
    using ZXing;
    using System.Linq;
    using IxroVio.Data;

#pragma warning disable CS1591

    public class QRHelper
    {
        /// <summary>
        /// Produces a 400×400 QR bitmap, or null if encoding throws.
        /// </summary>
        public static Bitmap GetQRCode(string s)
        {
            Bitmap qrBit = null;
            try
            {
                var writer = new BarcodeWriter<Bitmap>
                {
                    Format = BarcodeFormat.QR_CODE, Renderer = new BitmapRenderer()
                };
                writer.Options.Height = 400;
                writer.Options.Width = 400;
                qrBit = new Bitmap(writer.Write(s));
            }
            catch
            {
            }

            return qrBit;
        }

        public static string ParsePartLine(string oem, string description, string qty, string dbRef, string measureType,
            string invId, string inv, string source = "0")
        {
            // Values are inserted as given, with no escaping of the separator characters.
            return "{" + String.Format("oem={0};description={1};qty={2};dbRef={3};measureType={4};invId={5};inv={6};source={7}",
                oem, description, qty, dbRef, measureType, invId, inv, source) + "}";
        }

        public static string GetTMParts(List<TMPart> l)
        {
            var res = new List<string>();
            foreach (var d in l)
                res.Add(ParsePartLine(d.oem, d.description, d.qty, d.dbRef, d.measureType, d.invId, d.inv, d.source));
            // An empty list yields "[]".
            return "[" + string.Join(";;", res) + "]";
        }

        public static string ParseTransmitData(int user, long env_id, string ro, string parts)
        {
            return String.Format("transmitterId=={0};;;ro=={1};;;envelopeId=={2};;;parts=={3}", user.ToString(), ro, env_id.ToString(), parts);
        }

        public static string ParseTransmitData(int user, long env_id, string ro, List<TMPart> parts)
        {
            try
            {
                return QRHelper.ParseTransmitData(user, env_id, ro, GetTMParts(parts));
            }
            catch
            {
                // Any exception while building the parts text, such as a null list, yields an
                // empty payload instead of propagating.
                return "";
            }
        }
    }

#pragma warning restore CS1591
}
