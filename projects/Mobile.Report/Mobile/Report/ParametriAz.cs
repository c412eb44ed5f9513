using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Mobile.Report
{
    /// <summary>
    /// Parametri di stampa dell'azienda, letti da PrintParam.xml nella cartella del profilo (the
    /// ascii and thermal engines of OptionGlobal). Each field is an element of the root, named as
    /// the field; a missing file or element keeps the default:
    /// <code>
    /// &lt;PrintParam&gt;
    ///   &lt;RagioneSociale&gt;Rossi S.r.l.&lt;/RagioneSociale&gt;
    ///   &lt;Qta&gt;1&lt;/Qta&gt;
    ///   &lt;StampaValori&gt;1&lt;/StampaValori&gt;
    /// &lt;/PrintParam&gt;
    /// </code>
    /// Flags are true for 1 or true.
    /// </summary>
    public class ParametriAz
    {
        public const string FILE_NAME = "PrintParam.xml";

        // Intestazione
        public string RagioneSociale = "";
        public string RagioneSociale2 = "";
        public string DescrizioneAttivita = "";
        public string Indirizzo = "";
        public string Cap = "";
        public string Citta = "";
        public string Provincia = "";
        public string TelFax = "";
        public string PIvaCFis = "";
        /// <summary>Righe in fondo al documento; "\n" va a capo, "%8pt%" stampa la riga piccola.</summary>
        public string NotaPiede = "";

        /// <summary>Stampa prezzi e importi su bolle, ordini e movimenti (BV, OV, MM).</summary>
        public bool StampaValori = true;
        /// <summary>Quantità stampate: 0 quella del documento, 1 entrambe, 2 quella del cliente.</summary>
        public int Qta;
        public bool LottiCodAlt;
        public bool TotaliPiede = true;
        public bool TotaliSeRifat;
        public bool SelezioneStampante;
        public bool PrezzoNetto;
        public bool StampaNoteDoc;

        public ParametriAz(string pathProfile)
        {
            string fileName = Path.Combine(pathProfile, FILE_NAME);
            if (!File.Exists(fileName))
                return;

            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                XmlElement element = doc.DocumentElement[field.Name];
                if (element == null)
                    continue;
                string value = element.InnerText.Trim();
                if (field.FieldType == typeof(bool))
                    field.SetValue(this, value == "1" || string.Compare(value, "true", true) == 0);
                else if (field.FieldType == typeof(int))
                    field.SetValue(this, int.Parse(value, CultureInfo.InvariantCulture));
                else
                    field.SetValue(this, element.InnerText);
            }
        }
    }
}
