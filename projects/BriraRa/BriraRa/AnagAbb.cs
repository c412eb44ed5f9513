/*
 * Resolves a sale type and price-list code for a group and ces pair. It tries the combined
 * group-and-ces lookup first, then ces alone, then group alone, and uses fixed types when every
 * lookup returns false.
 */
namespace BriraRa
{
	public class AnagAbb
	{
		public enum FlagTipoVend : int
		{
			Nessuna,
			Diretta,
			Rifatturazione,
			PerConto
		}

		private AnagAbb()
		{
		}

		/// <summary>
		/// Determina tipo di vendita e codice listino in funzione dei codici di gruppo e di ces
		/// </summary>
		public static void GetTipoVend_List(
            OneData data,
            int anaCodGrp, 
            int anaCodCes, 
            ref byte tipo,
            ref string codList
			)
		{
			// Both outputs are reset first, so the Diretta branch returns an empty codList.
			tipo = 0;
			codList = "";

			try
			{
				if (anaCodCes == 0 && anaCodGrp == 0)
				{
					tipo = (byte)FlagTipoVend.Diretta;
				}
                else if (!data.GetanaAbbGruppoCes(anaCodGrp, anaCodCes, ref tipo, ref codList) &&
					   !data.GetanaAbbCes(anaCodCes, ref tipo, ref codList) &&
					   !data.GetanaAbbGruppo(anaCodGrp, ref tipo, ref codList))
				{
					// Reached only when all three lookups fail: a nonzero group, such as group 5
					// with ces 0, gives Rifatturazione; otherwise the type is Nessuna.
					if (anaCodGrp != 0)
						tipo = (byte)FlagTipoVend.Rifatturazione;
					else
						tipo = (byte)FlagTipoVend.Nessuna;
				}
			}
			catch (System.Exception e)
			{
				throw e;
			}

		}


	}
}
