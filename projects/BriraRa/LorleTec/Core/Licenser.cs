using System;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Security.Cryptography;
using BriraRa;

namespace LorleTec.Core
{
	/// <summary>
	/// Classe LicenserRSA.
	/// </summary>
	internal class Licenser
		{
		protected const string DATA_FORMAT = "dd/MM/yyyy";
	
		protected RSACryptoServiceProvider RSA;
		protected string fileLic;
		protected string key;
		protected License license;

		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>		
		public Licenser()
			{
			RSA = new RSACryptoServiceProvider();
			this.fileLic = string.Empty;
			this.key = string.Empty;
			this.license = new License();
			}
		

		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>
		/// <param name="key"></param>
		public Licenser(string key) : this(key, string.Empty)
			{			
			}
		

		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="fileLic"></param>
		public Licenser(string key, string fileLic) : this()
			{
			this.Key = key;
			this.fileLic = fileLic; // NB. dopo Key
			}



		/// <summary>
		/// Nome file licenza.
		/// </summary>
		public string FileName
			{
			get { return this.fileLic; }
			set { this.fileLic = value; }
			}

		
		/// <summary>
		/// Chiave pubblica.
		/// </summary>
		public string Key
			{
			get { return this.key; }
			set
				{
				this.key = value;
				byte[] keys = Convert.FromBase64String(value);
				RSA.ImportCspBlob(keys);
				}
			}


		/// <summary>
		/// Dati licenza passata.
		/// </summary>
		public License License
			{
			get { return license; }
			}



		/// <summary>
		/// Convalida.
		/// </summary>
		/// <returns></returns>
		public License Validate()
			{
			// VERIFICHE INIZIALI
			if( string.Compare(fileLic, string.Empty) == 0 ) throw new Exception("File licenza non specificato");
			if( string.Compare(key, string.Empty) == 0 ) throw new Exception("Key non specificata");
			if( ! File.Exists(this.fileLic) ) throw new Exception("File licenza non trovato");

			try
				{
				XmlDocument file = new XmlDocument();
				file.XmlResolver = null;
				file.Load(fileLic);

				// CONVALIDA FIRMA
				if( ! ValidateSign( file ) ) throw new Exception("File licenza non valido");

				// CARICAMENTO CHIAVI
				LoadKey(file);

				// CONVALIDA PARAMETRI
				if( ValidateParam(file) )
					license.State = License.StateEnum.Valida;
				else
					license.State = License.StateEnum.NonValida;

				return license;
				}
			catch(Exception err)
				{
				throw err;
				}
			} // Validate



		/// <summary>
		/// Convalida la firma del file.
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		protected bool ValidateSign( XmlDocument file )
			{
			try
				{
				XmlNode oneLicence	= BriraRa.Compatibility.XmlSelectSingleNode(file, "LICENZA/CORPO");
				XmlNode sign			= BriraRa.Compatibility.XmlSelectSingleNode(file, "LICENZA/FIRMA");
		
				//Creo il file licenza in XML
				byte[] xmlLic = Conversions.ToByteArray(oneLicence.OuterXml);

				//metto in hash il file licenza in byte
				HashAlgorithm hash = new MD5CryptoServiceProvider();
				byte[] hashLic = hash.ComputeHash(xmlLic);
					
				//Verifico che la firma sia valida
				byte[] signature = Convert.FromBase64String(sign.InnerText);
				RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(RSA);
				deformatter.SetHashAlgorithm("MD5");

				return deformatter.VerifySignature(hashLic, signature);
				}
			catch(Exception err)
				{
				throw new Exception("Errore nella convalida della firma", err);
				}
			} // ValidateSign


		/// <summary>
		/// Convalida i parametri della licenza.
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		protected bool ValidateParam( XmlDocument file )
			{
			try
				{
				int errors = 0;

				XmlNode param = BriraRa.Compatibility.XmlSelectSingleNode(file, "LICENZA/CORPO/PARAMETRI");

				if (string.Compare(BriraRa.Shared.Device.GetDeviceID(), param.ChildNodes[0].ChildNodes[0].ChildNodes[0].Value, true) != 0)
					errors++;

				if (license.Codice.Tipo != License.TypeEnum.Demo && errors > 0)
					return false;
				return true;
				}
			catch(Exception err)
				{
				throw new Exception("Errore nella convalida dei parametri", err);
				}
			} // ValidateParam



		/// <summary>
		/// Carica i dati della licenza.
		/// </summary>
		/// <param name="file"></param>
		protected void LoadKey(XmlDocument file)
			{
			try
				{
				XmlNode keys = BriraRa.Compatibility.XmlSelectSingleNode(file, "LICENZA/CORPO/CHIAVI");

				System.Collections.IEnumerator kenum = keys.ChildNodes.GetEnumerator();
				while( kenum.MoveNext() )
					{
					XmlNode key = (XmlNode)kenum.Current;
					license.Codice.Codice = key.Attributes["Codice"].Value;

					foreach(XmlNode item in key.ChildNodes)
							{
							switch( item.Name )
								{
								case "RILASCIO":
									license.DataRilascio = DateTime.ParseExact( item.ChildNodes[0].Value, DATA_FORMAT, DateTimeFormatInfo.InvariantInfo );
									break;

								case "ATTIVAZIONE":
									license.DataAttivazione = DateTime.ParseExact( item.ChildNodes[0].Value, DATA_FORMAT, DateTimeFormatInfo.InvariantInfo );
									break;

								case "SCADENZA":
									license.DataScadenza = DateTime.ParseExact( item.ChildNodes[0].Value, DATA_FORMAT, DateTimeFormatInfo.InvariantInfo );
									break;

								case "MODULI":
									license.Moduli.Load( item.ChildNodes[0].Value );
									break;

								case "APERTURE":
									license.NrAperture = int.Parse( item.ChildNodes[0].Value );
									break;

								case "AZIENDE":
									license.NrAziende	 = int.Parse( item.ChildNodes[0].Value );
									break;

								case "SESSIONI":
									license.NrSessioni = int.Parse( item.ChildNodes[0].Value );
									break;

								case "POSTAZIONI":
									license.NrPostazioni = int.Parse( item.ChildNodes[0].Value );
									break;

								case "POSTAZIONI_MOBILI":
									license.NrPostazioniMobili = int.Parse( item.ChildNodes[0].Value );
									break;
								}
							}
					}
				}
			catch(Exception err)
				{
				throw new Exception("Errore nel caricamento licenza", err);
				}
			} // LoadKey
		} // Licenser
	}
