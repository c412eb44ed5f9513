using System;
using System.IO;
using System.Data;
using LorleTec.WMBusiness;
using System.Collections;
using Shared = LorleTec.WMBusiness.Shared;
using LorleTec.Core;

namespace BriraRa
{
	/// <summary>
	/// Summary description for ParamAz.
	/// </summary>
	public class ParamAz
	{
		public int Cod;
		public string Des;
		public DateTime LastSync;
		public string CodAge;
		public string Uid;
		public string Pwd;
		public string SqlServer;
		public bool SqlAuth;
		public string SqlUid;
		public string SqlPwd;
		public string DbSql;
		public string Publication;
		public string Subscriber;
		public string PathDb;
		public string PathCat;
		public bool DefAz;
		public int CodCon;
		public string DesCon;
		public string IISServer;
		public string ProxyServer;
		public string ProxyUid;
		public string ProxyPwd;
		public bool DefCon;
		private DataTable dt;
		private DataTable dtCon;

		public bool IsDemo
		{
			get
			{
				return (this.CodCon == -1);
			}
		}

		#region Costruttore
		public ParamAz()
		{
			this.DefaultAz();
			this.DefaultCon();
		}
		#endregion

		#region Proprietà
		/// <summary>
		/// Ritorna l'UID per la sincronizzazione dei dati mobile (deve essere uguale su tutti
		/// i device che fanno sincronizzazione mobile!
		/// </summary>
		public string SyncUidIns
		{
			get
			{ 
				return string.Format("Mobile-{0}", this.CodAge);
			}
		}
		#endregion

		#region Metodi ==========================================================

		#region ListaAziende
		/// <summary>
		/// Returns an ArrayList containing the profile names.
		/// </summary>
		/// <returns>ArrayList of names</returns>
		public ArrayList GetListAz()
		{
			return Shared.ProfilesData.GetListAz();
		}
		#endregion

		#region ListaConnessioni
		/// <summary>
		/// Returns an ArrayList containing the connection names.
		/// </summary>
		/// <returns>ArrayList of names</returns>
		public ArrayList GetListCon()
		{
			return Shared.ProfilesData.GetListCon();
		}
		#endregion

		#region LeggiDefault
		/// <summary>
		/// Reads the profile annotated as default.
		/// </summary>
		/// <returns>True if the data is found</returns>
		public bool LeggiDefault()
		{
			return (LeggiAzDefault() && LeggiConDefault());
		}
		#endregion

		public bool LeggiAzDefault()
		{
			return this.LeggiAz(-1);
		}

		public bool LeggiConDefault()
		{
			return this.LeggiCon(this.Cod, -1);
		}

		public void AggiornaAz()
		{
			this.LeggiAz(this.Cod);
		}

		#region LeggiAz
		/// <summary>
		/// Reads a profile and stores the data in public variables.  If the profile is not found
		/// the data is set to defaults.
		/// </summary>
		/// <param name="cod">Name of the profile</param>
		/// <returns>True if the profile is found</returns>
		public bool LeggiAz(int cod)
		{
			try
			{ 
				dt = Shared.ProfilesData.GetParamAz(cod);

				if (dt.Rows.Count == 0)
				{
					dt = Shared.ProfilesData.GetParamAz(1);
					if (dt.Rows.Count == 0)
					{
						this.DefaultAz();
						return false;
					}
				}

				DataRow r = dt.Rows[0];
				Cod = Conversions.ToInt(r, "Cod");
				Des	= Conversions.ToString(r, "Des");
				LastSync = Conversions.ToDate(r, "LastSync");
				CodAge = Conversions.ToString(r, "CodAge");
				Uid	= Conversions.ToString(r, "Uid");
				Pwd	= Conversions.ToString(r, "Pwd");
				SqlServer = Conversions.ToString(r, "SqlServer");
				SqlAuth = Conversions.ToBool(r, "SqlAuth");
				SqlUid = Conversions.ToString(r, "SqlUid");
				SqlPwd = Conversions.ToString(r, "SqlPwd");
				DbSql = Conversions.ToString(r, "DbSql");
				Publication	= Conversions.ToString(r, "Publication");
				Subscriber = Conversions.ToString(r, "Subscriber");
				PathDb = Conversions.ToString(r, "PathDb");
				PathCat = Conversions.ToString(r, "PathCat");
				DefAz = Conversions.ToBool(r, "Def");
				return true;
			}
			catch (Exception exc)
			{
				throw exc;
			}
		}
		#endregion

		#region LeggiCon
		/// <summary>
		/// Reads a connection and stores the data in public variables.  If the profile is not found
		/// the data is set to defaults.
		///
		/// If cod = -1, the returned connection is the demo one
		/// </summary>
		/// <param name="cod">Name of the profile</param>
		/// <returns>True if the profile is found</returns>
		public bool LeggiCon(int codaz, int cod)
		{
			try
			{ 
				DataTable dt = Shared.ProfilesData.GetParamCon(codaz, cod);
				if (cod == -1 && dt.Rows.Count == 0)
				{
					this.CodCon = -1;
					this.DesCon = "One Demo";
					this.IISServer = "demo.example:1177";
					this.ProxyServer = "";
					this.ProxyUid = "";
					this.ProxyPwd = "";
					this.DefCon = true;
					return true;
				}

				dtCon = dt;

				if (dtCon.Rows.Count == 0)
				{
					this.DefaultCon();
					return false;
				}

				DataRow r = dtCon.Rows[0];
				CodCon = Conversions.ToInt(r, "Cod");
				DesCon = Conversions.ToString(r, "Des");
				IISServer = Conversions.ToString(r, "IISServer");
				ProxyServer = Conversions.ToString(r, "ProxyServer");
				ProxyUid = Conversions.ToString(r, "ProxyUid");
				ProxyPwd = Conversions.ToString(r, "ProxyPwd");
				DefCon = Conversions.ToBool(r, "def");

				return true;
			}
			catch (Exception exc)
			{
				throw exc;
			}
		}
#endregion

		#region Nuovo
		/// <summary>
		/// Creates a new profile in the DataTable.  Will throw an exception if the Name already exists.
		/// </summary>
		public void Nuovo()
		{
			try
			{ 
				int n = Shared.ProfilesData.GetMaxParamAz();
				dt = Shared.ProfilesData.GetParamAz(n);
				if (dt.Rows.Count > 0)
					throw new Exception("Nuovo record esistente");

				DataRow r = dt.NewRow();

				DefaultAz();
				Cod = n;
				r["Cod"] = Cod;
				r["Des"] = Des;
				r["LastSync"] = this.LastSync;
				r["CodAge"] = CodAge;
				r["Uid"] = Uid;
				r["Pwd"] = Pwd;
				r["SqlServer"] = SqlServer;
				r["SqlAuth"] = SqlAuth;
				r["SqlUid"] = SqlUid;
				r["SqlPwd"] = SqlPwd;
				r["DbSql"] = DbSql;
				r["Publication"] = Publication;
				r["Subscriber"] = Subscriber;
				r["PathDb"] = PathDb;
				r["PathCat"] = PathCat;
				r["Def"] = DefAz;
				dt.Rows.Add(r);

			}
			catch (Exception exc)
			{
				throw exc;
			}
		}
#endregion

		#region NuovoCon
		/// <summary>
		/// Creates a new connection in the DataTable.  Will throw an exception if the Name already exists.
		/// </summary>
		public void NuovoCon()
		{
			try
			{ 
				int n = Shared.ProfilesData.GetMaxParamCon(this.Cod);
				dtCon = Shared.ProfilesData.GetParamCon(this.Cod, n);
				if (dtCon.Rows.Count > 0)
					throw new Exception("Nuovo record esistente");

				DataRow r = dtCon.NewRow();

				this.DefaultCon();
				if (n == 1)
					this.DefCon = true;
				CodCon = n;
				r["CodAz"] = this.Cod;
				r["Cod"] = CodCon;
				r["Des"] = this.DesCon;
				r["IISServer"] = this.IISServer;
				r["ProxyServer"] = this.ProxyServer;
				r["ProxyUid"] = this.ProxyUid;
				r["ProxyPwd"] = this.ProxyPwd;
				r["Def"] = DefCon;
				dtCon.Rows.Add(r);

			}
			catch (Exception exc)
			{
				throw exc;
			}
		}
		#endregion

		#region Salva
		/// <summary>
		/// Saves a profile to the datasource.
		/// </summary>
		public void Salva()
		{
			try
			{ 
				DataRow r = dt.Rows[0];
				if (r == null)
					throw new Exception("Record non trovato");

				r["Cod"] = Cod;
				if (Des == string.Empty) r["Des"] = DBNull.Value; else r["Des"] = Des;
				if (LastSync == DateTime.MinValue) r["LastSync"] = DBNull.Value; else r["LastSync"] = LastSync;
				if (CodAge == String.Empty) r["CodAge"] = DBNull.Value; else r["CodAge"] = CodAge;
				if (Uid == String.Empty) r["Uid"] = DBNull.Value; else r["Uid"] = Uid;
				if (Pwd == String.Empty) r["Pwd"] = DBNull.Value; else r["Pwd"] = Pwd;
				if (SqlServer == String.Empty) r["SqlServer"] = DBNull.Value; else r["SqlServer"] = SqlServer;
				if (!SqlAuth) r["SqlAuth"] = DBNull.Value; else r["SqlAuth"] = SqlAuth;
				if (SqlUid == String.Empty) r["SqlUid"] = DBNull.Value; else r["SqlUid"] = SqlUid;
				if (SqlPwd == String.Empty) r["SqlPwd"] = DBNull.Value; else r["SqlPwd"] = SqlPwd;
				if (DbSql == String.Empty) r["DbSql"] = DBNull.Value; else r["DbSql"] = DbSql;
				if (Publication == String.Empty) r["Publication"] = DBNull.Value; else r["Publication"] = Publication;
				if (Subscriber == String.Empty) r["Subscriber"] = DBNull.Value; else r["Subscriber"] = Subscriber;
				if (PathDb == String.Empty) r["PathDb"] = DBNull.Value; else r["PathDb"] = PathDb;
				if (PathCat == String.Empty) r["PathCat"] = DBNull.Value; else r["PathCat"] = PathCat;
				if (!DefAz) r["Def"] = DBNull.Value; else r["Def"] = DefAz;

				Shared.ProfilesData.SaveParamAz(this.Cod, dt);

			}
			catch (Exception exc)
			{
				throw exc;
			}
		}
#endregion

		#region SalvaCon
		/// <summary>
		/// Saves a connection to the datasource.
		/// </summary>
		public void SalvaCon()
		{
			try
			{ 
				if (dtCon != null && dtCon.Rows.Count > 0)
				{
					DataRow r = dtCon.Rows[0];
					if (r == null)
						throw new Exception("Record non trovato");

					r["CodAz"] = this.Cod;
					r["Cod"] = CodCon;
					if (DesCon == string.Empty) r["Des"] = DBNull.Value; else r["Des"] = DesCon;
					if (IISServer == string.Empty) r["IISServer"] = DBNull.Value; else r["IISServer"] = IISServer;
					if (ProxyServer == string.Empty) r["ProxyServer"] = DBNull.Value; else r["ProxyServer"] = ProxyServer;
					if (ProxyUid == string.Empty) r["ProxyUid"] = DBNull.Value; else r["ProxyUid"] = ProxyUid;
					if (ProxyPwd == string.Empty) r["ProxyPwd"] = DBNull.Value; else r["ProxyPwd"] = ProxyPwd;
					if (!DefCon) r["Def"] = DBNull.Value; else r["Def"] = DefCon;
					Shared.ProfilesData.SaveParamCon(this.Cod, CodCon, dtCon);
				}
			}
			catch
			{
				throw;
			}
		}
		#endregion

		#region Delete
		/// <summary>
		/// Deletes the security profile currently stored in the DataTable from the datasource.
		/// </summary>
		public void Delete()
		{
			try
			{ 
				if (dt.Rows[0] == null)
					throw new Exception("Record non trovato");

				dt.Rows[0].Delete(); 
				Shared.ProfilesData.SaveParamAz(this.Cod, dt);
			}
			catch (Exception exc)
			{
				throw exc;
			}
		}
		#endregion

		#region DeleteCon
		/// <summary>
		/// Deletes the security Connection currently stored in the DataTable from the datasource.
		/// </summary>
		public void DeleteCon()
		{
			try
			{ 
				if (dtCon.Rows[0] == null)
					throw new Exception("Record non trovato");

				dtCon.Rows[0].Delete(); 
				Shared.ProfilesData.SaveParamCon(this.Cod, this.CodCon, dtCon);
			}
			catch (Exception exc)
			{
				throw exc;
			}
		}
		#endregion

		#region Default
		private void DefaultAz()
		{
			Cod = 0;
			Des = String.Empty;
			LastSync = DateTime.MinValue;
			CodAge = String.Empty;
			Uid = String.Empty;
			Pwd = String.Empty;
			SqlServer = "<Database Server>";
			SqlAuth = false;
			SqlUid = string.Empty;
			SqlPwd = String.Empty;
			DbSql = "One";
			Publication = "OneMob01";
			try
			{
				Subscriber = Shared.Device.GetDeviceGuid().ToString();
			}
			catch (Exception)
			{
				Subscriber = Guid.NewGuid().ToString();
			}
			string Name = "One" + ((Shared.DataProvider.EngineType == Data.DataEngineType.SqlCe)?".sdf":".db");
			string catalogPath = Path.Combine(Shared.ProfilesDir, "Business Mobile");
			if (!Directory.Exists(catalogPath))
				catalogPath = Shared.ProfilesDir;
			PathDb = Path.Combine(catalogPath, Name);
			PathCat = catalogPath;
			DefAz = true;
		}

		private void DefaultCon()
		{
			CodCon = 0;
			DesCon = string.Empty;
			IISServer = ((Shared.DataProvider.EngineType == Data.DataEngineType.SqlCe) ? "http://<IIS Server>/sqlce35/sqlcesa35.dll" : "<Server>:1177");
			ProxyServer = String.Empty;
			ProxyUid = String.Empty;
			ProxyPwd = String.Empty;
			DefCon = false;
		}
		#endregion

		#endregion

	}
}
