using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using LorleTec.Core;
using System.Collections;

namespace BriraRa
{
    public class ArticoliUm
    {
        public enum TipiUM : byte
        {
            Ump, UnMis2, Confez2, UM4
        }

        ///<summary>
        ///Restituisce i tipi UM di un articolo
        ///</summary>
        public static System.Collections.ArrayList GetListUm(OneData data, string codArt)
        {
            return data.GetListUm(codArt);
        }

        ///<summary>
        /// Restituisce la unità di misura di confezionamento di un articolo
        ///</summary>
        public static string GetUmConf(OneData data, string codArt)
        {
            return data.GetArticoliUm(codArt, TipiUM.Confez2);
        }

        ///<summary>
        /// Converte una qta Doc in Qta Mag dato il cod articolo nell'unita di misura documento (codUmDoc).
        ///</summary>
        public static decimal ConvertToMag(string codArt, string codUmDoc, decimal qtaDoc, decimal oldQtaMag)
        {
            return ConvertToMag(OneData.Data, codArt, codUmDoc, qtaDoc, oldQtaMag);
        }

        ///<summary>
        /// Converte una qta Doc in Qta Mag dato il cod articolo nell'unita di misura documento (codUmDoc).
        ///</summary>
        public static decimal ConvertToMag(OneData data, string codArt, string codUmDoc, decimal qtaDoc, decimal oldQtaMag)
        {
            // An empty article or unit code, or a zero quantity, yields 0 rather than the previous
            // quantity; null codes pass this check and reach the lookup.
            if (codArt == "" || codUmDoc == "" || qtaDoc == 0)
                return 0;

            string conv = data.GetArticoliUmConv(codArt, codUmDoc);

            // With no formula stored for this unit the caller's previous warehouse quantity is
            // kept unchanged.
            if (string.IsNullOrEmpty(conv))
                return oldQtaMag;

            return ConvertTo(conv, qtaDoc);
        }

        ///<summary>
        /// Converte una qta Mag in Qta Doc dato il cod articolo nell'unita di misura documento (codUmDoc).
        ///</summary>
        public static decimal ConvertToDoc(string codArt, string codUmDoc, decimal qtaMag, decimal oldQtaDoc)
        {
            return ConvertToDoc(OneData.Data, codArt, codUmDoc, qtaMag, oldQtaDoc);
        }

        ///<summary>
        /// Converte una qta Mag in Qta Doc dato il cod articolo nell'unita di misura documento (codUmDoc).
        ///</summary>
        public static decimal ConvertToDoc(OneData data, string codArt, string codUmDoc, decimal qtaMag, decimal oldQtaDoc)
        {
            // Same rules as ConvertToMag in the other direction: empty input gives 0, a missing
            // formula keeps the previous document quantity.
            if (codArt == "" || codUmDoc == "" || qtaMag == 0)
                return 0;

            string conv = data.GetArticoliUmConv(codArt, codUmDoc);

            if (string.IsNullOrEmpty(conv))
                return oldQtaDoc;

            return ConvertFrom(conv, qtaMag);
        }

        ///<summary>
        /// Converte una qta nell'unita di misura base del magazzino (codUMs) nelle'unita di misura base articolo (codUMAnag)
        ///</summary>
        public static bool ConvertToAnag(OneData data, string codArt, byte tipoUm, decimal qtaMag, out string codUmAnag, out decimal qtaAnag)
        {
            string conv = "";
            codUmAnag = "";
            qtaAnag = 0;

            // Both out values stay empty and zero unless a non-blank formula is found, so a false
            // return always leaves qtaAnag at 0.
            if (data.GetArticoliUmConvFromTipo(codArt, tipoUm, out codUmAnag, out conv))
            {
                if (conv.Trim() != "")
                {
                    qtaAnag = ConvertFrom(conv, qtaMag);
                    return true;
                }
            }
            return false;
        }

        ///<summary>
        /// Esegue la conversione tra unità di misura
        ///</summary>
        private static decimal ConvertTo(string conv, decimal qta)
        {
            // The formula is an infix expression over the variable QTA, matched
            // case-insensitively; every occurrence receives the quantity, e.g. "QTA*12" with qta 3
            // gives 36.
            if (conv.Trim() != "")
            {
                LorleTec.Core.Math.Function f = new LorleTec.Core.Math.Function();
                f.Parse(conv);
                f.Infix2Postfix();

                LorleTec.Core.Math.Symbol result;
                List<LorleTec.Core.Math.Symbol> variables = f.Variables;
                for (int i = 0; i < variables.Count; i++)
                {
                    result = variables[i];
                    if (string.Compare(result.m_name, "QTA", true) == 0)
                    {
                        // The value passes through double, so decimals beyond double precision are
                        // rounded on the way in and out.
                        result.m_value = (double)qta;
                        // Symbol is copied out of the list, so the changed copy must be written
                        // back or the assignment is lost.
                        variables[i] = result;
                    }
                }

                f.Variables = variables;
                f.EvaluatePostfix();

                return (decimal)f.ResultAsDouble;
            }
            else
                return qta;
        }

        /// <summary>
        /// Converte una unità di misura data la sua conversione dalla magazzino all'anagrafica.
        /// </summary>
        /// <param name="conv">Il codice di conversione dal magazzino al documento, da convertire.</param>
        /// <param name="qta">La quantità da convertire.</param>
        private static decimal ConvertFrom(string conv, decimal qta)
        {
            if (conv.Trim() != "")
            {
                // The inverse is built by swapping each operator with its opposite: "QTA*12"
                // becomes "QTA/12", so 36 gives 3 back. This only inverts formulas with one
                // operator or uniform precedence; "QTA*12+1" becomes "QTA/12-1", which is not the
                // inverse.
                char[,] sostOper = { { '/', '*' }, { '*', '/' }, { '+', '-' }, { '-', '+' } };
                char[] cOrig = conv.ToCharArray();
                conv = "";

                foreach (char c in cOrig)
                {
                    char newChar = c;
                    for (int i = 0; i < 4; i++)
                    {
                        if (c == sostOper[i, 0])
                        {
                            newChar = sostOper[i, 1];
                            break;
                        }
                    }

                    conv = conv + newChar;
                }

                return ConvertTo(conv, qta);
            }
            else
                return qta;
        }

    }
}
