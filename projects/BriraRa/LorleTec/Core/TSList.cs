namespace LorleTec.Core
{
	/// <summary>
	/// Valori delle liste di scelta delle anagrafiche.
	/// </summary>
	public static class TSList
	{
		/// <summary>
		/// Unità di misura preferita dal cliente (Anag.TipoUm): 0 usa quella del documento,
		/// gli altri valori sono il tipo di ArticoliUm da convertire.
		/// </summary>
		public static class TipoPreferenzeArticoliUnita
		{
			public const byte Documento = 0;
		}
	}
}
