using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Windows.Forms;
using LorleTec.Nano.Network;

using Shared = BriraRa.Shared;

namespace LorleTec.Nano.Updates
{
	/// <summary>
	/// Aggiornamento di un programma da una cartella del server web (url). La cartella contiene
	/// &lt;nome programma&gt;.txt, con la versione sulla prima riga e poi una riga per file
	/// come le scrive md5sum ("md5  nomefile"), e i file (cab) dell'aggiornamento.
	/// </summary>
	public class Update
	{
		public delegate void StatusMessageEventHandler(object sender, string message);
		public event StatusMessageEventHandler StatusMessage;
		public event DownloadProgessEventHandler DownloadProgress;

		private string url;
		private string programName;
		private HttpClient client;
		private UpdateInfo info;

		public Update(string url, string programName, NetworkCredential credentials)
		{
			this.url = url;
			this.programName = programName;
			this.client = new HttpClient(credentials);
			this.client.DownloadProgress += new DownloadProgessEventHandler(client_DownloadProgress);
		}

		/// <summary>
		/// Legge dal server l'UpdateInfo del programma e ne ritorna la versione.
		/// </summary>
		public Version GetRemoteVersion()
		{
			OnStatusMessage("Lettura dell'aggiornamento disponibile");
			StringReader sr = new StringReader(client.GetPage(url + programName + ".txt"));
			UpdateInfo ui = new UpdateInfo();
			ui.Version = new Version(sr.ReadLine().Trim());
			ArrayList names = new ArrayList();
			ArrayList md5 = new ArrayList();
			string line;
			while ((line = sr.ReadLine()) != null)
			{
				line = line.Trim();
				if (line == "")
					continue;
				int sep = line.IndexOf(' ');
				md5.Add(line.Substring(0, sep));
				names.Add(line.Substring(sep).TrimStart(' ', '*'));
			}
			ui.Filenames = (string[])names.ToArray(typeof(string));
			ui.MD5 = (string[])md5.ToArray(typeof(string));
			info = ui;
			return info.Version;
		}

		/// <summary>
		/// Scarica i file dell'aggiornamento se la versione sul server è più recente di quella in
		/// uso, e controlla l'MD5 di ognuno. Ritorna false (nessun file) se non c'è niente di nuovo.
		/// </summary>
		public bool DownloadUpdate(out string[] files)
		{
			files = new string[0];
			if (info == null)
				GetRemoteVersion();

			if (info.Version <= new Version(Shared.GetVersion(false)))
			{
				OnStatusMessage("Nessun aggiornamento disponibile");
				return false;
			}

			string[] downloaded = new string[info.Filenames.Length];
			for (int i = 0; i < info.Filenames.Length; i++)
			{
				downloaded[i] = Path.Combine(Path.GetTempPath(), info.Filenames[i]);
				OnStatusMessage(string.Format("Download di {0}", info.Filenames[i]));
				client.DownloadFileBinary(downloaded[i], url + info.Filenames[i]);

				OnStatusMessage(string.Format("Controllo di {0}", info.Filenames[i]));
				if (string.Compare(GetMD5(downloaded[i]), info.MD5[i], true) != 0)
				{
					throw new Exception(string.Format("Il file {0} scaricato non corrisponde all'MD5 dell'aggiornamento", info.Filenames[i]));
				}
			}
			files = downloaded;
			OnStatusMessage("Download terminato");
			return true;
		}

		/// <summary>
		/// Avvia CabInst, dalla cartella dell'applicazione, sui file scaricati e termina
		/// l'updater, che CabInst non deve trovare in esecuzione.
		/// </summary>
		public void InstallUpdate(string[] files, string callbackexe, string callbackargs)
		{
			OnStatusMessage("Avvio dell'installazione");
			Process p = new Process();
			p.StartInfo.FileName = Path.Combine(Shared.ApplicationPath, "CabInst.exe");
			p.StartInfo.Arguments = CabInstArguments(files, callbackexe, callbackargs);
			p.StartInfo.WorkingDirectory = Shared.ApplicationPath;
			p.StartInfo.UseShellExecute = false;
			p.Start();
			Application.Exit();
		}

		// -callbackargs prende tutti gli argomenti che seguono, perciò va per ultimo
		internal static string CabInstArguments(string[] files, string callbackexe, string callbackargs)
		{
			return string.Format("-cabfiles \"{0}\" -callbackexe \"{1}\" -callbackargs {2}", string.Join(",", files), callbackexe, callbackargs);
		}

		private static string GetMD5(string fileName)
		{
			using (FileStream fs = File.OpenRead(fileName))
			{
				return BitConverter.ToString(MD5.Create().ComputeHash(fs)).Replace("-", "");
			}
		}

		private void client_DownloadProgress(object sender, long bytesDownloaded, long bytesCount)
		{
			if (DownloadProgress != null)
				DownloadProgress(this, bytesDownloaded, bytesCount);
		}

		private void OnStatusMessage(string message)
		{
			if (StatusMessage != null)
				StatusMessage(this, message);
		}
	}
}
