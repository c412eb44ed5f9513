/*
 * Checks a signed XML license file and fills a License from it. The Key setter imports a Base64
 * RSA key blob, so a key must be set before Validate, which also needs the name of an existing
 * file. Validate loads the XML and verifies the RSA signature over the CORPO element. It then
 * loads dates, modules and counts from CHIAVI into the shared license, and compares the device ID
 * in PARAMETRI to set the license state.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Security.Cryptography;

namespace LorleTec.Core
{
  internal class Licenser
  {
    /// <summary>
    /// Day, month, then a four-digit year, parsed with the invariant culture; any other layout
    /// makes ParseExact throw.
    /// </summary>
    protected const string DATA_FORMAT = "dd/MM/yyyy";
    protected RSACryptoServiceProvider RSA;
    protected string fileLic;
    protected string key;
    /// <summary>
    /// Created empty in the constructor and filled in place by LoadKey and Validate, so the License
    /// getter returns the same instance before and after validation.
    /// </summary>
    protected License license;

    public Licenser()
    {
      this.RSA = new RSACryptoServiceProvider();
      this.fileLic = string.Empty;
      this.key = string.Empty;
      this.license = new License();
    }

    public Licenser(string key)
      : this(key, string.Empty)
    {
    }
    
    public Licenser(string key, string fileLic)
      : this()
    {
      this.Key = key;
      this.fileLic = fileLic;
    }    

    public string FileName
		{
      get { return fileLic; }
			set { fileLic = value; }
		}

    public string Key
    {
      get { return key; }
      set 
      { 
        key = value;
        // The string is decoded and imported at once, so a bad Base64 string or blob throws from
        // this setter, and therefore also from the constructors that take a key.
        byte[] bytekey = Convert.FromBase64String(value);
        RSA.ImportCspBlob(bytekey);
      }
    }

    public License License
    {
      get { return license; }
    }

    public License Validate()
    {
      // These checks run before the try block, so their exceptions reach the caller unwrapped.
      if (fileLic == String.Empty)
        throw new Exception("File licenza non specificato");

      if (key == string.Empty)
        throw new Exception("Key non specificata");

      if (!System.IO.File.Exists(fileLic))
        throw new Exception("File licenza non trovato");

      try
      {
        XmlDocument fileXml = new XmlDocument();
        // With no resolver, loading does not fetch external DTDs or entities that the file
        // references.
        fileXml.XmlResolver = null;
        fileXml.Load(fileLic);
        // The signature is checked first, so nothing from an unverified body is loaded. A bad
        // signature throws instead of marking the license invalid.
        if (!ValidateSign(fileXml))
          throw new Exception("File licenza non valido");

        // Must run before ValidateParam, which reads the code type of the license filled here.
        LoadKey(fileXml);
        
        if (ValidateParam(fileXml))
          license.State = License.StateEnum.Valida;
        else
          license.State = License.StateEnum.NonValida;
        
        return license;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    protected bool ValidateSign(XmlDocument file)
    {
      try
      {
				XmlNode nCorpo = BriraRa.Compatibility.XmlSelectSingleNode(file, "LICENZA/CORPO");
				XmlNode nFirma = BriraRa.Compatibility.XmlSelectSingleNode(file, "LICENZA/FIRMA");

				// The signed bytes are the OuterXml of CORPO, so any change to that element's
				// markup breaks the signature. The MD5 hash of these bytes is verified under
				// PKCS#1 v1.5 against the Base64 text of FIRMA.
				byte[] plaintext = Conversions.ToByteArray(nCorpo.OuterXml);
				byte[] hashvalue = new MD5CryptoServiceProvider().ComputeHash(plaintext);
        byte[] signature = Convert.FromBase64String(nFirma.InnerText);

        RSAPKCS1SignatureDeformatter RSADeformatter = new RSAPKCS1SignatureDeformatter(RSA);
        RSADeformatter.SetHashAlgorithm("MD5");

				return RSADeformatter.VerifySignature(hashvalue, signature);
      }
      catch (Exception ex)
      {
        throw new Exception("Errore nella convalida della firma", ex);
      }
    }

    protected bool ValidateParam(XmlDocument file)
    {
      try
      {
        int count = 0;
        XmlNode nParametri = BriraRa.Compatibility.XmlSelectSingleNode(file, "LICENZA/CORPO/PARAMETRI");
				// Takes the text of the first grandchild of PARAMETRI's first child as the
				// licensed device ID and compares it case-insensitively with this device's ID; a
				// mismatch counts once.
				if (string.Compare(BriraRa.Shared.Device.GetDeviceID(), nParametri.ChildNodes[0].ChildNodes[0].ChildNodes[0].Value, true) != 0)
					count++;				

        // Only a DEMO license tolerates a mismatched device; any other type with a mismatch is
        // invalid.
        if (license.Codice.Tipo != License.TypeEnum.DEMO && count > 0)
          return false;

        return true;
      }
      catch (Exception ex)
      {
        throw new Exception("Errore nella convalida dei parametri", ex);
      }
    }

    protected void LoadKey(XmlDocument file)
    {
      try
      {
        XmlNode nChiavi = BriraRa.Compatibility.XmlSelectSingleNode(file, "LICENZA/CORPO/CHIAVI");
        // Each CHIAVI child overwrites the same license fields, so with several entries the last
        // one's values win. Child fields with unknown names are ignored.
        foreach (XmlNode nChiave in nChiavi.ChildNodes)
        {
          license.Codice.Codice = ((XmlNode)nChiave.Attributes["Codice"]).Value;
          foreach (XmlNode nCampo in nChiave.ChildNodes)
          {
            switch (nCampo.Name)
            {
              case "RILASCIO":
                license.DataRilascio = DateTime.ParseExact(
                  nCampo.ChildNodes[0].Value, DATA_FORMAT, DateTimeFormatInfo.InvariantInfo);
                break;

              case "ATTIVAZIONE":
                license.DataAttivazione = DateTime.ParseExact(
                  nCampo.ChildNodes[0].Value, DATA_FORMAT, DateTimeFormatInfo.InvariantInfo);
                break;

              case "SCADENZA":
                license.DataScadenza = DateTime.ParseExact(
                  nCampo.ChildNodes[0].Value, DATA_FORMAT, DateTimeFormatInfo.InvariantInfo);
                break;

              case "MODULI":
                license.Moduli.Load(nCampo.ChildNodes[0].Value);
                break;

              case "APERTURE":
                // Counts use int.Parse, so non-numeric text throws and is rewrapped as a load
                // error.
                license.NrAperture = int.Parse(nCampo.ChildNodes[0].Value);
                break;

              case "AZIENDE":
                license.NrAziende = int.Parse(nCampo.ChildNodes[0].Value);
                break;

              case "SESSIONI":
                license.NrSessioni = int.Parse(nCampo.ChildNodes[0].Value);
                break;

              case "POSTAZIONI":
                license.NrPostazioni = int.Parse(nCampo.ChildNodes[0].Value);
                break;

              case "POSTAZIONI_MOBILI":
                license.NrPostazioniMobili = int.Parse(nCampo.ChildNodes[0].Value);
                break;
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Errore nel caricamento licenza", ex);
      }
    }
  }
}
