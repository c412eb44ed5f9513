/*
 * Holds the data of a licence. Code packs version, type, line, distributor, a six-digit number and
 * a checksum into a dashed string, and it validates that string when one is assigned. Module is a
 * 64-bit bitmap that answers whether a module number from 1 to 64 is enabled. License itself
 * carries the state, three dates and the counters. A new License starts as NonValida, with
 * MinValue dates, zero counters, a zeroed Code and a Module with no bitmap, which must be loaded
 * before Check is called.
 */
namespace LorleTec.Core;

using System;
using System.Xml.XPath;


/// <summary>
/// Summary description for Licenza.
/// </summary>
public class License
{
    public enum StateEnum { Valida, NonValida };
    /// <summary>
    /// The values are explicit because Codice writes (int)tipo as a single digit and the setter
    /// casts that digit back to TypeEnum.
    /// </summary>
    public enum TypeEnum { Demo = 0, Vendita = 1, Renting = 2, Reserved = 9 };

    public class Code
    {
        protected const char CHAR_SEP = '-';

        protected int ver;
        protected TypeEnum tipo;
        protected int linea;
        protected int distr;
        protected int guid;
        protected int cs;

        public Code()
        {
            this.ver = 0;
            this.tipo = License.TypeEnum.Demo;
            this.linea = 0;
            this.distr = 0;
            this.guid = 0;
            this.cs = 0;
        }

        ///<exception cref="Exception">Usato se il formato o il cs non sono validi (cs diverso da quello calcolato del metodo)</exception>
        public String Codice
        {
            get
            {
                string result;
                try
                {
                    string[] cod = new string[4];
                    // The result takes the shape "VT-LLDD-GGGGGG-CC". For example ver 1, Vendita,
                    // linea 3, distr 12 and guid 4567 give "11-0312-004567-" followed by the two
                    // checksum digits.
                    cod[0] = this.ver.ToString("0") + ((int)this.tipo).ToString("0");
                    cod[1] = this.linea.ToString("00") + this.distr.ToString("00");
                    cod[2] = this.guid.ToString("000000");
                    cod[3] = this.cs.ToString("00");
                    result = String.Join(CHAR_SEP.ToString(), cod);
                }
                catch (Exception ex)
                {
                    throw new Exception("Errore formattazione codice", ex);
                }
                return result;
            }
            set
            {
                try
                {
                    // Each group must be exactly the number of digits shown, so a value such as
                    // "1-0312-004567-30" fails with "Formato non valido".
                    System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"(?<VerTipo>\d{2})-(?<LineaDistr>\d{4})-(?<Guid>\d{6})-(?<CS>\d{2})$");
                    if (r.IsMatch(value) == false) throw new Exception("Formato non valido");
                    System.Text.RegularExpressions.Match m = r.Match(value);
                    string verTipo = m.Groups["VerTipo"].Value;
                    this.ver = int.Parse(verTipo.Substring(0, 1));
                    this.tipo = (TypeEnum)int.Parse(verTipo.Substring(1, 1));
                    string lineaDistr = m.Groups["LineaDistr"].Value;
                    this.linea = int.Parse(lineaDistr.Substring(0, 2));
                    this.distr = int.Parse(lineaDistr.Substring(2, 2));
                    this.guid = int.Parse(m.Groups["Guid"].Value);
                    this.cs = int.Parse(m.Groups["CS"].Value);
                    // The checksum is recomputed through the getter from the fields just parsed
                    // and compared with the two digits that were read.
                    if (this.CalculateChecksum() != this.cs) throw new Exception("Checksum non valido");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public int Versione
        {
            get { return this.ver; }
        }

        public TypeEnum Tipo
        {
            get { return this.tipo; }
        }

        public int Linea
        {
            get { return this.linea; }
        }

        public int Distributore
        {
            get { return this.distr; }
        }

        public int Guid
        {
            get { return this.guid; }
        }

        protected virtual int CalculateChecksum()
        {
            // Uses the getter's output without its last two characters, then removes the dashes.
            // "11-0312-004567-xx" gives "110312004567", whose digits add up to 30.
            string c = this.Codice;
            c = c.Substring(0, c.Length - 2);
            c = c.Replace(CHAR_SEP.ToString(), "");
            int sum = 0;
            foreach (char cod in c)
            {
                sum += int.Parse(cod.ToString());
            }
            // Keeping the low six bits limits the result to 0–63, so it always fits the two-digit
            // "00" slot; 30 stays 30, and 70 would become 6.
            sum = sum & 63;

            return sum;
        }
    }

    public class Module
    {
        private byte[] module;

        public Module()
        {
        }

        public Module(string hexModule) : this()
        {
            this.Load(hexModule);
        }

        public Module(byte[] module) : this()
        {
            this.Load(module);
        }

        public void Load(string hexModule)
        {
            // The hex text is turned into the raw bitmap bytes by Conversions.HexStringToBytes.
            module = Conversions.HexStringToBytes(hexModule);
        }

        public void Load(byte[] module)
        {
            this.module = module;
        }

        /// <exception cref="ArgumentOutOfRangeException">Usato quando viene passato un valore fuori range.</exception>
        public bool Check(int id)
        {
            if (id < 1 || id > 64)
            {
                throw new ArgumentOutOfRangeException("Valore modulo non valido [1-64]");
            }
            // Modules are numbered from the last byte backwards. Id 1–8 map to bits 0–7 of byte 7,
            // id 10 becomes byte 6 bit 1, and id 64 becomes byte 0 bit 7, so the bitmap needs at
            // least 8 bytes.
            id--;
            int nrByte = 7;
            while (id > 7)
            {
                nrByte--;
                id -= 8;
            }
            return ((this.module[nrByte] & (1 << id)) != 0);
        }

        public override String ToString()
        {
            return Conversions.ToHexString(this.module);
        }
    }

    protected Code codice;
    protected DateTime dataRil, dataAtt, dataScad;
    protected Module moduli;
    protected int nrAper, nrAz, nrSes, nrPost, nrPostMob;
    protected StateEnum state;

    /// <summary>
    /// A fresh licence is NonValida, and every date stays DateTime.MinValue until it is set.
    /// </summary>
    public License()
    {
        this.codice = new Code();
        this.dataRil = DateTime.MinValue;
        this.dataAtt = DateTime.MinValue;
        this.dataScad = DateTime.MinValue;
        this.moduli = new Module();
        this.nrAper = 0;
        this.nrAz = 0;
        this.nrSes = 0;
        this.nrPost = 0;
        this.nrPostMob = 0;
        this.state = StateEnum.NonValida;
    }

    public StateEnum State
    {
        get { return this.state; }
        set { this.state = value; }
    }

    public Code Codice
    {
        get { return this.codice; }
        set { this.codice = value; }
    }

    public DateTime DataRilascio
    {
        get { return this.dataRil; }
        set { this.dataRil = value; }
    }

    public DateTime DataAttivazione
    {
        get { return this.dataAtt; }
        set { this.dataAtt = value; }
    }

    public DateTime DataScadenza
    {
        get { return this.dataScad; }
        set { this.dataScad = value; }
    }

    public Module Moduli
    {
        get { return this.moduli; }
        set { this.moduli = value; }
    }

    public int NrAperture
    {
        get { return this.nrAper; }
        set { this.nrAper = value; }
    }

    public int NrAziende
    {
        get { return this.nrAz; }
        set { this.nrAz = value; }
    }

    public int NrSessioni
    {
        get { return this.nrSes; }
        set { this.nrSes = value; }
    }

    public int NrPostazioni
    {
        get { return this.nrPost; }
        set { this.nrPost = value; }
    }

    public int NrPostazioniMobili
    {
        get { return this.nrPostMob; }
        set { this.nrPostMob = value; }
    }
}
