using System;
using System.Globalization;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Drawing;
using System.IO;

namespace BriraRa
{
  /// <summary>
  ///   A strongly-typed resource class, for looking up localized strings, etc.
  /// </summary>
  public class ResourceManager   {

		/// <summary>
		/// Created on the first lookup and shared by every caller afterwards.
		/// </summary>
		private static System.Resources.ResourceManager rm = null;

    private static CultureInfo resourceCulture;

    /// <summary>
    ///   Restituisce il testo associato alla chiave
    /// </summary>
    public static System.String GetString(string key) {
			// Not guarded: a missing resource assembly throws here, while the image and icon
			// lookups return null.
			return GetResources().GetString(key);
    }

		public static System.Drawing.Image GetImage(string key) {
			try {
				return (System.Drawing.Image)GetResources().GetObject(key);
			} catch (Exception) {
				return null;
			}
		}

    public static System.Drawing.Bitmap GetBitmap(string key) {
      try {
        // Only bitmap lookups pass Culture. A null culture means the current UI culture.
        Object bmp = GetResources().GetObject(key, resourceCulture);
        return (System.Drawing.Bitmap)bmp;
      } catch (Exception) {
        return null;
      }
    }

    public static System.Drawing.Icon GetIcon(string key) {
			try {
				return (System.Drawing.Icon)GetResources().GetObject(key);
			} catch (Exception) {
				return null;
			}
    }

		/// <summary>
		/// Loads Mobile.resources.dll from the directory of the executing assembly, not from the
		/// working directory.
		/// </summary>
		static System.Resources.ResourceManager GetResources() {
			if (rm == null)
				//Carica la risorsa
				rm = new System.Resources.ResourceManager(
					"BriraRa.globalimage1.0",
					Assembly.LoadFrom(
						Path.Combine(
							Path.GetDirectoryName(GetExecutablePath()),
							"Mobile.resources.dll")));
			return rm;
		}

		/// <summary>
		/// Restituisce il path del file eseguibile
		/// </summary>
		/// <returns></returns>
		static string GetExecutablePath() {
			string codeBase = Assembly.GetExecutingAssembly().GetName().CodeBase;
			// CodeBase is a URI, and LocalPath turns it into a file path.
			return new Uri(codeBase).LocalPath;
		}

      /// <summary>
      ///   Overrides the current threads CurrentUICulture property for all
      ///   resource lookups using this strongly typed resource class.
      /// </summary>
      [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
      internal static CultureInfo    Culture {
          get {
              return resourceCulture;
          }
          set {
              resourceCulture = value;
          }
      }
  }
}
