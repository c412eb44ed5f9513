/*
 * Shared constants and contracts: the category codes used to tag events, a parameterless callback
 * for closing a form, and the pair of callbacks that an ImgButton host implements for clicks and
 * redraws.
 */
using LorleTec.Core;
using LorleTec.Nano;
using LorleTec.Nano.POne;
using LorleTec.Nano.Constants;
using LorleTec.Nano.Net;
using LorleTec.Nano.Utils;
using LorleTec.Nano.Config;

using PBarcodeLib;
using BriraRa.Constants;
using LorleTec.Nano.Fonts;
using LorleTec.Core.Windows;

namespace BriraRa
{
	public static class EVENT_CATEGORIE
	{
		public const string
			ANAG = "ANAG", ARTICOLI = "ARTICOLI", SCADEN = "SCADEN", DOC = "DOC";
	}

	public delegate void FormClose();

	/// <summary>
	/// A host receives the button itself in both calls, so one handler can serve several buttons.
	/// </summary>
	public interface IImgButton
	{
		void ImgButton_Click(ImgButton btn);
		void ImgButton_Invalidate(ImgButton btn);
	}
}
