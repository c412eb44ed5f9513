/*
 * Holds the data of a software license: a license code, dates, a bitmask of enabled modules,
 * several count limits and a validity state. Code turns its fields into a dash-separated digit
 * string and parses that string back. On parsing, it checks the last two digits against a checksum
 * recomputed from the others. Module keeps a byte array, loaded from bytes or from a hex string
 * through Conversions, and tests module numbers 1 to 64 as single bits. A new License starts with
 * a demo code, DateTime.MinValue dates, an empty Module, zero counts and state NonValida.
 */
using System;
using System.Text.RegularExpressions;

namespace LorleTec.Core
{
    public class License
    {
        public class Code
        {
            //VV-LLDD-GGGGGG-CS

            protected int ver;
            /// <summary>
            /// The type is written into the code string as a single digit next to the version.
            /// </summary>
            protected License.TypeEnum tipo;
            protected int linea;
            protected int distr;
            protected int guid;
            protected int cs;

            protected const char CHAR_SEP = '-';

            public Code()
            {
                ver = 0;
                tipo = TypeEnum.Demo;
                linea = 0;
                distr = 0;
                guid = 0;
                cs = 0;
            }

            public string Codice
            {
                get
                {
                    string[] v;
                    string res;
                    try
                    {
                        v = new string[4];
                        // Take ver 1, Vendita, linea 3, distr 12, guid 42 and cs 7. These give
                        // "11", "0312", "000042" and "07", joined as "11-0312-000042-07". A value
                        // wider than its format, such as ver 10, adds digits, and that string no
                        // longer fits the setter's pattern.
                        v[0] = ver.ToString("0") + ((int)tipo).ToString("0");
                        v[1] = linea.ToString("00") + distr.ToString("00");
                        v[2] = guid.ToString("000000");
                        v[3] = cs.ToString("00");
                        res = string.Join(CHAR_SEP.ToString(), v);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Errore formattazione codice", e);
                    }
                    return res;
                }
                set
                {
                    try
                    {
                        // The groups are 2, 4, 6 and 2 digits, separated by '-'.
                        Regex regEx = new Regex("(?<VerTipo>\\d{2})-(?<LineaDistr>\\d{4})-(?<Guid>\\d{6})-(?<CS>\\d{2})$");
                        if (!regEx.IsMatch(value))
                            throw new Exception("Formato non valido");

                        Match match = regEx.Match(value);

                        string verTipo = match.Groups["VerTipo"].Value;
                        ver = int.Parse(verTipo.Substring(0, 1));
                        tipo = (TypeEnum)int.Parse(verTipo.Substring(1, 1));

                        string lineaDistr = match.Groups["LineaDistr"].Value;
                        linea = int.Parse(lineaDistr.Substring(0, 2));
                        distr = int.Parse(lineaDistr.Substring(2, 2));

                        guid = int.Parse(match.Groups["Guid"].Value);
                        cs = int.Parse(match.Groups["CS"].Value);

                        // The fields are assigned before this check, so when the checksum fails
                        // the object keeps the parsed values even though the setter throws.
                        if (CalculateChecksum() != cs)
                            throw new Exception("Checksum non valido");
                    }
                    catch (Exception e) { throw e; }
                }
            }

            public int Versione
            {
                get { return ver; }
            }

            public License.TypeEnum Tipo
            {
                get { return tipo; }
            }

            public int Linea
            {
                get { return linea; }
            }

            public int Distributore
            {
                get { return distr; }
            }

            public int Guid
            {
                get { return guid; }
            }

            /// <summary>
            /// This formats the current fields through Codice, drops the last two characters (the
            /// checksum digits) and the dashes, then sums the remaining digits. Only the low six
            /// bits of the sum are kept, giving 0 to 63, which always fits the two-digit format.
            /// For example, "11-0312-000042-07" leaves "110312000042", whose digits sum to 14, and
            /// 14 &amp; 63 = 14. That makes "11-0312-000042-14" the matching code. The stored cs
            /// does not affect the result.
            /// </summary>
            protected virtual int CalculateChecksum()
            {
                string str = Codice;

                str = str.Substring(0, str.Length - 2);
                str = str.Replace(CHAR_SEP.ToString(), "");

                int checksum = 0;
                foreach (char c in str)
                {
                    checksum += int.Parse(c.ToString());
                }

                return (checksum & 63);
            }

        }

        public enum TypeEnum
        {
            Demo = 0,
            Vendita = 1,
            Renting = 2,
            Reserved = 9
        }

        public class Module
        {
            private byte[] module;

            public Module() { }

            public Module(string hexModule)
                : this()
            {
                Load(hexModule);
            }

            public Module(byte[] module)
                : this()
            { 
                Load(module);
            }

            public void Load(string hexModule)
            {
                module = Conversions.HexStringToBytes(hexModule);
            }

            public void Load(byte[] module)
            {
                // The array is kept as given, so later changes the caller makes to it show up in
                // Check.
                this.module = module;
            }

            /// <summary>
            /// Numbers count bits from the last byte backwards. For example, 1 gives byte 7, bit 0;
            /// 10 gives 9, then byte 6, bit 1; and 64 gives byte 0, bit 7. A Module must hold at
            /// least 8 bytes before Check is called. One built with the parameterless constructor
            /// has no array and throws NullReferenceException.
            /// </summary>
            public bool Check(int id)
            {
                if (id < 1 || id > 64)
                    throw new ArgumentOutOfRangeException("Valore modulo non valido [1-64]");

                id--;

                int checkByte = 7;
                while (id > 7)
                {
                    checkByte--;
                    id -= 8;
                }

                return (module[checkByte] & (1 << id)) != 0;
            }

            public override string ToString()
            {
                return Conversions.ToHexString(module);
            }
        }

        public enum StateEnum
        {
            Valida = 0,
            NonValida = 1
        }

        protected License.Code codice;

	
        protected DateTime dataRil;
	
        protected DateTime dataAtt;
	
        protected DateTime dataScad;
	
        protected License.Module moduli;

        protected int nrAper;
	
        protected int nrAz;

        protected int nrSes;

        protected int nrPost;
	
        protected int nrPostMob;

        protected License.StateEnum state;

        public License()
        {
            codice = new Code();
            dataRil = DateTime.MinValue;
            dataAtt = DateTime.MinValue;
            dataScad = DateTime.MinValue;
            // This Module has no bytes loaded until Moduli is replaced or Load is called.
            moduli = new Module();
            nrAper = 0;
            nrAz = 0;
            nrSes = 0;
            nrPost = 0;
            nrPostMob = 0;
            // Nothing in this class sets the state to Valida other than the State setter.
            state = StateEnum.NonValida;
        }

        public License.StateEnum State
        {
            get { return state; }
            set { state = value; }
        }

        public License.Code Codice
        {
            get { return codice; }
            set { codice = value; }
        }

        public DateTime DataRilascio
        {
            get { return dataRil; }
            set { dataRil = value; }
        }

        public DateTime DataAttivazione
        {
            get { return dataAtt; }
            set { dataAtt = value; }
        }

        public DateTime DataScadenza
        {
            get { return dataScad; }
            set { dataScad = value; }
        }

        public License.Module Moduli
        {
            get { return moduli; }
            set { moduli = value; }
        }

        public int NrAperture
        {
            get { return nrAper; }
            set { nrAper = value; }
        }

        public int NrAziende
        {
            get { return nrAz; }
            set { nrAz = value; }
        }

        public int NrSessioni
        {
            get { return nrSes; }
            set { nrSes = value; }
        }

        public int NrPostazioni
        {
            get { return nrPost; }
            set { nrPost = value; }
        }

        public int NrPostazioniMobili
        {
            get { return nrPostMob; }
            set { nrPostMob = value; }
        }
    }
}
