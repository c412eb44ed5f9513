/*
 * Serves strings, images, bitmaps and icons from a resource set read from Mobile.resources.dll in
 * the executing assembly's folder, and defines the exception used for a wrong password. The
 * resource set is built lazily on the first getter call and then shared by all getters. The image
 * getters turn any exception, such as a failed cast, into null, while GetString lets lookup
 * exceptions propagate.
 */
namespace BriraRa
{

	public class ResourceManager
	{
		/// <summary>
		/// Created on first use by GetResources and reused by every getter after that.
		/// </summary>
		private static System.Resources.ResourceManager rm = null;
		/// <summary>
		/// Only GetBitmap passes this culture to the lookup; when it is null, ResourceManager falls
		/// back to the current UI culture.
		/// </summary>
		private static System.Globalization.CultureInfo resourceCulture;

		public static string GetString(string key)
		{
			return GetResources().GetString(key);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		public static System.Drawing.Image GetImage(string key)
		{
			try
			{
				return (System.Drawing.Image)GetResources().GetObject(key);
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		public static System.Drawing.Bitmap GetBitmap(string key)
		{
			try
			{
				object bitmap = GetResources().GetObject(key, resourceCulture);
				return (System.Drawing.Bitmap)bitmap;
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		public static System.Drawing.Icon GetIcon(string key)
		{
			try
			{
				return (System.Drawing.Icon)GetResources().GetObject(key);
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		private static System.Resources.ResourceManager GetResources()
		{
			if (rm == null)
				rm = new System.Resources.ResourceManager("BriraRa.globalimage1.0",
															System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(GetExecutablePath()), "Mobile.resources.dll")));
			return rm;
		}

		private static string GetExecutablePath()
		{
			string codeBase = System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase;
			// CodeBase is a file URI; LocalPath turns it into a file-system path so that
			// Path.GetDirectoryName can strip the file name.
			return new System.Uri(codeBase).LocalPath;
		}
	}

	/// <summary>
	/// Eccezione di tipo PasswordException, generata quando la password inserita è sbagliata.
	/// </summary>
	class PasswordException : System.Exception
	{
		private const string message = "Password non valida";

		/// <summary>
		/// Costruttore di classe base
		/// </summary>
		public PasswordException() : base(message) { }

		/// <summary>
		/// Costruttore con eccezione interna
		/// </summary>
		/// <param name="innerException"></param>
		public PasswordException(System.Exception innerException) : base(message, innerException) { }
	}

}
