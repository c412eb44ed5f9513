/*
 * Loads one row of the TbAziende table by its code into public fields, and builds a list of code
 * and description pairs, sorted by description, for a combo box. Leggi resets the fields when the
 * code is zero or no row matches. Database errors go to Shared.HandleError instead of being
 * thrown, so callers see false or a partial list.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using LorleTec.Core;

namespace BriraRa
{
	#region NoDataException
	
	/// <summary>
	/// Eccezione per assenza di dati.
	/// </summary>
	public class NoDataException : Exception
		{
		public NoDataException() : base( "No Data" )
			{}
		} // NoDataException
	
	#endregion NoDataException
	
	
	#region TbAzienda
	
	/// <summary>
	/// Dati di TbAziende.
	/// </summary>
	public class TbAzienda
		{
		public short		Cod;
		public string	Des;
		public decimal	PercMar;
		public byte			Starec;

		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>
		public TbAzienda()
			{ 
			}	


		/// <summary>
		/// Stores the code first so the parameterless Leggi queries that code.
		/// </summary>
		public bool Leggi( short cod )
			{
			Cod = cod;
			return Leggi();
			} // Leggi
		
			
			
		public bool Leggi( )
			{
			// Zero counts as no company: the fields are reset and no query runs.
			if( Cod == 0 )
				{
				Azzera();
				return false;
				}

			try
				{
				string sql= "SELECT Cod, Des, PercMar FROM TbAziende ";
				sql += "WHERE Cod = " + Conversions.ToSql( Cod );

				using( System.Data.Common.DbDataReader rs = OneData.Data.ExecuteReader( sql ) )
					{
					if( rs.Read() )
						{
						Des			= Conversions.ToString( rs, "Des");
						PercMar	= Conversions.ToDecimal( rs, "PercMar" );
						return true;
						}
					else
						{
						// Azzera also sets Cod to 0, so a later Leggi() returns false without
						// querying.
						Azzera();
						}
					} // using
				}
			catch(Exception err)
				{
				Shared.HandleError(this, err );
				} // Try

			// Reached when no row matched or an error was handled.
			return false;
			}   // Leggi
		
			
			
		private void Azzera( )
			{
			Cod			= 0;
			Des			= string.Empty;
			PercMar	= 0;
			Starec	= Shared.FlagStarec.Normale;
			} // Azzera

		/// <summary>
		/// Leggi i dati relativi alla lista comboBox.
		/// </summary>
		/// <returns></returns>
		public static ArrayList GetList()
			{
			ArrayList aux = new ArrayList();

			try
				{
				string sql = "SELECT Cod, Des FROM TbAziende ";
				sql += "ORDER BY Des";

				using( System.Data.Common.DbDataReader rs = OneData.Data.ExecuteReader( sql ) )
					{
					while( rs.Read() )
						{
						Shared.ComboBoxClass item = new Shared.ComboBoxClass();
						// The code is read as a short and stored as text, so a code of 12 becomes
						// "12".
						item.Cod = Conversions.ToShort( rs, "Cod" ).ToString();
						item.Des = Conversions.ToString( rs, "Des" );
						aux.Add( item );
						}
					} // using
				}
			catch (Exception err)
				{
				// There is no instance to pass, so null is given; after an error the list keeps
				// the items read before it.
				Shared.HandleError( null, err );
				}


			return aux;
			} // GetList
		}
	
	#endregion TbAzienda
	}
