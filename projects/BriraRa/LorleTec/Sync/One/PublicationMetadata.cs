/*
 * Fixes the publication schema version at 11 by setting the overridden SchemaVer in the
 * constructor; its setter stays protected.
 */
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One
{
	public class PublicationMetadata : Common.PublicationMetadata
	{
        #region Properties

        public override int SchemaVer { get; protected set; }

        #endregion

        #region Costruttori
        
		/// <summary>
		/// Costruttore della classe
		/// </summary>
		public PublicationMetadata()
		{
            SchemaVer = 11;
        }

		#endregion
	}
}
